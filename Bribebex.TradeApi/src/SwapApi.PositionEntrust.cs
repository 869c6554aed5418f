/*
 * Pages through two swap queries, one for positions and one for contract orders, by calling the
 * same UFX function once per page and appending every returned row to a single Reply. Each call
 * packs the request fields plus a cursor string. The unpack handler turns each row into a response
 * object and keeps the cursor of the last row, which the next call sends back. Paging stops when a
 * page returns fewer rows than requested, when the last row has an empty cursor, or once the
 * exception handler has set an error on the reply. The two methods follow the same loop and differ
 * in function number, request fields and mapped response fields.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 互换业务客户端接口实现
    /// </summary>
    public partial class SwapApi : ISwapApi, ITradeApi
    {
        /// <summary>
        /// 持仓查询
        /// </summary>
        public async Task<Reply<SwapPositionQryResponse>> QuerySwapPosition(SwapPositionQryRequest request)
        {
            // All pages go into this one reply. The lambdas below capture it together with count
            // and positionStr, so values they write during a call can be read by the loop after
            // the await.
            Reply<SwapPositionQryResponse> reply = new Reply<SwapPositionQryResponse>();
            // Starting count at the threshold itself makes the loop condition true on the first
            // pass. A QueryRequestNum of zero or less is treated as a threshold of 1.
            int count = Math.Max(1, request.QueryRequestNum);
            // This is the paging cursor. It is empty on the first request and afterwards holds the
            // PositionStr of the last row received.
            string positionStr = "";
            // Another page is requested only while no error is set and the previous page was full.
            // Example: with QueryRequestNum 50, a first page of 50 rows gives 50 >= 50 and
            // continues, and a second page of 20 rows gives 20 < 50, ending with 70 rows. With a
            // threshold of 1, paging goes on as long as each page returns at least one row.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset so that count holds only this page's rows. If the call yields no rows,
                // count stays 0 and the loop ends, even though positionStr still holds the
                // previous cursor.
                count = 0;
                // A new UfxFunction is built for each page. Its packer lambda reads positionStr
                // when it runs, so each request carries the cursor left by the previous page.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = PTradeFunctionKey.FUNC_SWAP_POSITION_QRY,
                    PackerHandler = (packer) =>
                    {
                        // Six fields are declared here, and the values below are added in the same
                        // order. A new request field therefore needs its declaration and its value
                        // at matching positions.
                        packer.AddField(UfxField.WT_USER_TOKEN, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.CONTRACT_ID, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.SECURITY_CODE, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.EXCHANGE_TYPE, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.POSITION_STR, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.QUERY_REQUEST_NUM, T2PackerFieldType.STRING, 16000000, 4);

                        //登录凭证
                        packer.AddValue(request.UserToken);
                        //合约代码
                        packer.AddValue(request.ContractId);
                        //标的代码
                        packer.AddValue(request.SecurityCode);
                        //交易市场
                        packer.AddValue(request.ExchangeType);
                        //定位串
                        packer.AddValue(positionStr);
                        //查询个数
                        packer.AddValue(request.QueryRequestNum);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Reads every row of the current page. Rows are appended, so rows from
                        // earlier pages stay in reply.Result.
                        while (!unpacker.IsEOF)
                        {
                            // reply.Result is the one collection that gathers rows across all
                            // pages.
                            var result = reply.Result;
                            var item = new SwapPositionQryResponse
                            {
                                //资金账号
                                FundAccount = unpacker.GetStr(UfxField.FUND_ACCOUNT, ""),
                                //合约代码
                                ContractId = unpacker.GetStr(UfxField.CONTRACT_ID, ""),
                                //交易市场
                                ExchangeType = unpacker.GetStr(UfxField.EXCHANGE_TYPE, ""),
                                //证券类型
                                AssetType = unpacker.GetChar(UfxField.ASSET_TYPE, ' '),
                                //标的代码
                                SecurityCode = unpacker.GetStr(UfxField.SECURITY_CODE, ""),
                                //持仓方向
                                HoldType = unpacker.GetChar(UfxField.HOLD_TYPE, ' '),
                                //参考持仓
                                CurrentAmount = unpacker.GetInt(UfxField.CURRENT_AMOUNT, 0),
                                //可用参考持仓
                                EnableAmount = unpacker.GetInt(UfxField.ENABLE_AMOUNT, 0),
                                //实际开仓量
                                RealOpenAmount = unpacker.GetInt(UfxField.REAL_OPEN_AMOUNT, 0),
                                //实际平仓量
                                RealDropAmount = unpacker.GetInt(UfxField.REAL_DROP_AMOUNT, 0),
                                //累计收益
                                IncomeBalance = unpacker.GetDouble(UfxField.INCOME_BALANCE, 0d),
                                //累计成本
                                CostBalance = unpacker.GetDouble(UfxField.COST_BALANCE, 0d),
                                //定位串
                                PositionStr = unpacker.GetStr(UfxField.POSITION_STR, ""),
                                //客户编码
                                ClientId = unpacker.GetStr(UfxField.CLIENT_ID, ""),
                                //货币代码
                                MoneyType = unpacker.GetChar(UfxField.MONEY_TYPE, ' '),
                                //期初持仓量
                                ClearBeginAmount = unpacker.GetDouble(UfxField.CLEAR_BEGIN_AMOUNT, 0d),
                                //起初金额
                                BeginAmount = unpacker.GetDouble(UfxField.BEGIN_AMOUNT, 0d),
                                //冻结数量
                                FrozenAmount = unpacker.GetDouble(UfxField.FROZEN_AMOUNT, 0d),
                                //开仓委托待成交量
                                OrderOpenQty = unpacker.GetDouble(UfxField.ORDER_OPEN_QTY, 0d),
                                //平仓委托待成交量
                                OrderCloseQty = unpacker.GetDouble(UfxField.ORDER_CLOSE_QTY, 0d),
                                //证券名称
                                SecurityName = unpacker.GetStr(UfxField.SECURITY_NAME, ""),
                                //名义本金比
                                NominalCptP = unpacker.GetDouble(UfxField.NOMINAL_CPT_P, 0d),
                                //名义本金
                                NominalCpt = unpacker.GetDouble(UfxField.NOMINAL_CPT, 0d),
                                //产品名称
                                ProdName = unpacker.GetStr(UfxField.PROD_NAME, ""),
                                //客户姓名
                                ClientName = unpacker.GetStr(UfxField.CLIENT_NAME, ""),
                                //成本价
                                CostPrice = unpacker.GetDouble(UfxField.COST_PRICE, 0d),
                                EnableAmountDouble = unpacker.GetDouble(UfxField.ENABLE_AMOUNT, 0d),
                                CurrentAmountDouble = unpacker.GetDouble(UfxField.CURRENT_AMOUNT, 0d),
                                RealOpenAmountDouble = unpacker.GetDouble(UfxField.REAL_OPEN_AMOUNT, 0d),
                                RealDropAmountDouble = unpacker.GetDouble(UfxField.REAL_DROP_AMOUNT, 0d),
                                //市值
                                MarketValue = unpacker.GetDouble(UfxField.MARKET_VALUE, 0d),
                                //母合约ID
                                ParentContractId = unpacker.GetStr(UfxField.PARENT_CONTRACT_ID, ""),
                                //超级OTC账户
                                UltraContractId = unpacker.GetStr(UfxField.ULTRA_CONTRACT_ID, ""),
                            };
                            // This is overwritten on each row, so after the page only the last
                            // row's cursor remains, and that cursor becomes the next request's
                            // position.
                            positionStr = item.PositionStr;
                            result.Add(item);
                            // Moving to the next row is what lets the while loop reach IsEOF.
                            // count then tallies the page's rows for the full-page check.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Only the exception message is kept. The loop checks HasError before
                        // requesting another page, and rows already appended remain in the reply.
                        reply.SetError(ex.Message);
                    },
                }.Call();
                // A last row without a cursor ends paging even after a full page, because there is
                // no position to resume from.
                if (string.IsNullOrEmpty(positionStr)) break;
            }
            // Returned both on success and after an error, holding whatever rows were collected up
            // to that point.
            return reply;
        }
        /// <summary>
        /// 互换合约委托查询
        /// </summary>
        public async Task<Reply<SwapEntrustQryResponse>> QuerySwapEntrust(SwapEntrustQryRequest request)
        {
            // Uses the same paging scheme as the position query: one reply collects the rows of
            // every page.
            Reply<SwapEntrustQryResponse> reply = new Reply<SwapEntrustQryResponse>();
            // Treats a non-positive QueryRequestNum as 1, as in the position query, and starts
            // count at that threshold so the first page is always requested.
            int count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";
            // Example: with QueryRequestNum 0 the threshold is 1, so pages keep coming until one
            // is empty, has an empty last cursor, or an error is set.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Counts only the rows of the page about to be fetched, so an empty page ends the
                // loop.
                count = 0;
                // Rebuilt for each page so that the packer sends the current cursor.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = PTradeFunctionKey.FUNC_SWAP_ENTRUST_QRY,
                    PackerHandler = (packer) =>
                    {
                        // The order of these six fields fixes the order of the values added below.
                        // Here OrderId takes the place of the security code used by the position
                        // query.
                        packer.AddField(UfxField.WT_USER_TOKEN, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.CONTRACT_ID, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.EXCHANGE_TYPE, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.ORDER_ID, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.POSITION_STR, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxField.QUERY_REQUEST_NUM, T2PackerFieldType.STRING, 16000000, 4);

                        //登录凭证
                        packer.AddValue(request.UserToken);
                        //合约代码
                        packer.AddValue(request.ContractId);
                        //交易市场
                        packer.AddValue(request.ExchangeType);
                        //委托编码
                        packer.AddValue(request.OrderId);
                        //定位串
                        packer.AddValue(positionStr);
                        //查询个数
                        packer.AddValue(request.QueryRequestNum);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Appends every row of this page to the rows already collected from
                        // earlier pages.
                        while (!unpacker.IsEOF)
                        {
                            // The same result collection is used for every row and page.
                            var result = reply.Result;
                            var item = new SwapEntrustQryResponse
                            {
                                //资金账号
                                FundAccount = unpacker.GetStr(UfxField.FUND_ACCOUNT, ""),
                                //合约代码
                                ContractId = unpacker.GetStr(UfxField.CONTRACT_ID, ""),
                                //委托日期
                                EntrustDate = unpacker.GetInt(UfxField.ENTRUST_DATE, 0),
                                //委托时间
                                EntrustTime = unpacker.GetInt(UfxField.ENTRUST_TIME, 0),
                                //委托编码
                                OrderId = unpacker.GetStr(UfxField.ORDER_ID, ""),
                                //买卖标志
                                OrderSide = unpacker.GetInt(UfxField.ORDER_SIDE, 0),
                                //委托类型
                                OrderType = unpacker.GetInt(UfxField.ORDER_TYPE, 0),
                                //交易市场
                                ExchangeType = unpacker.GetStr(UfxField.EXCHANGE_TYPE, ""),
                                //证券类型
                                AssetType = unpacker.GetChar(UfxField.ASSET_TYPE, ' '),
                                //合同状态
                                OrderStatus = unpacker.GetChar(UfxField.ORDER_STATUS),
                                //标的代码
                                SecurityCode = unpacker.GetStr(UfxField.SECURITY_CODE, ""),
                                //委托数量
                                EntrustAmount = unpacker.GetInt(UfxField.ENTRUST_AMOUNT, 0),
                                //委托价格
                                EntrustPrice = unpacker.GetDouble(UfxField.ENTRUST_PRICE, 0d),
                                //撤单数量
                                WithdrawAmount = unpacker.GetInt(UfxField.WITHDRAW_AMOUNT, 0),
                                //成交数量
                                BusinessAmount = unpacker.GetInt(UfxField.BUSINESS_AMOUNT, 0),
                                //成交价格
                                BusinessPrice = unpacker.GetDouble(UfxField.BUSINESS_PRICE, 0d),
                                //成交金额
                                BusinessBalance = unpacker.GetDouble(UfxField.BUSINESS_BALANCE, 0d),
                                //撤单状态
                                CancelFlag = unpacker.GetChar(UfxField.CANCEL_FLAG, ' '),
                                //撤单信息
                                CancelInfo = unpacker.GetStr(UfxField.CANCEL_INFO, ""),
                                //定位串
                                PositionStr = unpacker.GetStr(UfxField.POSITION_STR, ""),
                                //算法参数
                                AlgoParam = unpacker.GetStr(UfxField.ALGO_PARAM, ""),
                                //触发类型
                                TouchMode = unpacker.GetChar(UfxField.TOUCH_MODE, ' '),
                                //备注
                                Remark = unpacker.GetStr(UfxField.REMARK, ""),
                                //委托序列号
                                QuoteNo = unpacker.GetStr(UfxField.QUOTE_NO, ""),
                                //客户编码
                                ClientId = unpacker.GetStr(UfxField.CLIENT_ID, ""),
                                //货币代码
                                MoneyType = unpacker.GetChar(UfxField.MONEY_TYPE, ' '),
                                //报盘成功返回的委托号
                                EntrustReference = unpacker.GetStr(UfxField.QUOTE_NO, ""),
                                //证券名称
                                SecurityName = unpacker.GetStr(UfxField.SECURITY_NAME, ""),
                                //产品名称
                                ProductName = unpacker.GetStr(UfxField.PROD_NAME, ""),
                                //客户姓名
                                ClientName = unpacker.GetStr(UfxField.CLIENT_NAME, ""),
                                //委托数量
                                EntrustAmountDouble = unpacker.GetDouble(UfxField.ENTRUST_AMOUNT, 0d),
                                //撤单数量
                                WithdrawAmountDouble = unpacker.GetDouble(UfxField.WITHDRAW_AMOUNT, 0d),
                                //成交数量
                                BusinessAmountDouble = unpacker.GetDouble(UfxField.BUSINESS_AMOUNT, 0d),
                                //预交易备份信息
                                PreTrade = unpacker.GetStr(UfxField.PRE_TRAD, ""),
                                //超级OTC账户
                                UltraContractId = unpacker.GetStr(UfxField.ULTRA_CONTRACT_ID, ""),
                            };
                            // Keeps the last row's cursor for the next request.
                            positionStr = item.PositionStr;
                            // The readable algorithm parameter text is derived from the raw
                            // AlgoParam through BuildAlgoParamText before the row is stored.
                            item.AlgoParamText = BuildAlgoParamText(item.AlgoParam);
                            result.Add(item);
                            unpacker.Next();
                            // This tally is what the loop compares with the requested page size.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Records the message on the reply, which stops further paging through the
                        // HasError check.
                        reply.SetError(ex.Message);
                    },
                }.Call();
                // Stops when the last row gave no cursor to continue from.
                if (string.IsNullOrEmpty(positionStr)) break;
            }
            // Returned with all rows gathered so far, whether or not an error was set.
            return reply;
        }
    }
}
