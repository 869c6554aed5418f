using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Adapter for the XTP back end; many queries return empty replies, null or 0 instead of
    /// calling the API.
    /// </summary>
    public class XTPCompany : HSCompany
    {
        Bribebex.PBOXFAST.Infrastructure.User user;

        public XTPCompany(Bribebex.PBOXFAST.Infrastructure.User user)
            : base(user)
        {
            this.user = user;
        }

        #region 普通交易相关

        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            await Task.Delay(1);
            // Stock info comes from the local quote lookup without a back-end confirmation.
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        /// <summary>
        /// 获取可买余额和可买数量
        /// </summary>
        /// <returns></returns>
        public override async Task<Reply<EnableBuyQryResponse>> GetEnableBuyQuery(EnableBuyQryRequest request)
        {
            await Task.Delay(1);
            // An empty reply means no buyable balance or amount is supplied.
            return new Reply<EnableBuyQryResponse>();
        }

        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            await Task.Delay(1);
            return null;
        }

        /// <summary>
        /// 设置默认委托数量方式
        /// </summary>
        /// <param name="enableAmount"></param>
        /// <param name="defaultAmount"></param>
        /// <returns></returns>
        public override int SetDefaultEntrustAmount(int? enableAmount, int defaultAmount)
        {
            // The enable amount is ignored; the configured default is always used.
            return defaultAmount;
        }

        /// <summary>
        /// 表示是否支持融券卖出反向买入
        /// </summary>
        /// <returns></returns>
        public override bool GetIsSupportBuyRepo()
        {
            return false;
        }

        #endregion

        #region 新股交易相关

        /// <summary>
        /// 获取可申购数量
        /// </summary>
        /// <param name="newStockInfo"></param>
        /// <param name="newStockQuotaInfo"></param>
        /// <returns></returns>
        public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            //沪市科创板股票
            int subscribtAmount = ((newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1") ? 0 : 1;
            if (subscribtAmount == 0)
            {
                // Result is the smaller of the per-issue limit and the quota, e.g. HighAmount 5000
                // with StibEnableQuota 3000 gives 3000.
                return newStockInfo.HighAmount < newStockQuotaInfo.StibEnableQuota ? newStockInfo.HighAmount : newStockQuotaInfo.StibEnableQuota;
            }
            else
            {
                return newStockInfo.HighAmount < newStockQuotaInfo.EnableAmount ? newStockInfo.HighAmount : newStockQuotaInfo.EnableAmount;
            }
        }

        /// <summary>
        /// 当前认购份额
        /// </summary>
        public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Same classification as GetNewStockSubscribeAmount; the two must change together to
            // stay consistent.
            int subscribtAmount = ((newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1") ? 0 : 1;
            if (subscribtAmount == 0)
            {
                // Returns the raw quota with no cap by the HighAmount.
                return newStockQuotaInfo.StibEnableQuota;
            }
            else
            {
                return newStockQuotaInfo.EnableAmount;
            }
        }
        #endregion

        #region 现金类理财产品
        /// <summary>
        /// 赎回查询
        /// </summary>
        /// <param name="enableBuyQryRequest"></param>
        /// <returns></returns>
        public async override Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            await Task.Delay(1);
            // Always 0, so no redeemable amount is offered.
            return 0;
        }

        #endregion

        #region 证券账户深圳港股通信息(传1990)

        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            await Task.Delay(1);
            // Entrusts are filtered from locally held trade data; the request argument is not sent
            // anywhere.
            return (user as SecuUser).TradeData.GetEntrustInfos(entrustFilter);
        }

        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);
            // Deals come from local trade data in the same way; the request is ignored.
            return (user as SecuUser).TradeData.GetDealInfos(dealFilter);
        }

        #endregion

        #region 信用账户

        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        public override async Task<Reply<EnableBuyQryResponse>> QueryMarginMaxEntrustAmount(SecuMaxBuyQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<EnableBuyQryResponse>();
        }

        /// <summary>
        /// 获取信用账户普通股可买量
        /// </summary>
        /// <param name="request">查询参数</param>
        /// <param name="secuUser">信用账户</param>
        /// <param name="secuStockAccount">资金账户</param>
        /// <returns></returns>
        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            await Task.Delay(1);
            return null;
        }

        /// <summary>
        /// 信用账户可取/可用资金
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<MarginEntransAmountQryResponse>> QueryMarginEntransAmount(MarginEntransAmountQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<MarginEntransAmountQryResponse>();
        }

        /// <summary>
        /// 设置担保物账户冻结
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            await Task.Delay(1);
            return new Reply<MarginCollateralFrozeResponse>();
        }

        /// <summary>
        /// 设置担保物账户解冻
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            return new Reply<MarginCollateralUnfrozeResponse>();
        }

        /// <summary>
        /// 获取合约申请编号
        /// </summary>
        public override string GetCompactApplyIdStr(System.Collections.ObjectModel.ObservableCollection<MarginCompactQryResponse> beltInfos, MarginCompactQryResponse beltInfo)
        {
            string strApplyIds = string.Empty;
            // With no selected contract the user is prompted and an empty string is returned,
            // which callers must treat as nothing to submit.
            if (beltInfo == null)
            {
                MessageBox.Info("请选择需要进行展期提交的合约", "提示");
            }
            else
            {
                // Only the selected contract's id is used; the collection of contracts is ignored.
                strApplyIds = beltInfo.CompactId;
            }
            return strApplyIds;
        }

        #endregion

        #region 期权交易

        public override async Task<Reply> QueryOptionEnableAmount(OptionQryEnAmountRequest request)
        {
            await Task.Delay(1);
            return new Reply<OptionQryEnAmountResponse>();
        }

        public override QuoteCode GetOptionQuoteCode(OptionPositionClickMessage optionPositionMsg)
        {
            // The position's own quote code is the fallback when the option code is unknown or no
            // snapshot arrives.
            var quoteCode = optionPositionMsg.QuoteCode;
            if ((user as OptionUser).TradeData.AllOptionCodeDic.TryGetValue(optionPositionMsg.OptionCode, out var codeInfo))
            {
                var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(codeInfo.ExchangeType);
                // The callback replaces quoteCode only if GetSnapshot invokes it before this
                // method returns; a later callback does not change the returned value.
                QuoteHelper.GetSnapshot(codeInfo.StockCode, marketCode, (snapshot) =>
                {
                    quoteCode = new QuoteCode { ProdCode = snapshot.ProdCode, MarketCode = snapshot.MarketCode };
                });
            }
            return quoteCode;
        }

        public override string GetOptionContractCode(OptionPositionClickMessage optionPositionMsg)
        {
            // Falls back to the position's contract code when the option is missing from the code
            // dictionary.
            string contractCode = optionPositionMsg.PositionInfo.ContractCode;
            if ((user as OptionUser).TradeData.AllOptionCodeDic.TryGetValue(optionPositionMsg.PositionInfo.OptionCode, out var codeInfo))
            {
                contractCode = codeInfo.ContractCode;
            }
            return contractCode;
        }

        /// <summary>
        /// 获取行权价
        /// </summary>
        /// <param name="positionItem"></param>
        /// <returns></returns>
        public override double GetExercisePrice(OptionQryPositionResponse positionItem)
        {
            // 0 is returned when the option code is not in the dictionary.
            double exerciseRrice = 0;
            if ((user as OptionUser).TradeData.AllOptionCodeDic.TryGetValue(positionItem.OptionCode, out var codeInfo))
            {
                exerciseRrice = codeInfo.ExercisePrice;
            }
            return exerciseRrice;
        }

        public override async Task<Reply<OptionCombEntrustCodeEnterResponse>> OptionCombEntrustCodeEnter(OptionCombEntrustCodeEnterRequest request)
        {
            await Task.Delay(1);
            return new Reply<OptionCombEntrustCodeEnterResponse>();
        }

        public override async Task<Reply<OptionCombExerciseCodeEnterResponse>> OptionCombExerciseCodeEnter(OptionCombExerciseCodeEnterRequest request)
        {
            await Task.Delay(1);
            return new Reply<OptionCombExerciseCodeEnterResponse>();
        }

        /// <summary>
        /// 组合行权流水
        /// </summary>
        /// <returns></returns>
        public override async Task<Reply> QueryOpitonCombExerciseFlow()
        {
            // The combined exercise flow is queried with the combined entrust flow request and
            // API.
            var request = new OptionQryCombEntrustFlowRequest(user);
            return await (user as OptionUser).Api.QueryOpitonCombEntrustFlow(request);
        }
        #endregion


        #region ETF

        public override async Task<int> GetETFRedeemAmount(string etfCode, string etfExchangeType)
        {
            await Task.Delay(1);
            // Always 0, so no ETF redemption amount is reported.
            return 0;
        }

        #endregion
    }
}
