/*
 * Queries futures holdings and per-contract margin rates through UFX function calls on the class's
 * T2 connection and SysNodeId, turning returned rows into reply items. Each method builds a
 * UfxFunction. Its packer declares typed fields and then adds values in the same order, its
 * unpacker walks the result rows, and its exception handler records the error on the reply. The
 * hold query and the merged margin-rate query page by sending back the position string read from
 * the last row, and they call again while a call returns at least a full page of rows. Every loop
 * stops once the reply has an error, and the reply is returned with whatever items were gathered
 * by then.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TORREBEX.Log;
using TORREBEX.Communication;
using Bribebex.Core;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class FutuPTradeApi : IFutuApi, ITradeApi
    {
        /// <summary>
        /// Fetches holdings page by page with function 362862, sending the request's exchange type
        /// and contract code, and adds one FutuQryHoldResponse per returned row without merging.
        /// </summary>
        public async Task<Reply<FutuQryHoldResponse>> QryHoldSpecialAsync(FutuQryHoldRequest request)
        {
            var reply = new Reply<FutuQryHoldResponse>();

            // This is the page size used for loop control, and a QueryRequestNum of 0 or below
            // counts as 1, so the loop then goes on while any row comes back. Starting count at
            // that size makes the first pass run.
            int count = Math.Max(1, request.QueryRequestNum);
            // This is the paging cursor: empty on the first call, then replaced by the position
            // string of the last row of each page.
            string positionStr = "";

            // A full page means more rows may follow. With QueryRequestNum 50, pages of 50 and
            // then 12 rows take two calls and give 62 items; a page of exactly 50 followed by an
            // empty page takes three calls.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))      //请求数将所有持仓请求完
            {
                // Reset before each call so that count holds only this page's row count, which the
                // unpacker raises.
                count = 0;
                await new UfxFunction(T2, SysNodeId)
                {
                    FunctionNo = 362862,
                    PackerHandler = delegate (IT2Packer packer)
                    {
                        // The field declarations must match the AddValue calls below one to one,
                        // in order and type, so adding or moving a field means changing both lists
                        // together.
                        packer.AddField(FutuConst.Futu_Request_Entrust_Way, T2PackerFieldType.CHAR);
                        packer.AddField(FutuConst.Futu_Request_Server_Station, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Branch_No, T2PackerFieldType.INT);
                        packer.AddField(FutuConst.Futu_Request_Customer_Id, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Fund_Account, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_FundPassword, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Exchange_Type, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_UserToken, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Asset_Prop, T2PackerFieldType.CHAR);
                        packer.AddField(FutuConst.Futu_Request_Contract_Code, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Query_Request_Num, T2PackerFieldType.INT);
                        packer.AddField(FutuConst.Futu_Request_Position_Str, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Exchange_Req_AccountCode, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Exchange_Req_AssetNO, T2PackerFieldType.STRING);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ContractCode);
                        packer.AddValue(request.QueryRequestNum);
                        // Sends the cursor read from the last row of the previous page; it is
                        // empty on the first call.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = delegate (IT2UnPacker unpacker)
                    {
                        while (!unpacker.IsEOF)
                        {
                            var response = new FutuQryHoldResponse();
                            response.HSFlag = true;
                            response.ExchangeType = unpacker.GetStr(FutuConst.Futu_Returned_Exchange_Type, "");
                            response.ContractCode = unpacker.GetStr(FutuConst.Futu_Returned_Contract_Code, "");
                            response.EntrustBS = unpacker.GetChar(FutuConst.Futu_Returned_Entrust_Bs, '0');
                            response.EnableAmount = unpacker.GetInt(FutuConst.Futu_Returned_Enable_Amount, 0);
                            response.TodayHoldAmount = unpacker.GetInt(FutuConst.Futu_Returned_Today_Hold_Amount, 0);
                            response.OldHoldAmount = unpacker.GetInt(FutuConst.Futu_Returned_Old_Hold_Amount, 0);
                            response.TodayEnableAmount = unpacker.GetInt(FutuConst.Futu_Returned_Today_Enable_Amount, 0);
                            // The fallback is EnableAmount minus TodayEnableAmount, so with 10 and
                            // 4 it is 6. This relies on both having been read on the lines above.
                            response.OldEnableAmount = unpacker.GetInt(FutuConst.Futu_Returned_Old_Enable_Amount,
                                response.EnableAmount - response.TodayEnableAmount);
                            // Total hold is computed rather than read: today 3 plus old 5 gives 8.
                            response.HoldAmount = response.TodayHoldAmount + response.OldHoldAmount;

                            response.HedgeType = unpacker.GetChar(FutuConst.Futu_Returned_Hedge_Flag, '0');

                            response.OpenPrice = unpacker.GetDouble(FutuConst.Futu_Returned_Open_Price, 0);
                            response.PositionPrice = unpacker.GetDouble(FutuConst.Futu_Returned_Position_Price, 0);

                            response.Margin = unpacker.GetDouble(FutuConst.Futu_Returned_Margin, 0);
                            response.HoldProfit = unpacker.GetDouble(FutuConst.Futu_Returned_Hold_Profit, 0);
                            // Overwritten on every row, so after the page only the last row's
                            // position string remains as the cursor for the next call.
                            positionStr = unpacker.GetStr(FutuConst.Futu_Request_Position_Str, "");
                            response.CurrentAmount = unpacker.GetInt(FutuConst.Futu_Returned_Current_Amt, 0);
                            response.BeginCost = unpacker.GetDouble(FutuConst.Futu_Returned_Begin_Cost_Balance, 0);
                            response.CurrentCost = unpacker.GetDouble(FutuConst.Futu_Returned_Current_Cost_Balance, 0);
                            response.UncomeBuyAmount = unpacker.GetInt(FutuConst.Futu_Returned_Uncome_Buy_Amt, 0);
                            response.UncomeSellAmount = unpacker.GetInt(FutuConst.Futu_Returned_Uncome_Sell_Amt, 0);
                            response.PreBuyBalance = unpacker.GetDouble(FutuConst.Futu_Returned_Pre_Buy_Balance, 0);
                            response.PreSellBalance = unpacker.GetDouble(FutuConst.Futu_Returned_Pre_Sell_Balance, 0);
                            response.RealBuyAmount = unpacker.GetInt(FutuConst.Futu_Returned_Real_Buy_Amount, 0);
                            response.RealSellAmount = unpacker.GetInt(FutuConst.Futu_Returned_Real_Sell_Amount, 0);
                            response.RealOpenBalance = unpacker.GetDouble(FutuConst.Futu_Returned_Real_Open_Balance, 0);
                            response.RealSellBalance = unpacker.GetDouble(FutuConst.Futu_Returned_Real_Sell_Balance, 0);
                            response.TodayBuyFee = unpacker.GetDouble(FutuConst.Futu_Returned_Today_Buy_Fee, 0);
                            response.TodaySellFee = unpacker.GetDouble(FutuConst.Futu_Returned_Today_Sell_Fee, 0);
                            response.AccountCode = unpacker.GetStr(FutuConst.Exchange_Res_AccountCode, "");
                            response.AssetNo = unpacker.GetStr(FutuConst.Exchange_Res_AssetNO, "");
                            reply.Result.Add(response);
                            unpacker.Next();
                            // Counts raw rows for the page-full test in the loop condition.
                            count++;
                        }
                    },
                    ExceptionHandler = delegate (Exception ex)
                    {
                        // Setting the error makes the while condition false on its next check.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }

            return reply;
        }

        /// <summary>
        /// Fetches short and long margin ratios per contract with function 362867, sending the
        /// exchange type, and maps each returned row to one item.
        /// </summary>
        public async Task<Reply<FutuQryMarginRateResponse>> QueryContractMarginRateAsync(FutuQryMarginRateRequest request)
        {
            var reply = new Reply<FutuQryMarginRateResponse>();

            int count = Math.Max(1, request.QueryRequestNum);

            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))      //请求数将所有请求完即可退出
            {
                // count is reset here and nothing in this method raises it, so the loop condition
                // fails after the first call and a single request is made.
                count = 0;
                await new UfxFunction(T2, SysNodeId)
                {
                    FunctionNo = 362867,
                    PackerHandler = delegate (IT2Packer packer)
                    {
                        // The declared fields must match the AddValue calls below one to one, in
                        // order and type. No position string is sent in this query.
                        packer.AddField(FutuConst.Futu_Request_Entrust_Way, T2PackerFieldType.CHAR);
                        packer.AddField(FutuConst.Futu_Request_Server_Station, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Branch_No, T2PackerFieldType.INT);
                        packer.AddField(FutuConst.Futu_Request_Customer_Id, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Fund_Account, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_FundPassword, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Exchange_Type, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_UserToken, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Asset_Prop, T2PackerFieldType.CHAR);
                        packer.AddField(FutuConst.Futu_Request_Query_Request_Num, T2PackerFieldType.INT);
                        packer.AddField(FutuConst.Exchange_Req_AccountCode, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Exchange_Req_AssetNO, T2PackerFieldType.STRING);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = delegate (IT2UnPacker unpacker)
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Each row here carries both the short and the long ratio, so it maps
                            // straight to one item.
                            var futuQryMarginResponse = new FutuQryMarginRateResponse()
                            {
                                ExchangeType = unpacker.GetStr(FutuConst.Futu_Returned_Exchange_Type),
                                ContractCode = unpacker.GetStr(FutuConst.Futu_Returned_Contract_Code),
                                ShortMarginRatio = unpacker.GetDouble(FutuConst.Futu_Returned_Short_Margin_Ratio),
                                LongMarginRatio = unpacker.GetDouble(FutuConst.Futu_Returned_Long_Margin_Ratio),
                                AccountCode = unpacker.GetStr(FutuConst.Exchange_Res_AccountCode, ""),
                                AssetNo = unpacker.GetStr(FutuConst.Exchange_Res_AssetNO, "")
                            };
                            reply.Result.Add(futuQryMarginResponse);
                            unpacker.Next();
                        }
                    },
                    ExceptionHandler = delegate (Exception ex)
                    {
                        // The recorded error ends the while loop.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }

            return reply;
        }

        /// <summary>
        /// Uses function 362867 too, but without an exchange type field and with the
        /// position-string cursor. It folds rows that each carry one side's margin fare and ratio
        /// into one item per contract code and hedge flag.
        /// </summary>
        public async Task<Reply<FutuQryMarginRateResponse>> QueryContractMarginRateMoreAsync(FutuQryMarginRateRequest request)
        {
            var reply = new Reply<FutuQryMarginRateResponse>();
            int count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";

            // The paging works as in the hold query: another call follows only when the last call
            // returned at least max(1, QueryRequestNum) rows.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))      //请求数将所有请求完即可退出
            {
                count = 0;
                await new UfxFunction(T2, SysNodeId)
                {
                    FunctionNo = 362867,
                    PackerHandler = delegate (IT2Packer packer)
                    {
                        // The declared fields must match the AddValue calls below one to one, in
                        // order and type. There is no exchange type field, unlike the single-call
                        // margin query.
                        packer.AddField(FutuConst.Futu_Request_Entrust_Way, T2PackerFieldType.CHAR);
                        packer.AddField(FutuConst.Futu_Request_Server_Station, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Branch_No, T2PackerFieldType.INT);
                        packer.AddField(FutuConst.Futu_Request_Customer_Id, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Fund_Account, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_FundPassword, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_UserToken, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Futu_Request_Asset_Prop, T2PackerFieldType.CHAR);
                        packer.AddField(FutuConst.Futu_Request_Query_Request_Num, T2PackerFieldType.INT);
                        packer.AddField(FutuConst.Futu_Request_Position_Str, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Exchange_Req_AccountCode, T2PackerFieldType.STRING);
                        packer.AddField(FutuConst.Exchange_Req_AssetNO, T2PackerFieldType.STRING);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.QueryRequestNum);
                        // Sends the cursor taken from the last row of the previous page; it is
                        // empty on the first call.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = delegate (IT2UnPacker unpacker)
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The key fields and the side are read first because the side decides
                            // which pair of properties gets this row's fare and ratio.
                            var contractCode = unpacker.GetStr(FutuConst.Futu_Returned_Contract_Code);
                            var hedgeType = unpacker.GetChar(FutuConst.Futu_Returned_Hedge_Flag);
                            var longFlag = unpacker.GetChar(FutuConst.Futu_Returned_Entrust_Bs);

                            // The search covers items from earlier pages too, so buy and sell rows
                            // on different pages still end in one item. Example: rows (C1, hedge
                            // '0', side '1', ratio 0.12) and (C1, '0', '2', 0.14) give one item
                            // with LongMarginRatio 0.12 and ShortMarginRatio 0.14. The search is
                            // linear over all results so far.
                            var resp = reply.Result.FirstOrDefault(r => r.ContractCode == contractCode && r.HedgeFlag == hedgeType);
                            if (resp == null)
                            {
                                // New items get only contract code, hedge flag and one side's fare
                                // and ratio; exchange type, account code and asset number are not
                                // set on this path.
                                resp = new FutuQryMarginRateResponse();
                                resp.ContractCode = contractCode;
                                resp.HedgeFlag = hedgeType;
                                // Any side value other than '1' is taken as the short side.
                                if (longFlag == '1')
                                {
                                    //1是买入
                                    resp.LongMarginFare = unpacker.GetDouble(FutuConst.Futu_Returned_Margin_Fare);
                                    resp.LongMarginRatio = unpacker.GetDouble(FutuConst.Futu_Returned_Margin_Ratio);
                                }
                                else
                                {
                                    //2是卖出
                                    resp.ShortMarginFare = unpacker.GetDouble(FutuConst.Futu_Returned_Margin_Fare);
                                    resp.ShortMarginRatio = unpacker.GetDouble(FutuConst.Futu_Returned_Margin_Ratio);
                                }
                                reply.Result.Add(resp);
                            }
                            else
                            {
                                // A later row with the same key and side overwrites the fare and
                                // ratio set earlier.
                                if (longFlag == '1')
                                {
                                    //1是买入
                                    resp.LongMarginFare = unpacker.GetDouble(FutuConst.Futu_Returned_Margin_Fare);
                                    resp.LongMarginRatio = unpacker.GetDouble(FutuConst.Futu_Returned_Margin_Ratio);
                                }
                                else
                                {
                                    //2是卖出
                                    resp.ShortMarginFare = unpacker.GetDouble(FutuConst.Futu_Returned_Margin_Fare);
                                    resp.ShortMarginRatio = unpacker.GetDouble(FutuConst.Futu_Returned_Margin_Ratio);
                                }
                            }

                            // Overwritten on every row, so the last row's position string becomes
                            // the cursor for the next call.
                            positionStr = unpacker.GetStr(FutuConst.Futu_Request_Position_Str);
                            unpacker.Next();
                            // Raw rows are counted, not merged items, so a full page triggers
                            // another call even if its rows merged into fewer items.
                            count++;
                        }
                    },
                    ExceptionHandler = delegate (Exception ex)
                    {
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // An item whose other side's row never arrived has only one side's fare and ratio set.
            return reply;
        }
    }
}
