/*
 * Runs three UFX requests through the shared dataHandler: two paged queries for offer
 * confirmations and unconfirmed codes, and one single-call lookup of an actual term. Each method
 * builds a UfxFunction whose PackerHandler declares the request fields and then adds their values.
 * Each UnPackerHandler turns the returned rows into response objects stored on one Reply, and each
 * ExceptionHandler stores the exception message on that Reply. The two paged queries loop, sending
 * the position string read from the last row received so the next request continues after it. The
 * loop stops when a page comes back shorter than the page size or the reply reports an error.
 */
using TORREBEX.Communication;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {
        //positionStr可根据实际情况选取和理解,其他根协议对应即可
        //若服务器返回下次查询定位串，维护该变量
        public async Task<Reply<IntentionOfferConfirmQryResponse>> IntentionOfferConfirmQry(IntentionOfferConfirmQryRequest request)
        {
            // A single Reply gathers the rows of every page, because each pass of the loop appends
            // to the same reply.Result.
            Reply<IntentionOfferConfirmQryResponse> reply = new Reply<IntentionOfferConfirmQryResponse>();
            // count starts at the page threshold so the loop body runs at least once. Math.Max
            // keeps the threshold at 1 or more, so when QueryRequestNum is 0 or negative, any page
            // with at least one row triggers another request and only an empty page ends the loop.
            int count = Math.Max(1, request.QueryRequestNum);
            // Empty on the first request; after each page it holds the position read from that
            // page's last row.
            string positionStr = "";
            // The loop continues while no error is recorded and the last page was full. Example:
            // with QueryRequestNum 50, a first page of 50 rows sends another request from the last
            // row's position. A second page of 12 rows gives 12 < 50, which ends the loop with 62
            // rows in the result.
            while(!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before every call so the loop test sees only the rows of the page just
                // received; the UnPackerHandler increments it.
                count = 0;
                // The loop condition reads count, positionStr and the error state that these
                // handlers set, so it depends on them having run by the time the awaited Call
                // completes.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363124,
                    PackerHandler = packer =>
                    {
                        // These fourteen declarations fix the request layout, and the values added
                        // below follow the same order one for one. Adding or moving a field means
                        // changing both lists in step.
                        packer.AddField(cb_DataProvider.cb_FieldList.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.OpStation, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.Password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.UserToken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientIP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.PositionStr, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.QueryRequestNum, T2PackerFieldType.Int, 16000000, 4);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // The loop-local position string is sent rather than anything from the
                        // request, so each call resumes where the previous page ended.
                        packer.AddValue(positionStr);
                        // The unclamped QueryRequestNum is sent even when it is 0 or negative;
                        // only the loop threshold is raised to 1.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of this response, advancing with Next until IsEOF.
                        while (!unpacker.IsEOF)
                        {
                            var result = reply.Result;
                            var response = new IntentionOfferConfirmQryResponse()
                            {
                                //定位串，下次查询带上此值
                                PositionStr = unpacker.GetStr(cb_DataProvider.cb_FieldList.PositionStr),

                                //查询结果ID
                                InquireResultId = unpacker.GetInt(cb_DataProvider.cb_FieldList.InquireResultId),

                                //交易日期
                                BusinessDate = unpacker.GetInt(cb_DataProvider.cb_FieldList.BusinessDate),

                                //对方请求编号
                                ExtRequestNo = unpacker.GetStr(cb_DataProvider.cb_FieldList.ExtRequestNo),

                                //报价确认结果
                                QuoteConfirmResult = unpacker.GetInt(cb_DataProvider.cb_FieldList.QuoteConfirmResult),
                            };

                            // Overwritten for each row, so once the page is read only the last
                            // row's position is left for the next request.
                            positionStr = response.PositionStr;

                            result.Add(response);
                            unpacker.Next();
                            // Counts this page's rows for the loop test above.
                            ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The message is kept on the reply; the loop stops once reply.HasError
                        // reports an error, and the method returns the reply instead of throwing.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }

            // Holds the rows gathered from all pages read, along with any recorded error.
            return reply;
        }

        //positionStr可根据实际情况选取和理解,其他根协议对应即可
        //若服务器返回下次查询定位串，维护该变量
        public async Task<Reply<IntentionUnconfirmedCodeQryResponse>> IntentionUnconfirmedCodeQry(IntentionUnconfirmedCodeQryRequest request)
        {
            // As in the confirmation query, this one Reply accumulates rows across every page
            // requested.
            Reply<IntentionUnconfirmedCodeQryResponse> reply = new Reply<IntentionUnconfirmedCodeQryResponse>();
            // Starting at the threshold forces the first request. A threshold of at least 1 means
            // a QueryRequestNum of 0 or less keeps paging until a page returns no rows.
            int count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";
            // Stops on an error or on a short page. Example: with QueryRequestNum 20, pages of 20,
            // 20 and 7 rows make three requests and leave 47 rows in the result.
            while(!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Cleared per request so only rows from the current page decide whether another
                // page is fetched.
                count = 0;
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = PTradeFunctionKey.FUNC_INTENTION_UNCONFIRMED_CODE_QRY,
                    PackerHandler = packer =>
                    {
                        // The field list matches the confirmation query, fourteen entries in the
                        // same order. The AddValue calls below must keep that order.
                        packer.AddField(cb_DataProvider.cb_FieldList.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.OpStation, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.Password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.UserToken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientIP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.PositionStr, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(cb_DataProvider.cb_FieldList.QueryRequestNum, T2PackerFieldType.Int, 16000000, 4);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // The position from the previous page's last row, or empty for the first
                        // request.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Every row in this response becomes one response object appended to the
                        // shared result.
                        while (!unpacker.IsEOF)
                        {
                            var result = reply.Result;
                            var response = new IntentionUnconfirmedCodeQryResponse()
                            {
                                //定位串，下次查询带上此值
                                PositionStr = unpacker.GetStr(cb_DataProvider.cb_FieldList.PositionStr),

                                //查询结果ID
                                InquireResultId = unpacker.GetInt(cb_DataProvider.cb_FieldList.InquireResultId),

                                //交易日期
                                BusinessDate = unpacker.GetInt(cb_DataProvider.cb_FieldList.BusinessDate),

                                //合约编号
                                CompactId = unpacker.GetStr(cb_DataProvider.cb_FieldList.CompactId),

                                //交易类型
                                ExchangeType = unpacker.GetStr(cb_DataProvider.cb_FieldList.ExchangeType),

                                //对方机构名称
                                RivalOrgName = unpacker.GetStr(cb_DataProvider.cb_FieldList.RivalOrgName),

                                //证券代码
                                StockCode = unpacker.GetStr(cb_DataProvider.cb_FieldList.StockCode),

                                //询价结果投资金额
                                InqyRsltAmount = unpacker.GetDouble(cb_DataProvider.cb_FieldList.InqyRsltAmount),

                                //询价结果期限
                                InqyRsltTerm = unpacker.GetInt(cb_DataProvider.cb_FieldList.InqyRsltTerm),

                                //询价结果业绩比较基准
                                InqyRsltRate = unpacker.GetDouble(cb_DataProvider.cb_FieldList.InqyRsltRate),

                                //止盈交易日
                                DsgnTradeDate = unpacker.GetInt(cb_DataProvider.cb_FieldList.DsgnTradeDate),

                                //提前起息日期
                                AhedFinsDate = unpacker.GetInt(cb_DataProvider.cb_FieldList.AhedFinsDate),

                                //业务操作类别
                                BusinessOperateClass = unpacker.GetInt(cb_DataProvider.cb_FieldList.BusinessOperateClass),

                                //委托编号
                                OrderId = unpacker.GetStr(cb_DataProvider.cb_FieldList.OrderId),

                                //对方系统备注
                                ExtSystemMemo = unpacker.GetStr(cb_DataProvider.cb_FieldList.ExtSystemMemo),

                                //对方联系人
                                RivalContact = unpacker.GetStr(cb_DataProvider.cb_FieldList.RivalContact),

                                //证券名称
                                StockName = unpacker.GetStr(cb_DataProvider.cb_FieldList.StockName),

                                //对方联系电话
                                RivalPhone = unpacker.GetStr(cb_DataProvider.cb_FieldList.RivalPhone),

                                //对方请求编号
                                ExtRequestNo = unpacker.GetStr(cb_DataProvider.cb_FieldList.ExtRequestNo),
                            };

                            // Only the final row's position survives the page and is sent with the
                            // next request.
                            positionStr = response.PositionStr;

                            result.Add(response);
                            unpacker.Next();
                            ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Stores the message on the reply; the loop test then sees HasError and
                        // makes no further requests.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }

            // Returns everything gathered across pages, plus any recorded error.
            return reply;
        }

        /// <summary>
        /// Makes one request without a paging loop and fills the single response object held by the
        /// reply instead of a result list.
        /// </summary>
        public async Task<Reply<IntentionActualTermQryResponse>> IntentionActualTermQry(IntentionActualTermQryRequest request)
        {
            // This reply is filled through its Response object rather than a list of rows.
            Reply<IntentionActualTermQryResponse> reply = new Reply<IntentionActualTermQryResponse>();

            // Awaited once, so the method returns after this single call has finished.
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 363126,
                PackerHandler = packer =>
                {
                    packer.AddField(cb_DataProvider.cb_FieldList.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.OpStation, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.ClientId, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.FundAccount, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.Password, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.UserToken, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.ClientIP, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                    // The last four fields carry the query parameters. The first twelve are the
                    // same identity and session fields the paged queries send.
                    packer.AddField(cb_DataProvider.cb_FieldList.ExchangeType, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.StockCode, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.StartDate, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(cb_DataProvider.cb_FieldList.EntrustTerm, T2PackerFieldType.Int, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    // Values follow the sixteen declarations above in the same order, ending with
                    // the four query parameters.
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EntrustTerm);
                },
                UnPackerHandler = unpacker =>
                {
                    // Fills the reply's single Response from the current row only; there is no
                    // IsEOF loop and no call to Next, so any further rows are not read.
                    var response = reply.Response;

                    //定位串，下次查询带上此值
                    response.PositionStr = unpacker.GetStr(cb_DataProvider.cb_FieldList.PositionStr);

                    //实际期限
                    response.ActualTerm = unpacker.GetInt(cb_DataProvider.cb_FieldList.ActualTerm);

                    //实际止息日
                    response.FactExpireDate = unpacker.GetInt(cb_DataProvider.cb_FieldList.FactExpireDate);
                },
                ExceptionHandler = ex =>
                {
                    // Records the failure on the reply, which the caller must check, since nothing
                    // is thrown from here.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Carries either the filled response fields or the recorded error message.
            return reply;
        }
    }
}
