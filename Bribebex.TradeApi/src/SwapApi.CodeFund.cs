/*
 * Wraps four swap/option server calls as async methods that each build a UfxFunction from three
 * callbacks: a packer that declares fields and then appends values in the same order, an unpacker
 * that copies response fields into a Reply, and an exception handler that records the failure on
 * that Reply. The contract query pages through results, sending back the position string of the
 * last record received with each next request. The fund and contract queries add one result per
 * record until the unpacker reaches EOF. The withdraw and value-table calls read one record into
 * reply.Response, and every method returns its Reply after Call completes.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 二期期权相关功能的api类
    /// </summary>
    public partial class SwapApi : ISwapApi, ITradeApi
    {
        /// <summary>
        /// 查询合约信息
        /// </summary>
        public async Task<Reply<SwapCodeQryResponse>> SwapCodeQry(SwapCodeQryRequest request)
        {
            Reply<SwapCodeQryResponse> reply = new Reply<SwapCodeQryResponse>();
            // Starting count at the page size makes the while condition true on the first pass; a
            // QueryRequestNum of zero or less is treated as 1, so with 50 the count starts at 50.
            int count = Math.Max(1, request.QueryRequestNum);
            // Empty on the first request; afterwards it holds the last record's position string,
            // shared by the packer and unpacker closures across iterations.
            string positionStr = "";

            // Another page is requested only when no error is recorded and the previous page was
            // full: with a page size of 50, a page of 50 rows loops again, while 37 rows leaves
            // count at 37 and ends the loop.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum)) // continue if query max num
            {
                // Reset so that count reflects only the rows of the page about to be fetched.
                count = 0;
                // A new function is built per page; its closures capture the positionStr variable
                // itself, so the packer sends whatever position the previous page left there.
                var function = new UfxFunction(dataHandler)
                {
                    FunctionNo = PTradeFunctionKey.FUNC_SWAP_CODE_QRY,//期权合约查询
                    PackerHandler = (packer) =>
                    {
                        // The four AddValue calls below follow the same order as these field
                        // declarations.
                        packer.AddField(Ufx.User_Token, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(Ufx.Position_Str, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(Ufx.Query_Request_Num, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(Ufx.Security_Code, T2PackerFieldType.String, 16000000, 4);

                        packer.AddValue(request.UserToken);
                        packer.AddValue(positionStr);
                        // The raw QueryRequestNum is sent, not the value clamped to at least 1
                        // that the loop uses.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.SecurityCode);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // reply is created once outside the loop, so its Result list
                            // accumulates the records of every page.
                            var results = reply.Result;
                            var detail = new SwapCodeQryResponse
                            {
                                ExchangeType = unpacker.GetStr(Ufx.Exchange_Type),
                                SecurityCode = unpacker.GetStr(Ufx.Security_Code),
                                SecurityName = unpacker.GetStr(Ufx.Security_Name),
                                PriceStep = unpacker.GetDouble(Ufx.Price_Step),
                                LowAmount = unpacker.GetInt(Ufx.LowAmount),
                                AmountHand = unpacker.GetInt(Ufx.AmountHand),
                                Description = unpacker.GetStr(Ufx.Description),
                                PositionStr = unpacker.GetStr(Ufx.Position_Str),
                                SecurityNameLong = unpacker.GetStr(Ufx.SecurityNameLong),
                                InsFamily = unpacker.GetStr(Ufx.InsFamily),
                                MoneyType = unpacker.GetStr(Ufx.Money_Type),
                                AssetType = unpacker.GetStr(Ufx.AssetType),
                                ExchangeRegion = unpacker.GetStr(Ufx.ExchangeRegion)
                            };

                            // update position string
                            positionStr = detail.PositionStr;

                            results.Add(detail);
                            // Advancing the unpacker moves to the next record; without it the loop
                            // would keep reading the same one.
                            unpacker.Next();
                            // count feeds the full-page test in the while condition.
                            count++;
                        }
                    },
                    ExceptionHandler = (exception) =>
                    {
                        // Only the message is kept; the loop condition checks reply.HasError
                        // before asking for another page.
                        reply.SetError(exception.Message);
                    }
                };

                // If the first page is empty, positionStr is still empty and the break below ends
                // the loop; a later empty page leaves the previous position in place, but count
                // stays 0, so the while condition ends it instead.
                await function.Call();
                // no more data
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }

            // Holds every record gathered so far, even when an error was recorded on a later page.
            return reply;
        }

        /// <summary>
        /// 期权普通撤单
        /// </summary>
        public async Task<Reply<SwapSecuWithdrawResponse>> SwapSecuWithdraw(SwapSecuWithdrawRequest request)
        {
            Reply<SwapSecuWithdrawResponse> reply = new Reply<SwapSecuWithdrawResponse>();
            var function = new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_SECU_ENTRUST_WITHDRAW,//期权普通撤单
                PackerHandler = (packer) =>
                {
                    // The eight AddValue calls below are appended in this same field order.
                    packer.AddField(Ufx.User_Token, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Ufx.Contract_Id, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Ufx.Order_Id, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Ufx.Security_Code, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Ufx.Exchange_Type, T2PackerFieldType.String, 16000000, 4);
                    // Order_Side and Order_Type are declared as Int, unlike the string fields
                    // around them.
                    packer.AddField(Ufx.Order_Side, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(Ufx.Order_Type, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(Ufx.Entrust_Reference, T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ContractId);
                    packer.AddValue(request.OrderId);
                    // The request's StockCode fills the Security_Code field.
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OrderSide);
                    packer.AddValue(request.OrderType);
                    packer.AddValue(request.EntrustReference);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Only Order_Id is read, and only from the current record; there is no EOF
                    // loop here.
                    reply.Response.OrderId = unpacker.GetStr(Ufx.Order_Id);
                },
                ExceptionHandler = (exception) =>
                {
                    reply.SetError(exception.Message);
                }
            };

            // Any failure is reported through reply rather than by the return value of Call.
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 期权资金查询
        /// </summary>
        public async Task<Reply<SwapFundQryResponse>> SwapFundQry(SwapFundQryRequest request)
        {
            Reply<SwapFundQryResponse> reply = new Reply<SwapFundQryResponse>();
            var function = new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_FUND_QRY,
                PackerHandler = (packer) =>
                {
                    packer.AddField(Ufx.User_Token, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Ufx.Contract_Id, T2PackerFieldType.String, 16000000, 4);
                    // FundAccount is not sent; the request's value is used only as a fallback when
                    // reading records.
                    packer.AddField(Ufx.Money_Type, T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ContractId);
                    packer.AddValue(request.MoneyType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Each record becomes one SwapFundQryResponse appended to reply.Result, so an
                    // empty response yields an empty list.
                    while (!unpacker.IsEOF)
                    {
                        var results = reply.Result;
                        var details = new SwapFundQryResponse
                        {
                            FundAccount = unpacker.GetStr(Ufx.Fund_Account),
                            ContractId = unpacker.GetStr(Ufx.Contract_Id),
                            MoneyType = unpacker.GetStr(Ufx.Money_Type),
                            CurrentBalance = unpacker.GetDouble(Ufx.Current_Balance),
                            EnableBalance = unpacker.GetDouble(Ufx.Enable_Balance),
                            FetchBalance = unpacker.GetDouble(Ufx.Fetch_Balance),
                            FrozenBalance = unpacker.GetDouble(Ufx.Frozen_Balance),
                            UnfrozenBalance = unpacker.GetDouble(Ufx.Unfrozen_Balance),
                            UncomeBalance = unpacker.GetDouble(Ufx.Uncome_Balance),
                            MaxQuota = unpacker.GetDouble(Ufx.MaxQuota),
                            FrozenBailBalance = unpacker.GetDouble(Ufx.FrozenBailBalance),
                            EnableBailBalance = unpacker.GetDouble(Ufx.EnableBailBalance),
                            CloseProfit = unpacker.GetDouble(Ufx.CloseProfit),
                            ClientId = unpacker.GetStr(Ufx.Client_Id),
                            SettledFund = unpacker.GetDouble(Ufx.SettledFund),
                            BeginBalance = unpacker.GetDouble(Ufx.Begin_Balance),
                            FreezedFund = unpacker.GetDouble(Ufx.FreezedFund),
                            RealBuyBalance = unpacker.GetDouble(Ufx.Real_BuyBalance),
                            RealSellBalance = unpacker.GetDouble(Ufx.Real_SellBalance),
                            ProdName = unpacker.GetStr(Ufx.Prod_Name),
                            ClientName = unpacker.GetStr(Ufx.Client_Name),
                            NetCashBal = unpacker.GetDouble(Ufx.NetCashBal),
                            ContractVal = unpacker.GetDouble(Ufx.ContractVal),
                            InitMarginavl = unpacker.GetDouble(Ufx.initMarginavl),
                            MarketValue = unpacker.GetDouble(Ufx.market_value),
                            CapAcctCode = unpacker.GetStr(Ufx.CapAcctCode),
                            KeyCapAcctId = unpacker.GetStr(Ufx.KeyCapAcctId)
                        };
                        // An empty ContractId in a record is replaced by the one requested, so a
                        // row returned with "" reports the requested contract.
                        if (details.ContractId == "")
                        {
                            details.ContractId = request.ContractId;
                        }

                        // Likewise an empty FundAccount falls back to request.FundAccount, which
                        // the request object carries even though it was not packed.
                        if (details.FundAccount == "")
                        {
                            details.FundAccount = request.FundAccount;
                        }

                        results.Add(details);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (exception) =>
                {
                    // A UfxException keeps its exception code through the two-argument SetError;
                    // any other exception records only its message.
                    if (exception is UfxException ufxhandle)
                    {
                        reply.SetError(ufxhandle.ExceptionCode, ufxhandle.Message);
                        return;
                    }

                    reply.SetError(exception.Message);
                }
            };

            // Results and any error are both available on reply once Call returns.
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 查询价值表
        /// </summary>
        public async Task<Reply<SwapOptiValueTableQryResponse>> QuerySwapOptiValueTableAsync(SwapOptiValueTableQryRequest request)
        {
            Reply<SwapOptiValueTableQryResponse> reply = new Reply<SwapOptiValueTableQryResponse>();
            // The function number comes from Ufx rather than PTradeFunctionKey, unlike the other
            // three calls.
            var function = new UfxFunction(dataHandler)
            {
                FunctionNo = Ufx.SwapOptiValueTableQry,//期权价值表查询
                PackerHandler = (packer) =>
                {
                    packer.AddField(Ufx.User_Token, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(Ufx.Contract_Id, T2PackerFieldType.String, 16000000, 4);
                    // ValueDate is declared as Int while the other three fields are strings.
                    packer.AddField(Ufx.ValueDate, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(Ufx.TradeUnit, T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ContractId);
                    packer.AddValue(request.ValueDate);
                    packer.AddValue(request.TradeUnit);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // One record is read straight into reply.Response without an EOF check, each
                    // value through GetFloat.
                    reply.Response.VolatilityH = unpacker.GetFloat(Ufx.VolatilityH);
                    reply.Response.VolatilityL = unpacker.GetFloat(Ufx.VolatilityL);
                    reply.Response.Delta = unpacker.GetFloat(Ufx.Delta);
                    reply.Response.Vega = unpacker.GetFloat(Ufx.Vega);
                    reply.Response.Gamma = unpacker.GetFloat(Ufx.Gamma);
                    reply.Response.Theta = unpacker.GetFloat(Ufx.Theta);
                    reply.Response.Rhon = unpacker.GetFloat(Ufx.Rhon);
                    reply.Response.Rhoq = unpacker.GetFloat(Ufx.Rhoq);
                    reply.Response.TheoreticalPrice = unpacker.GetFloat(Ufx.TheoreticalPrice);
                    reply.Response.NetKnockoutSeat = unpacker.GetFloat(Ufx.NetKnockoutSeat);
                    reply.Response.DeltaChange = unpacker.GetFloat(Ufx.DeltaChange);
                    // VegaChange is read with GetFloat, like the float reads around it, so its
                    // fractional part is kept.
                    reply.Response.VegaChange = unpacker.GetFloat(Ufx.VegaChange);
                    reply.Response.GammaChange = unpacker.GetFloat(Ufx.GammaChange);
                    reply.Response.ThetaChange = unpacker.GetFloat(Ufx.ThetaChange);
                    reply.Response.RhonChange = unpacker.GetFloat(Ufx.RhonChange);
                    reply.Response.RhoqChange = unpacker.GetFloat(Ufx.RhoqChange);
                    reply.Response.BreakEvenPoint = unpacker.GetFloat(Ufx.BreakEvenPoint);
                    reply.Response.ExpectedValue = unpacker.GetFloat(Ufx.ExpectedValue);
                    reply.Response.CurrentValue = unpacker.GetFloat(Ufx.CurrentValue);
                },
                ExceptionHandler = (exception) =>
                {
                    // Only the message is stored; unlike the fund query, a UfxException's code is
                    // not passed on.
                    reply.SetError(exception.Message);
                }
            };

            // reply is returned whether or not an error was recorded during the call.
            await function.Call();
            return reply;
        }
    }
}
