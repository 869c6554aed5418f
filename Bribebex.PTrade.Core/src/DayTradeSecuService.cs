/*
 * Serves the same day-trade base operations for the ordinary securities account, sending each call
 * through the SecuUser taken from the global IoC object. No credit settings are read: orders use
 * EntrustRequest with no entrust type, withdrawals use WithdrawRequest, and capital always comes
 * from CapitalInfo. Query*Reply methods refresh SecuUser.TradeData and Get* methods read it back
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
    public class DayTradeSecuService : DayTradeService
    {
        /// <summary>
        /// Resolved once per instance; a global that is not a Global makes the cast throw during
        /// construction.
        /// </summary>
        private SecuUser SecuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;

        public override NodeType NodeType { get { return SecuUser.NodeType; } }
        protected override string FundAccount { get { return SecuUser.FundAccount; } }

        protected override bool CheckHodiernalQuota
        {
            get
            {
                // The quota check is turned off for the two NodeType values named here; any other
                // node keeps the base class's setting.
                return SecuUser.NodeType != NodeType.江苏银行港股通节点
                    && SecuUser.NodeType != NodeType.XX银行港股通节点 && base.CheckHodiernalQuota;
            }
        }

        protected override async Task<Reply<InputConfirmResponse>> CheckStockCodeReply(string stockCode, string exchangeType)
        {
            var request = new InputConfirmRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = "0"
            };
            // Uses InputConfirmRequest with EntrustProp "0" and no asset or buy fields, unlike the
            // margin code lookup.
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
        }

        protected override async Task<Reply<EnableBuyQryResponse>> EnableBuyQueryReply(string stockCode, string exchangeType, double entrustPrice)
        {
            var request = new EnableBuyQryRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustBs = '1',
                EntrustProp = "0"
            };
            // The buyable amount comes from the company object chosen for SecuUser, with no second
            // query or summing.
            return await CompanyService.Instance.GetCompany(SecuUser).GetEnableBuyQuery(request);
        }

        protected override async Task<int?> GetSellEnableAmountReply(InputConfirmResponse inputConfirmResponse, double entrustPrice)
        {
            // The entrust property "0" is passed as a string, where the margin version passes the
            // credit sell type.
            return await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(inputConfirmResponse, entrustPrice, "0");
        }

        protected override async Task<Reply> QueryCapitalInfoReply()
        {
            return await SecuUser.TradeData.QueryCapitalInfo();
        }

        protected override async Task<Reply> QueryPositionInfosReply()
        {
            return await SecuUser.TradeData.QueryPositionInfo();
        }

        protected override async Task<Reply> QueryDealInfosReply()
        {
            return await SecuUser.TradeData.QueryDealInfo();
        }

        protected override async Task<Reply> QueryEntrustInfosReply()
        {
            return await SecuUser.TradeData.QueryEntrustInfo();
        }

        protected override async Task<Reply> EntrustReply(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS)
        {
            // Only code, market, price, amount, direction and source are set, so every other
            // request field stays at its default.
            var request = new EntrustRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustAmount = entrustAmount,
                EntrustBs = entrustBS,
                PtEntrustSrc = int.Parse("50005")
            };
            return await SecuUser.Api.Entrust(request);
        }

        protected override async Task<Reply<BatchEntrustResponse>> BatchEntrustReply(string stockCode, string exchangeType, double entrustPrice, List<int> entrustAmountList, char entrustBS)
        {
            // One request per amount in list order, with no splitting, so the batch has exactly as
            // many orders as the list has amounts.
            var requests = entrustAmountList.Select(i => new EntrustRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustAmount = i,
                EntrustBs = entrustBS,
                PtEntrustSrc = int.Parse("50005")
            }).ToList();
            return await SecuUser.BatchEntrust(requests);
        }

        protected override async Task<Reply<BatchWithdrawResponse>> BatchWithdrawReply(List<IEntrustQryResponse> entrustInfos)
        {
            // Copies the entrust number, entrust property and exchange type from each record, so
            // the withdrawal matches that order's market.
            var withdrawRequests = entrustInfos.Select(i => new WithdrawRequest(SecuUser)
            {
                EntrustNo = i.EntrustNo,
                EntrustProp = i.EntrustProp,
                ExchangeType = i.ExchangeType
            }).ToList();
            return await SecuUser.BatchWithdraw(withdrawRequests);
        }

        protected override CapitalQryResponse GetCapitalInfo()
        {
            // The securities account has a single capital source, so no setting affects this.
            return SecuUser.TradeData.CapitalInfo;
        }

        protected override List<PositionQryResponse> GetPositionInfos()
        {
            return SecuUser.TradeData.GetPositionInfos(PositionFilter).ToList();
        }

        protected override List<IDealQryResponse> GetDealInfos()
        {
            return new List<IDealQryResponse>(SecuUser.TradeData.GetDealInfos(DealFilter));
        }

        protected override List<IEntrustQryResponse> GetEntrustInfos()
        {
            return new List<IEntrustQryResponse>(SecuUser.TradeData.GetEntrustInfos(EntrustFilter));
        }

        protected override List<IEntrustQryResponse> GetAllEntrustInfos()
        {
            // Passes every cached entrust and ignores EntrustFilter, which GetEntrustInfos
            // applies.
            return new List<IEntrustQryResponse>(SecuUser.TradeData.GetEntrustInfos(o => true));
        }
    }
}
