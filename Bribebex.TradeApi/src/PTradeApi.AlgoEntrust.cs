/*
 * Sends algorithmic-order requests through UfxFunction calls to SysNodeId and turns the replies
 * into Reply objects that the caller reads instead of catching exceptions. Each method fills a
 * packer in two passes, first declaring fields with AddField and then supplying their values with
 * AddValue in the same order. It then reads the returned rows into reply.Result, and an exception
 * handler puts any failure into the reply and passes the message to DetectReloginRequired.
 * CheckStrategyStockAsync makes one call, QueryAlgoEntrusts pages with a position string taken
 * from the rows, and QueryH5AlgoEntrusts pages by page number until a reported total is reached.
 * Both queries return at once with an error when ReloginRequired is already set.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        //智能算法合约下单check
        public async Task<Reply<StrategyStockCheckResponse>> CheckStrategyStockAsync(StrategyStockCheckRequest request)
        {
            // The reply is created before the call so the handler lambdas can fill it by closure,
            // and it is returned whether the call succeeded or failed.
            var reply = new Reply<StrategyStockCheckResponse>();
            // Unlike the two query methods, this one does not check ReloginRequired before
            // sending.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362549,
                PackerHandler = packer =>
                {
                    // HeaderPacker adds the header fields first, and RequestPacker runs after the
                    // field list and before the values; all three methods keep this order.
                    HeaderPacker(packer);
                    packer.AddField(FieldName.OP_STATION, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldName.EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldName.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    // ASSET_PROP is the only field here declared as Char; all the others are
                    // declared as String.
                    packer.AddField(FieldName.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    // SCHEME_CODE is declared only for a positive SchemeCode, and the same test
                    // guards its value further down. Both tests must change together or the values
                    // shift against the columns: with SchemeCode 0 this method declares 11 fields,
                    // and with 5 it declares 12.
                    if (request.SchemeCode > 0)
                    {
                        packer.AddField(FieldName.SCHEME_CODE, T2PackerFieldType.String, 16000000, 4);
                    }
                    packer.AddField(FieldName.STOCK_CODE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldName.MARKET_NO, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldName.ENTRUST_BS, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldName.AULTP_FLAG, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldName.ENTRUST_AMOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldName.ENTRUST_PRICE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldName.PASSWORD, T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);

                    // Values are positional, so this sequence must mirror the AddField sequence
                    // above exactly.
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    if (request.SchemeCode>0)
                    {
                        packer.AddValue(request.SchemeCode);
                    }
                    
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.MarketNo);
                    packer.AddValue(request.BsFlag);
                    packer.AddValue(request.AultpFlag);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.Password);
                },

                UnPackerHandler = unpacker =>
                {
                    // Each returned row becomes one response that carries only FUND_ACCOUNT; a
                    // reply with no rows leaves Result empty.
                    while (!unpacker.IsEOF)
                    {
                        reply.Result.Add(new StrategyStockCheckResponse
                        {
                            FundAccount = unpacker.GetStr(FieldName.FUND_ACCOUNT),
                        });
                        unpacker.Next();
                    }
                },

                ExceptionHandler = ex =>
                {
                    // A UfxException keeps its error code in the reply, while any other exception
                    // contributes only its message.
                    if (ex is UfxException)
                    {
                        var ue = ex as UfxException;
                        reply.SetError(ue.ExceptionCode, ue.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                    // The message is passed on from both branches, so the relogin check sees every
                    // failure.
                    DetectReloginRequired(ex.Message);
                }
            }.Call();

            return reply;
        }
    
        public async Task<Reply<QueryAlgoEntrustResponse>> QueryAlgoEntrusts(QueryAlgoEntrustRequest request)
        {
            var reply = new Reply<QueryAlgoEntrustResponse>();
            // ReplyWithError fills the reply without a server call, so a session already flagged
            // for relogin makes no further requests.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // count is seeded with the page size, so a QueryRequestNum of zero or less skips the
            // loop and returns an empty, error-free reply.
            var count = request.QueryRequestNum;
            // positionStr is empty for the first page and afterwards holds the ENTRUST_POSITION of
            // the last row received, which acts as the cursor for the next page.
            string positionStr = "";
            while (count >= 1 && !reply.HasError)
            {
                // count is reset before each call and raised once per row in the unpacker, so the
                // loop repeats only when the last page returned at least one row.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 402052,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField(FieldName.OP_STATION, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                        if (request.SchemeCode > 0)
                        {
                            packer.AddField(FieldName.SCHEME_CODE, T2PackerFieldType.String, 16000000, 4);
                        }
                        packer.AddField(FieldName.STOCK_CODE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.MARKET_NO, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.ENTRUST_NO, T2PackerFieldType.String, 16000000, 4);
                        // REQUEST_NUM is declared Int here, while the H5 query sends its page size
                        // under a String PAGE_SIZE field.
                        packer.AddField(FieldName.REQUEST_NUM, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldName.ENTRUST_POSITION, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.PASSWORD, T2PackerFieldType.String, 16000000, 4);
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        if (request.SchemeCode > 0)
                        {
                            packer.AddValue(request.SchemeCode);
                        }
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.MarketNo);
                        packer.AddValue(request.EntrustNo);
                        packer.AddValue(request.QueryRequestNum);
                        // The lambda reads positionStr when the packer runs, so each call sends
                        // the position captured from the previous page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.Password);
                    },

                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var r = new QueryAlgoEntrustResponse();
                            // FundAccount and AssetProp are copied from the request, not read from
                            // the row.
                            r.FundAccount = request.FundAccount;
                            r.AssetProp = request.AssetProp;
                            r.EntrustNo = unpacker.GetStr(FieldName.ENTRUST_NO);
                            r.EntrustNoS = unpacker.GetStr(FieldName.ENTRUST_NO_S);
                            r.MarketNo = unpacker.GetStr(FieldName.MARKET_NO);
                            r.StockCode = unpacker.GetStr(FieldName.STOCK_CODE);
                            r.StockName = unpacker.GetStr(FieldName.STOCK_NAME);
                            r.EntrustStatus = unpacker.GetChar(FieldName.ENTRUST_STATUS);
                            r.EntrustPrice = unpacker.GetDouble(FieldName.ENTRUST_PRICE);
                            r.EntrustDirection = unpacker.GetStr(FieldName.ENTRUST_DIRECTION);
                            r.EntrustDate = unpacker.GetInt(FieldName.ENTRUST_DATE);
                            r.EntrustTime = unpacker.GetInt(FieldName.ENTRUST_TIME);
                            r.EntrustAmount = unpacker.GetDouble(FieldName.ENTRUST_AMOUNT);
                            r.DealAmount = unpacker.GetDouble(FieldName.DEAL_AMOUNT);
                            r.DealBalance = unpacker.GetDouble(FieldName.DEAL_BALANCE);
                            r.WithdrawAmount = unpacker.GetDouble(FieldName.WITHDRAW_AMOUNT);
                            r.SchemeCode = unpacker.GetInt64(FieldName.SCHEME_CODE);
                            r.RevokeCause = unpacker.GetStr(FieldName.REVOKE_CAUSE);
                            r.ReportSerialNoBranch = unpacker.GetStr(FieldName.REPORTSERIALNO_BRANCH);
                            // FormatMessage combines the entrust number with the market before the
                            // emptiness test below, so the ALLOT_NO fallback applies only when
                            // that result is empty.
                            r.EntrustNoS = FormatMessage(r.EntrustNoS, r.MarketNo);
                            // CancelInfo and RevokeCause are both read from REVOKE_CAUSE.
                            r.CancelInfo = unpacker.GetStr(FieldName.REVOKE_CAUSE);
                            r.AlgoOrdid = unpacker.GetStr(FieldName.ALGO_ORDID);
                            r.StrategyId = unpacker.GetInt(FieldName.STRATEGY_ID);
                            r.StrategyName = unpacker.GetStr(FieldName.STRATEGY_NAME);
                            r.SchemeId = unpacker.GetStr(FieldName.SCHEME_ID);
                            r.SchemeInsSerialNo = unpacker.GetStr(FieldName.SCHEME_INS_SERIAL_NO);
                            r.OriginAlgoOrdid = unpacker.GetStr(FieldName.ORIGIN_ALGO_ORDID);
                            // This value is overwritten on every row, so only the last row's
                            // position carries on to the next request.
                            positionStr = unpacker.GetStr(FieldName.ENTRUST_POSITION);

                            if (string.IsNullOrEmpty(r.EntrustNoS))
                            {
                                r.EntrustNoS = unpacker.GetStr(FieldName.ALLOT_NO);
                            }
                            reply.Result.Add(r);

                            unpacker.Next();
                            count++;
                        }

                        //如果是根据委托号查询， 不循环调用接口
                        if (!string.IsNullOrEmpty(request.EntrustNo))
                        {
                            // A query by entrust number makes exactly one call: zeroing count
                            // makes the while condition fail after it.
                            count = 0;
                        }
                    },

                    ExceptionHandler = ex =>
                    {
                        if (ex is UfxException)
                        {
                            var ue = ex as UfxException;
                            reply.SetError(ue.ExceptionCode, ue.Message);
                        }
                        else
                        {
                            reply.SetError(ex.Message);
                        }
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty position ends paging even after a full page. For example, with a page
                // size of 100 and a first page of 100 rows at position "P", the loop asks again
                // from "P"; if that page is empty, count stays 0 and the loop ends.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            return reply;
        }

        public async Task<Reply<QueryAlgoEntrustResponse>> QueryH5AlgoEntrusts(QueryAlgoEntrustRequest request)
        {
            var reply = new Reply<QueryAlgoEntrustResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // totalRecords comes from the server's reply, and retrievedRecords is recomputed from
            // the page number, so the loop condition is based on both.
            int totalRecords = 0;
            var retrievedRecords = 0;
            var currentPageIndex = request.PageIndex;
            // do-while guarantees at least one call even when the first reply reports no total.
            do
            {
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 5180912,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField(FieldName.OP_STATION, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldName.PASSWORD, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.HIS_QUERY_FLAG, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.PAGE_NO, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.PAGE_SIZE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldName.SORT_FIELD, T2PackerFieldType.String, 16000000, 4);
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.HisQueryFlag);
                        // The page number is sent in the PAGE_NO column, and QueryRequestNum is
                        // used as the page size.
                        packer.AddValue(currentPageIndex);
                        packer.AddValue(request.QueryRequestNum);
                        // The sort value is the ALGO_ORDID field-name constant itself, not a value
                        // taken from the request.
                        packer.AddValue(FieldName.ALGO_ORDID);
                    },

                    UnPackerHandler = unpacker =>
                    {
                        // The total number of records is read from the ERRORS field of the outer
                        // reply.
                        totalRecords = unpacker.GetInt(FieldName.ERRORS);
                        // Rows arrive inside the raw USER_BUF field and are read with a second
                        // unpacker built from UcfContext.T2.
                        var buf = unpacker.GetRaw(FieldName.USER_BUF);
                        // When USER_BUF is missing, this page adds no rows and retrievedRecords
                        // keeps its previous value.
                        if (buf != null)
                        {
                            var userBufUnpacker = UcfContext.T2.GetT2UnPacker(buf);
                            var count = userBufUnpacker.RowCount;
                            // This assumes every earlier page was full. For example, with
                            // PageIndex 1, page size 50, current page 3 and 20 rows, the result is
                            // (3-1)*50+20 = 120.
                            retrievedRecords = ((currentPageIndex - request.PageIndex) * request.QueryRequestNum) + count;
                            while (!userBufUnpacker.IsEOF)
                            {
                                var a = new QueryAlgoEntrustResponse();
                                a.FundAccount = request.FundAccount;
                                a.EntrustDate = userBufUnpacker.GetInt(FieldName.ENTRUST_DATE);
                                a.EntrustTime = userBufUnpacker.GetInt(FieldName.ENTRUST_TIME);
                                a.StockCode = userBufUnpacker.GetStr(FieldName.STOCK_CODE);
                                a.StockName = userBufUnpacker.GetStr(FieldName.STOCK_NAME);
                                a.EntrustDirection = userBufUnpacker.GetStr(FieldName.ENTRUST_DIRECTION);
                                a.DealAmount = userBufUnpacker.GetDouble(FieldName.DEAL_AMOUNT);
                                a.EntrustNo = userBufUnpacker.GetStr(FieldName.ENTRUST_NO);
                                a.EntrustStatus = userBufUnpacker.GetChar(FieldName.ENTRUST_STATUS);
                                a.EntrustPrice = userBufUnpacker.GetDouble(FieldName.ENTRUST_PRICE);
                                a.EntrustAmount = userBufUnpacker.GetDouble(FieldName.ENTRUST_AMOUNT);
                                a.StrategyName = userBufUnpacker.GetStr(FieldName.STRATEGY_NAME);
                                a.StrategyId = userBufUnpacker.GetInt(FieldName.STRATEGY_ID);
                                a.SchemeCode = userBufUnpacker.GetInt64(FieldName.SCHEME_CODE);
                                // EntrustNoS is copied straight from EntrustNo; this path has no
                                // FormatMessage step and no ALLOT_NO fallback.
                                a.EntrustNoS = a.EntrustNo;
                                a.AssetProp = request.AssetProp;
                                a.MarketNo = userBufUnpacker.GetStr(FieldName.MARKET_NO);
                                a.DealBalance = userBufUnpacker.GetDouble(FieldName.DEAL_BALANCE);
                                a.WithdrawAmount = userBufUnpacker.GetDouble(FieldName.WITHDRAW_AMOUNT);
                                a.RevokeCause = userBufUnpacker.GetStr(FieldName.REVOKE_CAUSE);
                                a.ReportSerialNoBranch = userBufUnpacker.GetStr(FieldName.REPORTSERIALNO_BRANCH);
                                a.CancelInfo = userBufUnpacker.GetStr(FieldName.REVOKE_CAUSE);
                                a.AlgoOrdid = userBufUnpacker.GetStr(FieldName.ALGO_ORDID);
                                a.SchemeId = userBufUnpacker.GetStr(FieldName.SCHEME_ID);
                                a.SchemeInsSerialNo = userBufUnpacker.GetStr(FieldName.SCHEME_INS_SERIAL_NO);
                                a.OriginAlgoOrdid = userBufUnpacker.GetStr(FieldName.ORIGIN_ALGO_ORDID);
                                reply.Result.Add(a);
                                userBufUnpacker.Next();
                            }
                        }
                    },

                    ExceptionHandler = ex =>
                    {
                        if (ex is UfxException)
                        {
                            var ue = ex as UfxException;
                            reply.SetError(ue.ExceptionCode, ue.Message);
                        }
                        else
                        {
                            reply.SetError(ex.Message);
                        }
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // The page index advances after every call, including one that failed; the loop
                // test then stops on the error.
                currentPageIndex++;
            } while (retrievedRecords < totalRecords && totalRecords != 0 && !reply.HasError);
            return reply;
        }
    }
}
