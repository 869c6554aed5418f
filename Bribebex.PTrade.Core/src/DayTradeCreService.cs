/*
 * Routes the day-trade base service's queries and orders through the credit-account user taken
 * from the global IoC object, building margin requests in place of plain ones. The buy type, sell
 * type and finance-first flag are read from SettingService on every access, so a change applies on
 * the next call without any caching here. When the buy type is CollateralBuy and finance-first is
 * set, buy orders first query the type '6' buyable amount and fill as much as it allows before
 * sending the rest as type '9'. The same setting makes the capital methods use the EnFin capital
 * data. Query*Reply methods refresh CreUser.TradeData, and Get* methods read that cached data
 * through the base class's filters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class DayTradeCreService : DayTradeService
    {
        /// <summary>
        /// Resolved once per instance; if IGlobal is not a Global or its CreUser is not a CreUser,
        /// the cast throws while the service is being constructed.
        /// </summary>
        private CreUser CreUser = (CreUser)((Global)IoC.Get<IGlobal>()).CreUser;

        public override NodeType NodeType { get { return CreUser.NodeType; } }
        protected override string FundAccount { get { return CreUser.FundAccount; } }

        /// <summary>
        /// Each enum is cast to char and sent as the entrust type, so its underlying value must be
        /// the code the trade API expects.
        /// </summary>
        private CreditBuyType CreditBuyType { get { return SettingService.Read<CreditBuyType>("SystemSetting/DayTradeCreditBuyType"); } }
        private CreditSellType CreditSellType { get { return SettingService.Read<CreditSellType>("SystemSetting/DayTradeCreditSellType"); } }
        private bool FinanceBuyFirst { get { return SettingService.Read<bool>("SystemSetting/DayTradeFinanceBuyFirst"); } }

        private char RegisteFlag
        {
            // Sends '1' when the appropriateness-signing setting is true and '0' otherwise; every
            // margin order below sets RegisteSureFlag from this.
            get { return SettingService.Read<bool>("DefaultConfig/IsSignAppropriateness") ? '1' : '0'; }
        }

        public override async void HandleConfigChanged(string configName)
        {
            // These two settings decide which capital source QueryCapitalInfoReply and
            // GetCapitalInfo use, so capital is queried again instead of being left to the base
            // handler; a sell-type change still goes to the base.
            if (configName == "SystemSetting/DayTradeCreditBuyType" ||
                configName == "SystemSetting/DayTradeFinanceBuyFirst")
            {
                await QueryCapitalInfo();
            }
            else
            {
                base.HandleConfigChanged(configName);
            }
        }

        protected override async Task<Reply<InputConfirmResponse>> CheckStockCodeReply(string stockCode, string exchangeType)
        {
            var request = new SecuCodeEnterRequest(CreUser)
            {
                AssetProp = CreUser.AssetProp,
                EntrustProp = "0",
                StockCode = stockCode,
                EntrustBs = '1',
                ExchangeType = exchangeType,
                CashGroupProp = '1'
            };
            // The company object chosen for CreUser does the lookup, so its rules may differ by
            // broker node.
            return await CompanyService.Instance.GetCompany(CreUser).GetMarglorneVexInfo(request);
        }

        protected override async Task<Reply<EnableBuyQryResponse>> EnableBuyQueryReply(string stockCode, string exchangeType, double entrustPrice)
        {
            // Read once into a local so the request and the check below use the same value even if
            // the setting changes during the await.
            var entrustType = (char) CreditBuyType;
            var request = new SecuMaxBuyQryRequest(CreUser)
            {
                AssetProp = CreUser.AssetProp,
                EntrustProp = "0",
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustBs = '1',
                EntrustType = entrustType
            };
            var reply = await CreUser.Api.QuerySecuMaxBuy(request);
            // With type '9' and finance-first on, a second query with type '6' is run and the two
            // results are summed. Example: '9' gives EnableBuyAmount 300 and '6' gives 500, so 800
            // is returned. If the second query fails, its error reply is returned and the first
            // result is dropped.
            if (!reply.HasError && entrustType == '9' && FinanceBuyFirst)
            {
                var sumEnableBuyAmount = reply.Response.EnableBuyAmount;
                var sumEnableAmount = reply.Response.EnableAmount;
                reply = await FinanceEnableBuyQuery(stockCode, exchangeType, entrustPrice);
                if (!reply.HasError)
                {
                    reply.Response.EnableBuyAmount += sumEnableBuyAmount;
                    reply.Response.EnableAmount += sumEnableAmount;
                }
            }
            return reply;
        }

        /// <summary>
        /// Same request as EnableBuyQueryReply except the entrust type is fixed at '6'; the
        /// finance-first paths in both order methods use it to learn how much can be bought that
        /// way.
        /// </summary>
        private async Task<Reply<EnableBuyQryResponse>> FinanceEnableBuyQuery(string stockCode, string exchangeType, double entrustPrice)
        {
            var request = new SecuMaxBuyQryRequest(CreUser)
            {
                AssetProp = CreUser.AssetProp,
                EntrustProp = "0",
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustBs = '1',
                EntrustType = '6'
            };
            return await CreUser.Api.QuerySecuMaxBuy(request);
        }

        protected override async Task<int?> GetSellEnableAmountReply(InputConfirmResponse inputConfirmResponse, double entrustPrice)
        {
            // Passes the configured sell type as a char so the company object can work out the
            // sellable amount for that credit sell type.
            return await CompanyService.Instance.GetCompany(CreUser).GetMarginEnableSellAmount(inputConfirmResponse, entrustPrice, (char) CreditSellType);
        }

        protected override async Task<Reply> QueryCapitalInfoReply()
        {
            // && binds tighter than ||, so the EnFin query runs when the type's value is '6', or
            // when the type is CollateralBuy with finance-first set; otherwise the plain capital
            // query runs.
            if ((ushort) CreditBuyType == '6' || CreditBuyType == CreditBuyType.CollateralBuy && FinanceBuyFirst)
                return await CreUser.TradeData.QueryEnFinCapitalInfo();
            return await CreUser.TradeData.QueryCapitalInfo();
        }

        protected override async Task<Reply> QueryPositionInfosReply()
        {
            return await CreUser.TradeData.QueryPositionInfo();
        }

        protected override async Task<Reply> QueryDealInfosReply()
        {
            return await CreUser.TradeData.QueryDealInfo();
        }

        protected override async Task<Reply> QueryEntrustInfosReply()
        {
            return await CreUser.TradeData.QueryEntrustInfo();
        }

        protected override async Task<Reply> EntrustReply(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS)
        {
            // Only buys ('1') with CollateralBuy and finance-first take the split path; sells and
            // every other buy type send one order in the else branch.
            if (entrustBS == '1' && CreditBuyType == CreditBuyType.CollateralBuy && FinanceBuyFirst)
            {
                var reply = await FinanceEnableBuyQuery(stockCode, exchangeType, entrustPrice);
                // A failed quota query is passed back as is and no order is sent.
                if (reply.HasError)
                    return reply;
                var financeEnableBuyAmount = reply.Response.EnableBuyAmount;
                // The whole amount fits the type '6' quota, so a single '6' order is sent and no
                // split is needed.
                if (financeEnableBuyAmount >= entrustAmount)
                {
                    var request = new MarginEntrustRequest(CreUser)
                    {
                        AssetProp = CreUser.AssetProp,
                        StockCode = stockCode,
                        ExchangeType = exchangeType,
                        EntrustPrice = entrustPrice,
                        EntrustAmount = entrustAmount,
                        EntrustBs = entrustBS,
                        EntrustType = '6',
                        EntrustProp = "0",
                        RegisteSureFlag = RegisteFlag,
                        PtEntrustSrc = int.Parse("50005")
                    };
                    return await CreUser.Api.MarginEntrust(request);
                }
                // Split order: the financing part takes the full quota and the collateral part
                // takes the rest. Example: 1000 ordered with 600 financeable gives 600 as '6' and
                // 400 as '9'. A quota of 0 sends only the collateral order.
                var requests = new List<MarginEntrustRequest>
                {
                    new MarginEntrustRequest(CreUser)
                    {
                        AssetProp = CreUser.AssetProp,
                        StockCode = stockCode,
                        ExchangeType = exchangeType,
                        EntrustPrice = entrustPrice,
                        EntrustAmount = financeEnableBuyAmount,
                        EntrustBs = entrustBS,
                        EntrustType = '6',
                        EntrustProp = "0",
                        RegisteSureFlag = RegisteFlag,
                        PtEntrustSrc = int.Parse("50005")
                    },
                    new MarginEntrustRequest(CreUser)
                    {
                        AssetProp = CreUser.AssetProp,
                        StockCode = stockCode,
                        ExchangeType = exchangeType,
                        EntrustPrice = entrustPrice,
                        EntrustAmount = entrustAmount - financeEnableBuyAmount,
                        EntrustBs = entrustBS,
                        EntrustType = '9',
                        EntrustProp = "0",
                        RegisteSureFlag = RegisteFlag,
                        PtEntrustSrc = int.Parse("50005")
                    }
                };
                if (financeEnableBuyAmount <= 0)
                    requests.RemoveAt(0);
                // Both parts go out through one BatchEntrust call, so its reply, not a single
                // MarginEntrust reply, is returned.
                return await CreUser.BatchEntrust(requests);
            }
            else
            {
                var request = new MarginEntrustRequest(CreUser)
                {
                    AssetProp = CreUser.AssetProp,
                    StockCode = stockCode,
                    ExchangeType = exchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustAmount = entrustAmount,
                    EntrustBs = entrustBS,
                    EntrustType = entrustBS == '1' ? (char)CreditBuyType : (char)CreditSellType,
                    EntrustProp = "0",
                    RegisteSureFlag = RegisteFlag,
                    PtEntrustSrc = int.Parse("50005")
                };
                return await CreUser.Api.MarginEntrust(request);
            }  
        }

        protected override async Task<Reply<BatchEntrustResponse>> BatchEntrustReply(string stockCode, string exchangeType, double entrustPrice, List<int> entrustAmountList, char entrustBS)
        {
            var requests = new List<MarginEntrustRequest>();
            // Same split rule as EntrustReply, but the type '6' quota is queried once and used up
            // across the list in order.
            if (entrustBS == '1' && CreditBuyType == CreditBuyType.CollateralBuy && FinanceBuyFirst)
            {
                var reply = await FinanceEnableBuyQuery(stockCode, exchangeType, entrustPrice);
                if (reply.HasError)
                {
                    var newReply = new Reply<BatchEntrustResponse>();
                    // The quota query's reply has a different response type, so its error number
                    // is copied into a new batch reply with a fixed prefix on its message.
                    newReply.SetError(reply.ErrorNo, $"查询可融资金失败：{reply.ErrorInfo}");
                    return newReply;
                }
                var financeEnableBuyAmount = reply.Response.EnableBuyAmount;
                // Example: quota 500 and amounts [300, 400] give '6' 300, then '6' 200 and '9'
                // 200; any later amount, once the quota reaches 0, becomes a single '9' order.
                foreach (var amount in entrustAmountList)
                {
                    var restAmount = amount;
                    if (financeEnableBuyAmount > 0)
                    {
                        var financeAmount = System.Math.Min(financeEnableBuyAmount, restAmount);
                        financeEnableBuyAmount -= financeAmount;
                        restAmount -= financeAmount;
                        requests.Add(new MarginEntrustRequest(CreUser)
                        {
                            AssetProp = CreUser.AssetProp,
                            StockCode = stockCode,
                            ExchangeType = exchangeType,
                            EntrustPrice = entrustPrice,
                            EntrustAmount = financeAmount,
                            EntrustBs = entrustBS,
                            EntrustType = '6',
                            EntrustProp = "0",
                            RegisteSureFlag = RegisteFlag,
                            PtEntrustSrc = int.Parse("50005")
                        });
                    }
                    if (restAmount > 0)
                    {
                        requests.Add(new MarginEntrustRequest(CreUser)
                        {
                            AssetProp = CreUser.AssetProp,
                            StockCode = stockCode,
                            ExchangeType = exchangeType,
                            EntrustPrice = entrustPrice,
                            EntrustAmount = restAmount,
                            EntrustBs = entrustBS,
                            EntrustType = '9',
                            EntrustProp = "0",
                            RegisteSureFlag = RegisteFlag,
                            PtEntrustSrc = int.Parse("50005")
                        });
                    }
                }
            }
            else
            {
                // Without the split, each amount becomes exactly one request, in list order.
                requests = entrustAmountList.Select(i => new MarginEntrustRequest(CreUser)
                {
                    AssetProp = CreUser.AssetProp,
                    StockCode = stockCode,
                    ExchangeType = exchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustAmount = i,
                    EntrustBs = entrustBS,
                    EntrustType = entrustBS == '1' ? (char)CreditBuyType : (char)CreditSellType,
                    EntrustProp = "0",
                    RegisteSureFlag = RegisteFlag,
                    PtEntrustSrc = int.Parse("50005")
                }).ToList();
            }
            return await CreUser.BatchEntrust(requests);
        }

        protected override async Task<Reply<BatchWithdrawResponse>> BatchWithdrawReply(List<IEntrustQryResponse> entrustInfos)
        {
            // Each withdrawal copies only the entrust number, entrust property and exchange type
            // from the matching entrust record.
            var withdrawRequests = entrustInfos.Select(i => new MarginWithdrawRequest(CreUser)
            {
                EntrustNo = i.EntrustNo,
                EntrustProp = i.EntrustProp,
                ExchangeType = i.ExchangeType
            }).ToList();
            return await CreUser.BatchWithdraw(withdrawRequests);
        }

        protected override CapitalQryResponse GetCapitalInfo()
        {
            // Picks the cached capital that matches what QueryCapitalInfoReply would load for
            // FinanceBuy, or for CollateralBuy with finance-first.
            if (CreditBuyType == CreditBuyType.FinanceBuy || CreditBuyType == CreditBuyType.CollateralBuy && FinanceBuyFirst)
                return CreUser.TradeData.EnFinCapitalInfo;
            return CreUser.TradeData.CapitalInfo;
        }

        protected override List<PositionQryResponse> GetPositionInfos()
        {
            // PositionFilter, DealFilter and EntrustFilter come from the base class; each result
            // is copied into a new list, so callers can change it without touching TradeData.
            return CreUser.TradeData.GetPositionInfos(PositionFilter).ToList();
        }

        protected override List<IDealQryResponse> GetDealInfos()
        {
            return new List<IDealQryResponse>(CreUser.TradeData.GetDealInfos(DealFilter));
        }

        protected override List<IEntrustQryResponse> GetEntrustInfos()
        {
            return new List<IEntrustQryResponse>(CreUser.TradeData.GetEntrustInfos(EntrustFilter));
        }

        protected override List<IEntrustQryResponse> GetAllEntrustInfos()
        {
            // The predicate passes every record, so EntrustFilter is ignored and all cached
            // entrusts are returned.
            return new List<IEntrustQryResponse>(CreUser.TradeData.GetEntrustInfos(o => true));
        }
    }
}
