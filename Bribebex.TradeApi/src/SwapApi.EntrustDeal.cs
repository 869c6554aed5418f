/*
 * Queries swap orders and swap fills from a remote trading function and gathers every page of rows
 * into one reply. Each method runs a loop. Every pass packs the user token, the filters, a
 * position cursor and the requested page size into a request. It sends that request through a new
 * UfxFunction built on dataHandler, then unpacks each returned row into a response object appended
 * to reply.Result. The cursor sent with each request is the PositionStr of the last row unpacked
 * from the previous page, so pages are fetched strictly one after another. Paging stops on a page
 * smaller than the requested size, on an empty cursor, or on an error stored on the reply.
 */
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 互换
    /// </summary>
    public partial class SwapApi : ISwapApi, ITradeApi
    {
        /// <summary>
        /// 互换委托查询
        /// </summary>
        public async Task<Reply<SwapEntrustQryResponse>> QueryPTradeSwapEntrust(SwapEntrustQryRequest request)
        {
            // One reply collects rows across all pages and carries any error message back to the
            // caller.
            var reply = new Reply<SwapEntrustQryResponse>();
            var queryNum = Math.Max(1, request.QueryRequestNum);
            // Empty on the first request, which asks for the first page; after each page it holds
            // the PositionStr of that page's last row.
            var positionStr = "";
            // Paging continues only while the last page came back full and no error was recorded.
            // With QueryRequestNum 50, a page of 50 rows asks for another page, and a page of 37
            // ends the loop. Starting queryNum at QueryRequestNum makes the first pass always run.
            // If QueryRequestNum is zero or less, any page with rows satisfies this test, so an
            // empty page, an empty cursor or an error ends the loop.
            while (queryNum >= Math.Max(1, request.QueryRequestNum) && !reply.HasError)
            {
                // Reset before each call because the unpacker increments it once per row. Without
                // the reset, counts from earlier pages would add up and the loop test would stop
                // reflecting the size of the latest page.
                queryNum = 0;
                // A new function object is built for each page, so the packer lambda reads the
                // current value of the captured positionStr when it runs. Awaiting Call keeps the
                // pages in order.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = PTradeFunctionKey.FUNC_SWAP_PTRADE_ENTRUST_QRY,
                    PackerHandler = packer =>
                    {
                        packer.AddField(UfxConst.FIELD_USER_TOKEN, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddField(UfxConst.FIELD_EXCHANGE_TYPE, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddField(UfxConst.FIELD_SECURITY_CODE, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddField(UfxConst.FIELD_ORDER_ID, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddField(UfxConst.FIELD_POSITION_STR, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddField(UfxConst.FIELD_QUERY_REQUEST_NUM, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        // Values follow the order of the AddField calls above, since AddValue
                        // takes no field name. Reordering either list would shift values into the
                        // wrong fields.
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.SecurityCode);
                        packer.AddValue(request.OrderId);
                        packer.AddValue(positionStr);
                        // The raw QueryRequestNum is sent, not the clamped value used by the loop
                        // test, so a zero or negative size reaches the remote function unchanged.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of this page; Next moves to the following row and IsEOF
                        // ends the page.
                        while (!unpacker.IsEOF)
                        {
                            var list = reply.Result;
                            // EntrustReference and QuoteNo both read FIELD_QUOTE_NO. The entrust,
                            // withdraw and business amounts are each read twice from the same
                            // field, once as int and once as double.
                            var entity = new SwapEntrustQryResponse()
                            {
                                FundAccount = unpacker.GetStr(UfxConst.FIELD_FUND_ACCOUNT, ""),
                                ContractId = unpacker.GetStr(UfxConst.FIELD_CONTRACT_ID, ""),
                                EntrustDate = unpacker.GetInt(UfxConst.FIELD_INIT_DATE, 0),
                                EntrustTime = unpacker.GetInt(UfxConst.FIELD_ENTRUST_TIME, 0),
                                OrderId = unpacker.GetStr(UfxConst.FIELD_ORDER_ID, ""),
                                OrderSide = unpacker.GetInt(UfxConst.FIELD_ORDER_SIDE, 0),
                                OrderType = unpacker.GetInt(UfxConst.FIELD_ORDER_TYPE, 0),
                                ExchangeType = unpacker.GetStr(UfxConst.FIELD_EXCHANGE_TYPE, ""),
                                AssetType = unpacker.GetChar(UfxConst.FIELD_ASSET_TYPE, ' '),
                                OrderStatus = unpacker.GetChar(UfxConst.FIELD_ORDER_STATUS, '0'),
                                SecurityCode = unpacker.GetStr(UfxConst.FIELD_SECURITY_CODE, ""),
                                EntrustAmount = unpacker.GetInt(UfxConst.FIELD_ENTRUST_AMOUNT, 0),
                                EntrustPrice = unpacker.GetDouble(UfxConst.FIELD_ENTRUST_PRICE, 0d),
                                WithdrawAmount = unpacker.GetInt(UfxConst.FIELD_WITHDRAW_AMOUNT, 0),
                                BusinessAmount = unpacker.GetInt(UfxConst.FIELD_BUSINESS_AMOUNT, 0),
                                BusinessPrice = unpacker.GetDouble(UfxConst.FIELD_BUSINESS_PRICE, 0d),
                                BusinessBalance = unpacker.GetDouble(UfxConst.FIELD_BUSINESS_BALANCE, 0d),
                                CancelFlag = unpacker.GetChar(UfxConst.FIELD_CANCEL_FLAG, ' '),
                                CancelInfo = unpacker.GetStr(UfxConst.FIELD_CANCEL_INFO, ""),
                                PositionStr = unpacker.GetStr(UfxConst.FIELD_POSITION_STR, ""),
                                AlgoParam = unpacker.GetStr(UfxConst.FIELD_ALGO_PARAM, "").Trim(),
                                TouchMode = unpacker.GetChar(UfxConst.FIELD_TOUCH_MODE, ' '),
                                Remark = unpacker.GetStr(UfxConst.FIELD_REMARK, ""),
                                QuoteNo = unpacker.GetStr(UfxConst.FIELD_QUOTE_NO, ""),
                                ClientId = unpacker.GetStr(UfxConst.FIELD_CLIENT_ID, ""),
                                MoneyType = unpacker.GetChar(UfxConst.FIELD_MONEY_TYPE, ' '),
                                EntrustReference = unpacker.GetStr(UfxConst.FIELD_QUOTE_NO, ""),
                                EntrustAmountDouble = unpacker.GetDouble(UfxConst.FIELD_ENTRUST_AMOUNT, 0d),
                                WithdrawAmountDouble = unpacker.GetDouble(UfxConst.FIELD_WITHDRAW_AMOUNT, 0d),
                                BusinessAmountDouble = unpacker.GetDouble(UfxConst.FIELD_BUSINESS_AMOUNT, 0d),
                                BatchNo = unpacker.GetStr(UfxConst.FIELD_BATCH_NO, ""),
                                CompoFlag = unpacker.GetStr(UfxConst.FIELD_COMPO_FLAG, ""),
                            };
                            // Overwritten on every row, so after the page it holds the last row's
                            // cursor, which the next request sends to continue from there.
                            positionStr = entity.PositionStr;
                            // Built from AlgoParam after the Trim above has been applied.
                            entity.AlgoParamText = BuildAlgoParamText(entity.AlgoParam);
                            list.Add(entity);
                            unpacker.Next();
                            // Counts the rows of this page for the loop test.
                            queryNum++;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message),
                }.Call();

                // Ends paging even after a full page when the last row carried no cursor. This
                // also ends the loop when the first page returns no rows, because positionStr is
                // then still empty.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Returned after the loop in every case, so an error set by ExceptionHandler reaches
            // the caller through the reply instead of as an exception from this method.
            return reply;
        }

        /// <summary>
        /// 互换成交查询
        /// </summary>
        public async Task<Reply<SwapDealQryResponse>> QuerySwapDeal(SwapDealQryRequest request)
        {
            var reply = new Reply<SwapDealQryResponse>();
            var queryNum = Math.Max(1, request.QueryRequestNum);
            var positionStr = "";
            // Same paging test as the order query: another page is requested only when the
            // previous one returned at least max(1, QueryRequestNum) rows and no error was stored.
            while (queryNum >= Math.Max(1, request.QueryRequestNum) && !reply.HasError)
            {
                queryNum = 0;
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = PTradeFunctionKey.FUNC_SWAP_DEAL_QRY,
                    PackerHandler = packer =>
                    {
                        packer.AddField(UfxConst.FIELD_USER_TOKEN, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        // The contract and order filters are sent under the deal-specific field
                        // names, while the order query sends its order filter under
                        // FIELD_ORDER_ID.
                        packer.AddField(UfxConst.FIELD_DEAL_CONTRACT_ID, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddField(UfxConst.FIELD_EXCHANGE_TYPE, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddField(UfxConst.FIELD_DEAL_ORDER_ID, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddField(UfxConst.FIELD_POSITION_STR, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddField(UfxConst.FIELD_QUERY_REQUEST_NUM, UfxConst.FIELD_TYPE_STRING, 16000000, 4);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.ContractId);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.OrderId);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var list = reply.Result;
                            // MoneyType is read as a string here, while the order query reads it
                            // as a char. BusinessAmount is read both as int and as double from the
                            // same field.
                            var entity = new SwapDealQryResponse()
                            {
                                FundAccount = unpacker.GetStr(UfxConst.FIELD_FUND_ACCOUNT, ""),
                                ContractId = unpacker.GetStr(UfxConst.FIELD_DEAL_CONTRACT_ID, ""),
                                InitDate = unpacker.GetInt(UfxConst.FIELD_INIT_DATE, 0),
                                RealType = unpacker.GetChar(UfxConst.FIELD_REAL_TYPE, ' '),
                                RealStatus = unpacker.GetChar(UfxConst.FIELD_REAL_STATUS, ' '),
                                ExchangeType = unpacker.GetStr(UfxConst.FIELD_EXCHANGE_TYPE, ""),
                                AssetType = unpacker.GetChar(UfxConst.FIELD_ASSET_TYPE, ' '),
                                SecurityCode = unpacker.GetStr(UfxConst.FIELD_DEAL_SECURITY_CODE, ""),
                                OrderSide = unpacker.GetInt(UfxConst.FIELD_DEAL_ORDER_SIDE, 0),
                                BusinessPrice = unpacker.GetDouble(UfxConst.FIELD_BUSINESS_PRICE, 0d),
                                BusinessAmount = unpacker.GetInt(UfxConst.FIELD_BUSINESS_AMOUNT, 0),
                                BusinessTime = unpacker.GetInt(UfxConst.FIELD_BUSINESS_TIME, 0),
                                BusinessId = unpacker.GetStr(UfxConst.FIELD_BUSINESS_ID, ""),
                                BusinessBalance = unpacker.GetDouble(UfxConst.FIELD_BUSINESS_BALANCE, 0d),
                                OrderId = unpacker.GetStr(UfxConst.FIELD_DEAL_ORDER_ID, ""),
                                PositionStr = unpacker.GetStr(UfxConst.FIELD_POSITION_STR, ""),
                                ClientId = unpacker.GetStr(UfxConst.FIELD_CLIENT_ID, ""),
                                AvgPx = unpacker.GetDouble(UfxConst.FIELD_AVG_PX, 0d),
                                OrderStatus = unpacker.GetChar(UfxConst.FIELD_DEAL_ORDER_STATUS, ' '),
                                EntrustReference = unpacker.GetStr(UfxConst.FIELD_QUOTE_NO, ""),
                                CancelInfo = unpacker.GetStr(UfxConst.FIELD_CANCEL_INFO, ""),
                                CumQty = unpacker.GetInt(UfxConst.FIELD_CUMMULATIVE_QUANTITY, 0),
                                EntrustDate = unpacker.GetInt(UfxConst.FIELD_ENTRUST_DATE, 0),
                                SecurityName = unpacker.GetStr(UfxConst.FIELD_SECURITY_NAME, ""),
                                MoneyType = unpacker.GetStr(UfxConst.FIELD_MONEY_TYPE, ""),
                                BusinessAmountDouble = unpacker.GetDouble(UfxConst.FIELD_BUSINESS_AMOUNT, 0d),
                                ParentContractId = unpacker.GetStr(UfxConst.FIELD_PARENT_CONTRACT_ID, ""),
                                SubContractId = unpacker.GetStr(UfxConst.FIELD_SUB_CONTRACT_ID, ""),
                                UltraContractId = unpacker.GetStr(UfxConst.FIELD_ULTRACONTRACT_ID, ""),
                            };
                            // Taken from every row, including rows filtered out below, so the
                            // cursor always moves past the whole page.
                            positionStr = entity.PositionStr;
                            // Rows with RealType '2' or RealStatus '2' are left out of the result
                            // but are still counted. With QueryRequestNum 50, a page of 50 rows of
                            // which 3 match this test adds 47 rows yet sets queryNum to 50, so the
                            // next page is still requested.
                            if (entity.RealType != '2' && entity.RealStatus != '2')
                                list.Add(entity);
                            unpacker.Next();
                            queryNum++;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message),
                }.Call();

                // Same cursor check as the order query. Because filtered rows also update
                // positionStr, a page whose rows were all skipped still leaves a cursor to
                // continue from.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Any rows kept by the filter and any error message come back together in this reply.
            return reply;
        }
    }
}
