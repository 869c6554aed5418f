/*
 * Computes per-component figures for an ETF basket panel: trade status, offset prices clamped to
 * the daily limits, price and lot steps per exchange, order quantities, and estimated balances for
 * stock versus cash substitution. Several helpers look up the component's snapshot in FastQuotes
 * by product code and fall back to fixed defaults (0.01 price step, 100-share lot) when no quote
 * matches. Quantity and balance methods branch on the component's ReplaceFlag and on
 * TradeNoInfo.TradeNoKey ("SGETF" or "SHETF"), and scale by BasketUnit and TradeRatio.
 * SetIsPosition changes the matching entry in ComponentInfos and moves EstimateBalance by the same
 * quantity change. ChangeETFInfo swaps the current ETF record from etfCodeInfoDict and rebuilds
 * the quote code.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System.Windows;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 指数ETF
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {

        /// <summary>
        /// A missing snapshot is treated the same as a suspended one, so a component without quote
        /// data reports Stop; every other snapshot reports CanBuySell.
        /// </summary>
        private TradeStatus GetTradeStatus(QuoteSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return TradeStatus.Stop;
            }

            else if (QuoteHelper.IsStopt(snapshot))
            {
                return TradeStatus.Stop;

            }

            else
            {
                return TradeStatus.CanBuySell;
            }
        }

        /// <summary>
        ///获取偏离后的价格
        /// </summary>
        /// <param name="componentInfo">成分股信息</param>
        /// <param name="buyOrSell">买卖标识</param>
        /// <returns>成分股偏离后的价格</returns>
        private double GetOffsetPrice(ETFComponentInfo componentInfo, char buyOrSell)
        {
            // Null when FastQuotes has no entry for the component; the price step then falls back
            // to 0.01 through GetPriceStep and no limit clamp is applied.
            QuoteSnapshot snapshot = this.FastQuotes.FirstOrDefault(t => t.ProdCode == componentInfo.ComponentCode);
            double offsetPrice = 0d;
            if (buyOrSell == '1')
            {
                // StocksOffsetType "1" offsets by StocksOffsetAmount price steps, any other value
                // by that many percent of ComponentPrice. Example: price 10.00, type "1", amount
                // 3, step 0.01 gives 10.03; another type with amount 3 gives 10.30.
                offsetPrice = this.StocksOffsetType == "1" ? (componentInfo.ComponentPrice + this.StocksOffsetAmount * this.GetPriceStep(snapshot))
                       : (componentInfo.ComponentPrice + (componentInfo.ComponentPrice * this.StocksOffsetAmount / 100));
                //涨停价
                if (snapshot != null && snapshot.UpPrice > 0)
                {
                    // Caps the price at UpPrice; an UpPrice of zero or below is treated as absent.
                    offsetPrice = offsetPrice > (double)snapshot.UpPrice ? (double)snapshot.UpPrice : offsetPrice;
                }
            }
            else
            {
                // Both arms move the price down by the size of StocksOffsetAmount: a positive
                // amount is subtracted, a zero or negative one is added. Example: price 10.00,
                // type "1", step 0.01 and amount 3 or -3 both give 9.97.
                offsetPrice = this.StocksOffsetAmount > 0 ? (this.StocksOffsetType == "1" ? (componentInfo.ComponentPrice - this.StocksOffsetAmount * this.GetPriceStep(snapshot))
                       : (componentInfo.ComponentPrice - (componentInfo.ComponentPrice * this.StocksOffsetAmount / 100))) :
                       (this.StocksOffsetType == "1" ? (componentInfo.ComponentPrice + this.StocksOffsetAmount * this.GetPriceStep(snapshot))
                       : (componentInfo.ComponentPrice + (componentInfo.ComponentPrice * this.StocksOffsetAmount / 100)));
                //跌停价
                if (snapshot != null && snapshot.DownPrice > 0)
                {
                    // Raises the price to DownPrice when the offset would fall below it.
                    offsetPrice = offsetPrice < (double)snapshot.DownPrice ? (double)snapshot.DownPrice : offsetPrice;
                }
            }
            // Rounds through decimal to two places, dropping binary floating-point residue from
            // the step or percent arithmetic.
            offsetPrice = (double)Math.Round((decimal)offsetPrice, 2);
            return offsetPrice;
        }

        /// <summary>
        /// 获取最小价格变动单位
        /// </summary>
        /// <param name="quoteSummary">量化行情摘要</param>
        /// <returns>最小价格变动单位</returns>
        private double GetPriceStep(QuoteSnapshot quoteSummary)
        {
            if (quoteSummary == null)
            {
                // Default step used when no quote is available.
                return 0.01;
            }

            // The XSHG market maps to "SSE"; every other market code is treated as "SZSE".
            return TradeHelper.GetPriceStep((quoteSummary.MarketCode == "XSHG") ? "SSE" : "SZSE",
                MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteSummary.MarketCode), this.SecuUser.NodeType);
        }

        /// <summary>
        /// 获取最小申报单位
        /// </summary>
        /// <param name="stockCode">证券代码</param>
        /// <returns>最小申报单位</returns>
        private int GetAmountStepByCode(string stockCode)
        {
            // Default lot of 100 when the code is not found in FastQuotes.
            int amouStep = 100;
            var qt = this.FastQuotes.FirstOrDefault(t => t.ProdCode == stockCode);
            if (qt != null)
            {
                amouStep = TradeHelper.GetAmountStep((qt.MarketCode == "XSHG") ? "SSE" : "SZSE",
                        MarketExchangeTypeHelper.MarketCodeToExchangeType(qt.MarketCode), this.SecuUser.NodeType, "", ' ');
            }

            return amouStep;
        }

        /// <summary>
        /// 计算可委托数量
        /// </summary>
        /// <param name="componentInfo">ETF成分股信息</param>
        /// <returns>委托数量</returns>
        private int GetEntrustAmount(ETFComponentInfo componentInfo)
        {
            // Stays 0 for any other TradeNoKey and for ReplaceFlag values not accepted by the
            // matching branch.
            int entrustAmount = 0;

            if (this.TradeNoInfo.TradeNoKey == "SGETF")
            {
                if (componentInfo.ReplaceFlag == '0' || componentInfo.ReplaceFlag == '1')
                {
                    int stepAmount = this.GetAmountStepByCode(componentInfo.ComponentCode);
                    // Rounds ComponentUnit down to whole lots and ignores EnableAmount. Example:
                    // unit 1250, lot 100 gives 1200.
                    entrustAmount = (int)Math.Floor(Convert.ToDouble(componentInfo.ComponentUnit / stepAmount)) * stepAmount;
                }

            }
            else if (this.TradeNoInfo.TradeNoKey == "SHETF")
            {
                // Unlike the SGETF branch, flag '2' is also accepted here, and the quantity is
                // limited by EnableAmount.
                if (componentInfo.ReplaceFlag == '0' || componentInfo.ReplaceFlag == '1' || componentInfo.ReplaceFlag == '2')
                {
                    int candMinAmount = this.GetAmountStepByCode(componentInfo.ComponentCode);
                    if (componentInfo.EnableAmount <= 0) 
                    { 
                        entrustAmount = 0;
                    }
                    else if (componentInfo.EnableAmount < componentInfo.ComponentUnit)
                    {
                        // When EnableAmount is below ComponentUnit, it is used instead, rounded
                        // down to lots. Example: enable 350, unit 500, lot 100 gives 300.
                        entrustAmount = (int)Math.Floor(Convert.ToDouble(componentInfo.EnableAmount / candMinAmount)) * candMinAmount;
                    }
                    else
                    {
                        entrustAmount = (int)Math.Floor(Convert.ToDouble(componentInfo.ComponentUnit / candMinAmount)) * candMinAmount;
                    }
                }

            }
            return entrustAmount;
        }

        /// <summary>
        /// 计算申购红绿柱
        /// </summary>
        /// <param name="quote">行情数据</param>
        private string CalcPurchaseBar(QuoteSnapshot quote)
        {
            // Default code when neither limit condition holds; limit-up is tested before
            // limit-down.
            string bar = "NB04";
            if (QuoteHelper.IsLimitUp(quote, false))
            {
                bar = "NB07";
            }
            else if (QuoteHelper.IsLimitDown(quote, false))
            {
                bar = "NB06";
            }

            return bar;
        }

        private QuoteSnapshot GetSnapshotBase(string code, string etfType)
        {
            var marketCodes = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(etfType);
            // Takes the first of up to 20 keyboard-wizard matches within the market codes mapped
            // from etfType, only to learn its market code.
            var wizardCode = QuaberixContext.QuoteAdapter
                        .GetKeyboradWizard(code, 20, marketCodes, null).FirstOrDefault();
            if (wizardCode != null)
            {
                var mktCode = wizardCode.MarketCode;
                // The variable is reused for the snapshot fetched by code and matched market; with
                // no wizard match the method returns null.
                wizardCode = QuoteHelper.GetSnapshot(code, mktCode, null);
            }

            return wizardCode;
        }

        /// <summary>
        /// 预估金额
        /// </summary>
        /// <param name="componentInfo">成分股信息</param>
        /// <returns>预估金额</returns>
        private double GetEstimateBalance(ETFComponentInfo componentInfo)
        {
            // Flags '0' and '1' are valued from quantities and prices; every other flag returns
            // the stored ReplaceBalance.
            if (componentInfo.ReplaceFlag == '0' || componentInfo.ReplaceFlag == '1')
            {
                if (componentInfo.IsReplace)
                {
                    // SZ components are valued at PreClose, others at ComponentPrice. Example:
                    // unit 100, ReplaceRatio 0.1, BasketUnit 2, price 10 gives 100 × 1.1 × 2 × 10
                    // = 2200.
                    double price = componentInfo.ComponentMarket == "SZ" ? componentInfo.PreClose : componentInfo.ComponentPrice;
                    return componentInfo.ComponentUnit * (1 + componentInfo.ReplaceRatio) * this.BasketUnit * price;
                }
                else
                {
                    return componentInfo.EntrustAmount * componentInfo.ComponentPrice;
                }
            }
            else
            {
                return componentInfo.ReplaceBalance;
            }
        }

        /// <summary>
        /// 计算预估现金替代
        /// </summary>
        /// <param name="componentInfo">成分股信息</param>
        /// <param name="isReplace">是否现金替代</param>
        /// <returns>替代信息</returns>
        private ETFComponentCodeReplaceInfo GetEstimateBalance(ETFComponentInfo componentInfo, bool isReplace)
        {
            int entrustAmount = 0;
            double replaceBalance = 0d;
            double difEstimateBalance = 0d;
            if (isReplace)
            {
                entrustAmount = 0;
                // Substitution is priced at LastPrice with the ReplaceRatio markup, while the
                // stock side below uses ComponentPrice.
                replaceBalance = componentInfo.ComponentUnit * (1 + componentInfo.ReplaceRatio) * this.BasketUnit * componentInfo.LastPrice;
                double entrustBalance = componentInfo.EntrustAmount * componentInfo.ComponentPrice;
                // Substitution cost minus the value of the current entrust quantity. Example:
                // substitution 2200 and entrust 200 × 10 = 2000 give 200.
                difEstimateBalance = componentInfo.ComponentUnit * (1 + componentInfo.ReplaceRatio) * this.BasketUnit * componentInfo.LastPrice - entrustBalance;
            }
            else
            {
                // Stock quantity from units per basket, basket count and TradeRatio percent, with
                // no lot rounding here. Example: unit 100, basket 2, ratio 50 gives 100.
                entrustAmount = componentInfo.ComponentUnit * this.BasketUnit * this.TradeRatio / 100;
                replaceBalance = 0;
                double replaceEstimate = componentInfo.ComponentUnit * (1 + componentInfo.ReplaceRatio) * this.BasketUnit * componentInfo.LastPrice;
                // The sign is reversed from the substitution branch: stock value minus
                // substitution cost.
                difEstimateBalance = entrustAmount * componentInfo.ComponentPrice - replaceEstimate;
            }

            return new ETFComponentCodeReplaceInfo()
            {
                EntrustAmount = entrustAmount, ReplaceBalance = replaceBalance, DifEstimateBalance = difEstimateBalance
            };
        }

        /// <summary>
        /// 是否调仓
        /// </summary>
        /// <param name="componentInfo">成分信息</param>
        /// <param name="isPosition">是否调仓</param>
        private void SetIsPosition(ETFComponentInfo componentInfo, bool isPosition)
        {
            var selectComponentInfo = componentInfo;

            // Only flags '0' and '1' have an adjustable quantity; others return without change.
            if (selectComponentInfo.ReplaceFlag != '1' && selectComponentInfo.ReplaceFlag != '0')
            {
                return;
            }

            // Quantity before the change, read from the argument and used for the EstimateBalance
            // delta at the end.
            var eamount = selectComponentInfo.EntrustAmount;
            var info = this.ComponentInfos.FirstOrDefault(t => t.ComponentCode == selectComponentInfo.ComponentCode);
            // The flag is stored even for entries with IsReplace set, which then return before any
            // quantity change.
            info.IsPosition = isPosition;

            //不可替代证券，禁止修改
            if (info.IsReplace)
            {
                return;
            }

            //是否调仓
            if (isPosition)
            {
                // Reduces the current order by held shares, never below zero. Example: entrust
                // 500, hold 300 gives 200; hold 600 gives 0.
                info.EntrustAmount = info.HoldAmount >= info.EntrustAmount ? 0 : info.EntrustAmount - info.HoldAmount;
            }
            else
            {
                // Restores the full quantity rounded down to 100-share lots. Example: unit 250,
                // basket 3, ratio 100 gives 750, then 700.
                info.EntrustAmount = (int)Math.Floor(Convert.ToDouble(info.ComponentUnit * this.BasketUnit * this.TradeRatio / 100) / 100) * 100;
            }
            //变更金额
            this.EstimateBalance += (info.EntrustAmount - eamount) * info.ComponentPrice;
        }

        /// <summary>
        /// 获取交易状态的类别
        /// </summary>
        /// <param name="processStatus">交易状态</param>
        /// <returns>状态类别</returns>
        private string GetProcessStatusType(string processStatus)
        {
            // Only StartCancleOrder yields "Warning"; statuses not listed fall to "Normal".
            switch (processStatus)
            {
                case "ApplyForPut":
                    return "Normal";
                case "PutPartSuccess":
                    return "Finished";
                case "PutFailed":
                    return "Normal";
                case "ApplyForRedeem":
                    return "Normal";
                case "StartEntryOrder":
                    return "Normal";
                case "CancleOrderOK":
                    return "Normal";
                case "ReCancleOrderOK":
                    return "Finished";
                case "StartCancleOrder":
                    return "Warning";
                case "CancleOrderSent":
                    return "Finished";
                case "RollBack":
                    return "Finished";
                default:
                    return "Normal";
            }
        }

        /// <summary>
        /// 计算调仓后的委托数量
        /// </summary>
        /// <param name="componentInfo">成分股信息</param>
        /// <returns>委托数量</returns>
        private int GetPositionEntrustAmount(ETFComponentInfo componentInfo)
        {
            int entrustAmount = 0;
            if (componentInfo.ReplaceFlag == '1' || componentInfo.ReplaceFlag == '0')
            {
                //是否调仓
                if (componentInfo.IsPosition)
                {
                    // Rounds the per-basket quantity to 100s before multiplying by BasketUnit,
                    // then subtracts holdings, never below zero. Example: unit 250, ratio 100,
                    // basket 3 gives 200 × 3 = 600; hold 450 leaves 150.
                    int unitAmount = (int)Math.Floor(Convert.ToDouble(componentInfo.ComponentUnit * this.TradeRatio / 100) / 100) * 100;
                    entrustAmount = componentInfo.HoldAmount >= unitAmount * this.BasketUnit ? 0 : unitAmount * this.BasketUnit - componentInfo.HoldAmount;
                }
                else
                {
                    // Here the total is rounded instead, so the same inputs give 750 rounded down
                    // to 700.
                    entrustAmount = (int)Math.Floor(Convert.ToDouble(componentInfo.ComponentUnit * this.BasketUnit * this.TradeRatio / 100) / 100) * 100;
                }
                // For every key except SGETF the result is capped by EnableAmount.
                entrustAmount = this.TradeNoInfo.TradeNoKey == "SGETF" ? entrustAmount : (componentInfo.EnableAmount < entrustAmount ? componentInfo.EnableAmount : entrustAmount);
            }

            return entrustAmount;
        }

        /// <summary>
        /// 检查ETF代码是否存在
        /// </summary>
        /// <returns>检查结果</returns>
        private bool CheckETFCode()
        {
            bool result = false;
            // False when the code or the dictionary is null, or when the code is not a key.
            if (this.ETFCode != null && this.etfCodeInfoDict != null)
            {
                if (this.etfCodeInfoDict.ContainsKey(this.ETFCode))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// 改变ETFInfo
        /// </summary>
        private void ChangeETFInfo()
        {

            // Leaves currentETFCodeInfo and ETFQuoteCode unchanged when the code is not in the
            // dictionary.
            if (this.etfCodeInfoDict != null && this.etfCodeInfoDict.ContainsKey(this.ETFCode))
            {
                this.currentETFCodeInfo = this.etfCodeInfoDict[this.ETFCode];
                //获取交易市场类型
                var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(this.currentETFCodeInfo.ExchangeType).FirstOrDefault();
                // The quote code pairs StockCode with that market code.
                this.ETFQuoteCode = new QuoteCode() { ProdCode = this.StockCode, MarketCode = marketCode };
            }

        }
    }
}
