/*
 * Keeps a live valuation of a futures-versus-spot arbitrage. It holds a build basket and a close
 * basket of component stocks, a main future, a build-side future, a close-side future and the
 * index, each in a dictionary keyed "code.market". ObtainMethod loads snapshots into these
 * dictionaries and sums each basket two ways: once at last price, and once at previous close or at
 * a price from ArbitrageHelper.GetBalanceByHandicap using the handicap ratios. UpdateMethod routes
 * each incoming quote to its entry and adjusts the running totals by difference.
 * CalcMethod(snapshot) turns those totals into basis, basket, deviation and impact figures in
 * index points whenever the main future ticks. ObtainMethod must run before the update and calc
 * methods, and nothing may be called after Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELLAFEN.Common;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 基差监测策略
    /// </summary>
    public class BasisMonitorCalc:IDisposable
    {
        #region  声明变量
        /// <summary>
        /// 建仓股票集合
        /// key：contractCode.MarketCode
        /// </summary>
        public Dictionary<string, StockAttributes> buildStockValue = new Dictionary<string, StockAttributes>();
        /// <summary>
        /// 平仓股票集合
        /// key：contractCode.MarketCode
        /// </summary>
        public Dictionary<string, StockAttributes> closeStockValue = new Dictionary<string, StockAttributes>();
        /// <summary>
        /// 建仓期货集合
        /// key：contractCode.MarketCode
        /// </summary>
        public Dictionary<string, FutureAttributes> buildFutureValue = new Dictionary<string, FutureAttributes>();
        /// <summary>
        /// 平仓期货集合
        /// key：contractCode.MarketCode
        /// </summary>
        public Dictionary<string, FutureAttributes> closeFutureValue = new Dictionary<string, FutureAttributes>();

        /// <summary>
        /// Holds only the main future, under futureCode. Its entry gets a quote, a multiplier and
        /// InitParams, but none of the direction, handicap or order-copy settings that FutureComSet
        /// and CloseFutureComSet apply to the build and close futures.
        /// </summary>
        public Dictionary<string, FutureAttributes> futureValue = new Dictionary<string, FutureAttributes>();
        /// <summary>
        /// 指数集合
        /// key：contractCode.MarketCode
        /// </summary>
        public Dictionary<string, IndexAttributes> indexValue = new Dictionary<string, IndexAttributes>();

        /// <summary>
        /// 计算需要的一些参数
        /// </summary>
        CalcCommonFunc commonCalcFunc= new CalcCommonFunc();


        /// <summary>
        /// 指数CODE
        /// </summary>
        public string indexCode;

        /// <summary>
        /// 主力合约
        /// </summary>
        public string futureCode;

        /// <summary>
        /// 当月期货合约
        /// </summary>
        public string buildFutureCode;

        /// <summary>
        /// 近月期货合约
        /// </summary>
        public string closeFutureCode;

        /// <summary>
        /// Manual handicap level for every build-basket stock. It is passed to
        /// GetManualStockHandicapPrice when the basket loads and again on each of the stock's
        /// quotes, so a change takes effect on that stock's next quote.
        /// </summary>
        public Handicap manualBuildSpotHandicap = Handicap.Manual;
        /// <summary>
        /// Offset paired with manualBuildSpotHandicap in the same calls. It defaults to zero.
        /// </summary>
        public int manualBuildSpotOffset = 0;

        /// <summary>
        /// Manual level for the build-side future. It is applied in FutureComSet and again on each
        /// of that future's quotes in UpdateMethod.
        /// </summary>
        public FutureHandicap manualBuildFutureHandicap=FutureHandicap.Manual;
        public int manualBuildFutureOffset = 0;

        /// <summary>
        /// Manual level for close-basket stocks. It is used in CloseComSet and in the close branch
        /// of TiHuanStockValue.
        /// </summary>
        public Handicap manualCloseSpotHandicap = Handicap.Manual;
        public int manualCloseSpotOffset = 0;

        /// <summary>
        /// Manual level for the close-side future. It is applied in CloseFutureComSet and on each
        /// of its quotes in UpdateMethod.
        /// </summary>
        public FutureHandicap manualCloseFutureHandicap = FutureHandicap.Manual;
        public int manualCloseFutureOffset = 0;
        /// <summary>
        /// 建仓停牌股票
        /// </summary>
        public List<StockAttributes> BuildSuspendedStocks=new List<StockAttributes>();
        /// <summary>
        /// 建仓非停牌股票
        /// </summary>
        public List<StockAttributes> BuildNormalStocks=new List<StockAttributes>();
        /// <summary>
        /// 平仓停牌股票
        /// </summary>
        public List<StockAttributes> CloseSuspendedStocks=new List<StockAttributes>();
        /// <summary>
        /// 平仓非停牌股票
        /// </summary>
        public List<StockAttributes> CloseNormalStocks=new List<StockAttributes>();

        /// <summary>
        /// 建仓平仓策略参数
        /// </summary>
        private OtherSetting otherSetting;

        /// <summary>
        /// 建仓平仓参数设置
        /// </summary>
        public BuildCloseSetting calcBuildCloseSetting;

        /// <summary>
        /// 模板设置
        /// </summary>
        public DetailTemplateSetting detailTemplateSetting;

        /// <summary>
        /// 个股下单限制设置
        /// </summary>
        private DetailLimitSet calcPerSetting;
        /// <summary>
        /// 个股命中设置
        /// </summary>
        private DetailHitSet detailHitSet;

        //买卖档价位系数
        private string handicapRatio;

        //买卖档价位系数List
        public List<double> handicapRatioList = new List<double>();

        /// <summary>
        /// 其他买卖盘口参数
        /// </summary>
        public double otherHandicapOffset;

        /// <summary>
        /// 建仓预估篮子期货市值
        /// </summary>
        public double calcBuildFuturesMarketValue;

        /// <summary>
        /// 平仓预估篮子期货市值
        /// </summary>
        public double calcCloseFuturesMarketValue;

        /// <summary>
        /// 当前的基差=主力期货合约-指数；单位：点
        /// </summary>
        public double basis;

        /// <summary>
        /// 完美建仓成份股票总市值
        /// </summary>
        private double estimatedBuildStokcMarketValue;

        /// <summary>
        /// 完美建仓总市值
        /// </summary>
        private double estimatedBuildMarketValue;


        /// <summary>
        /// 建仓平仓篮子市场价值
        /// </summary>
        public double buildCombination;

        /// <summary>
        /// 建仓基差
        /// </summary>
        public double buildBasis;

        /// <summary>
        /// 建仓成交冲击
        /// </summary>
        public double buildImpact;

        /// <summary>
        /// 建仓偏离
        /// </summary>
        public double buildDeviation;

        /// <summary>
        /// 平仓篮子市场价值
        /// </summary>
        public double closeCombinationMarketValue;
        /// <summary>
        /// 完美平仓总市值
        /// </summary>
        private double estimatedCloseMarketValue;

        /// <summary>
        /// 平仓篮子
        /// </summary>
        public double closeCombination;
        /// <summary>
        /// 平仓基差
        /// </summary>
        public double closeBasis;
        /// <summary>
        /// 平仓成交冲击
        /// </summary>
        public double closeImpact;
        /// <summary>
        /// 平仓偏离
        /// </summary>
        public double closeDeviation;
        #endregion
        /// <summary>
        /// Reads the build/close, per-stock limit and hit settings from the template, and the
        /// handicap ratio and offset from the container's other settings. The cast throws
        /// InvalidCastException if Container is not a FutureSpotArbitrage.
        /// </summary>
        public BasisMonitorCalc(TemplateItem calcTemplateItem)
        {
            calcBuildCloseSetting = calcTemplateItem.templateSetting.BuildCloseSetting;
            calcPerSetting = calcTemplateItem.templateSetting.DetailLimitSetting;
            detailHitSet = calcTemplateItem.templateSetting.DetailHitSetting;
            otherSetting = ((FutureSpotArbitrage) calcTemplateItem.Container).FutureSpotSetting.OtherSetting;
            handicapRatio = otherSetting.HandicapRatio;
            otherHandicapOffset = otherSetting.HandicapOffset;
            // The code keys are built in the same "code.market" form as the dictionary keys, so
            // UpdateMethod can compare a quote's rebuilt key directly against them.
            indexCode = calcBuildCloseSetting.BuildSpotCode.Index.IndexCode + "." +
                                  commonCalcFunc.GetNewMarketCode(calcBuildCloseSetting.BuildSpotCode.Index.MarketCode);
            // futureCode and buildFutureCode are built from the same BuildFutureCode fields, so
            // they hold the same string. A quote for that contract therefore matches both the
            // main-future and build-future branches in UpdateMethod.
            futureCode = calcBuildCloseSetting.BuildFutureCode.ProdCode + "." +
                                     calcBuildCloseSetting.BuildFutureCode.Market;
            buildFutureCode = calcBuildCloseSetting.BuildFutureCode.ProdCode + "." +
                                          calcBuildCloseSetting.BuildFutureCode.Market;
            closeFutureCode = calcBuildCloseSetting.CloseFutureCode.ProdCode + "." +
                                           calcBuildCloseSetting.CloseFutureCode.Market;
            // The starting estimate is ForecastCash times the number of basket copies, e.g. 20,000
            // × 3 = 60,000. BuildCombination and the Calc methods reset the totals to this base
            // before adding any stock values.
            estimatedBuildMarketValue = calcBuildCloseSetting.BuildSpotCode.ForecastCash *
                                                         calcBuildCloseSetting.BuildSpotAmount;
            estimatedCloseMarketValue = calcBuildCloseSetting.CloseSpot.ForecastCash*
                                                        calcBuildCloseSetting.CloseSpotAmount;
            // An empty or null ratio string gives five ratios, all equal to 1.
            if (handicapRatio == "" || handicapRatio == null)
            {
                for (int i = 0; i < 5; i++)
                {
                    handicapRatioList.Add(1);
                }
            }
            else
            {
                // The ratio string is colon-separated and always yields exactly five ratios. For
                // example, "1:0.8:0.5" gives [1, 0.8, 0.5, 1, 1]. Entries after the fifth are
                // ignored, and a non-numeric entry makes double.Parse throw a FormatException,
                // which aborts construction.
                string[] array = handicapRatio.Split(':');
                var length = array.Length;
                for (int j = 0; j < 5; j++)
                {
                    if (j < length)
                    {
                        handicapRatioList.Add(double.Parse(array[j]));
                    }
                    else
                        handicapRatioList.Add(1);
                }
            }
        }


        #region  相关函数
        /// <summary>
        /// 建仓成份股相关参数设置
        /// </summary>
        private void BuildComSet(StockAttributes stock)
        {
            // The build-side copies, direction and handicap settings are set first. The tick size
            // is set before the two handicap price calls at the end, so those calls see the build
            // settings.
            stock.InitParams();
            stock.OrderCopies = calcBuildCloseSetting.BuildSpotAmount;
            stock.FutureDirectionToStockDirection(calcBuildCloseSetting.BuildFutureDirection);
            stock.CalcStockTotalAmout();
            stock.BuySellHandicap = calcBuildCloseSetting.BuildSpotHandicap;
            stock.HandicapOffset = calcBuildCloseSetting.BuildSpotHandicapOffset;
            stock.StockInitState();
            // Market must have at least three dot-separated parts, otherwise str[2] throws
            // IndexOutOfRangeException. A third part of "HongKong" gives a tick of 0.001; any
            // other value gives 0.01.
            var str = stock.Market.Split('.');
            if (str[2]=="HongKong")
            {
                stock.Hops = 0.001;
                
            }
            else
            {
                stock.Hops = 0.01;
            }
            // Computes the automatic price from the stock's own handicap level and offset, then
            // the manual price from the class-level manual build level and offset.
            stock.GetAutoStockHandicapPrice();
            stock.GetManualStockHandicapPrice(manualBuildSpotHandicap,manualBuildSpotOffset);
        }

        /// <summary>
        /// 平仓成份股相关参数设置
        /// </summary>
        private void CloseComSet(StockAttributes stock)
        {
            // Does the same setup as BuildComSet, but from the close settings and
            // CloseFutureEntrustDirection. Here the handicap, offset, copies and total amount are
            // assigned before InitParams and StockInitState run, which is the reverse of the build
            // side's order.
            stock.BuySellHandicap = calcBuildCloseSetting.CloseSpotHandicap;
            stock.HandicapOffset = calcBuildCloseSetting.CloseSpotHandicapOffset;
            stock.OrderCopies = calcBuildCloseSetting.CloseSpotAmount;
            stock.FutureDirectionToStockDirection(calcBuildCloseSetting.CloseFutureEntrustDirection);
            stock.CalcStockTotalAmout();
            stock.InitParams();
            stock.StockInitState();
            // Uses the same three-part Market rule and the same tick choice as BuildComSet.
            var str = stock.Market.Split('.');
            if (str[2] == "HongKong")
            {
                stock.Hops = 0.001;
            }
            else
            {
                stock.Hops = 0.01;
            }
            // The manual close price uses manualCloseSpotHandicap and manualCloseSpotOffset, not
            // the build-side pair.
            stock.GetAutoStockHandicapPrice();
            stock.GetManualStockHandicapPrice(manualCloseSpotHandicap,manualCloseSpotOffset);
        }

        /// <summary>
        /// 建仓成份股相关参数赋值
        /// </summary>
        private void BuildStockMethod()
        {
            // Requests snapshots for the whole build basket in one call, pairing each code with
            // its converted market code.
            List<QuoteCode> quoteCodes = new List<QuoteCode>();
            foreach (var code in calcBuildCloseSetting.BuildSpotCode.ComTemplateList)
            {
                quoteCodes.Add(new QuoteCode
                {
                    ProdCode = code.Code,
                    MarketCode = commonCalcFunc.GetNewMarketCode(code.Market)
                }
                    );
            }
            // Snapshots are indexed by ProdCode alone. Two components that share a code in
            // different markets make ToDictionary throw ArgumentException.
            var quoteSnapshots = QuaberixContext.QuoteAdapter.GetSnapshot(quoteCodes).ToDictionary(e => e.ProdCode);
            foreach (var code in calcBuildCloseSetting.BuildSpotCode.ComTemplateList)
            {
                // Any component without a snapshot aborts the load with an exception. Entries
                // already stored for earlier components stay in buildStockValue.
                if (!quoteSnapshots.ContainsKey(code.Code))
                {
                    throw new Exception("建仓的报价不存在！");
                }
                var quoteSnapshot = quoteSnapshots[code.Code];
                var stockAttributes = new StockAttributes();
                // The dictionary key uses the converted market code. The raw market string is kept
                // separately on the entry, because BuildComSet reads its third segment.
                var key = code.Code + "." + commonCalcFunc.GetNewMarketCode(code.Market);
                stockAttributes.Market = code.Market;
                stockAttributes.LastQuote = quoteSnapshot;
                stockAttributes.Amount = (int)code.Amount;
                // The initial value is taken at last price, e.g. 10.50 × 1,000 shares × 3 copies =
                // 31,500.
                stockAttributes.LastMarketValue = (double)quoteSnapshot.LastPrice * code.Amount *
                                                calcBuildCloseSetting.BuildSpotAmount;
                BuildComSet(stockAttributes);
                // For a stock that is Suspended after BuildComSet, the previous close replaces the
                // last price in the value and in both handicap prices. For example, a PreClose of
                // 10.20 gives 10.20 × 1,000 × 3 = 30,600, and MarketValue takes the same figure.
                if (stockAttributes.State ==SecurityStatusEnum.Suspended)
                {
                    stockAttributes.LastMarketValue = (double)quoteSnapshot.PreClose * code.Amount *
                                                calcBuildCloseSetting.BuildSpotAmount;
                    stockAttributes.AutoHandicapPrice = (double)quoteSnapshot.PreClose;
                    stockAttributes.ManualHandicapPrice = (double)quoteSnapshot.PreClose;
                    stockAttributes.MarketValue = stockAttributes.LastMarketValue;
                }
                // A stock already in the dictionary is replaced, so calling ObtainMethod again
                // rebuilds each entry from scratch instead of merging.
                if (buildStockValue.ContainsKey(key))
                {
                    buildStockValue[key] = stockAttributes;
                }
                else
                {
                    buildStockValue.Add(key, stockAttributes);
                }
            }
           

        }
        /// <summary>
        /// 平仓成份股相关参数赋值
        /// </summary>
        private void CloseStockMethod()
        {
            // Mirrors BuildStockMethod for the close basket, using CloseSpot components,
            // CloseSpotAmount copies and CloseComSet. A missing quote throws with the same message
            // text as the build side.
            List<QuoteCode> quoteCodes = new List<QuoteCode>();
            foreach (var code in calcBuildCloseSetting.CloseSpot.ComTemplateList)
            {
                quoteCodes.Add(new QuoteCode
                {
                    ProdCode = code.Code,
                    MarketCode = commonCalcFunc.GetNewMarketCode(code.Market)
                }
                    );
            }
            var quoteSnapshots = QuaberixContext.QuoteAdapter.GetSnapshot(quoteCodes).ToDictionary(e => e.ProdCode);
            foreach (var code in calcBuildCloseSetting.CloseSpot.ComTemplateList)
            {
                if (!quoteSnapshots.ContainsKey(code.Code))
                {
                    throw new Exception("建仓的报价不存在！");
                }
                var quoteSnapshot = quoteSnapshots[code.Code];
                var stockAttributes = new StockAttributes();
                var key = code.Code + "." + commonCalcFunc.GetNewMarketCode(code.Market);
                stockAttributes.LastQuote = quoteSnapshot;
                stockAttributes.Market = code.Market;
                stockAttributes.Amount = (int)code.Amount;
                // The initial value is last price × component amount × close copies. A suspended
                // stock is revalued at previous close just below.
                stockAttributes.LastMarketValue = (double)quoteSnapshot.LastPrice*code.Amount*
                                                calcBuildCloseSetting.CloseSpotAmount;
                CloseComSet(stockAttributes);
                if (stockAttributes.State == SecurityStatusEnum.Suspended)
                {
                    stockAttributes.LastMarketValue = (double)quoteSnapshot.PreClose * code.Amount *
                                                calcBuildCloseSetting.CloseSpotAmount;
                    stockAttributes.AutoHandicapPrice = (double)quoteSnapshot.PreClose;
                    stockAttributes.ManualHandicapPrice = (double)quoteSnapshot.PreClose;
                    stockAttributes.MarketValue = stockAttributes.LastMarketValue;
                }
                if (closeStockValue.ContainsKey(key))
                {
                    closeStockValue[key] = stockAttributes;
                }
                else
                {
                    closeStockValue.Add(key, stockAttributes);
                }
            }


        }
        /// <summary>
        /// 当月期货参数设置
        /// </summary>
        /// <param name="future"></param>
        private void FutureComSet(FutureAttributes future)//当月期货
        {
            // Copies the direction, handicap and offset from the build settings. The same level
            // and offset also become the detail limit-price settings.
            future.FutureDirection = calcBuildCloseSetting.BuildFutureDirection;
            future.FutureDirectionToStockDirection(future.FutureDirection);
            future.BuySellHandicap = calcBuildCloseSetting.BuildFutureHandicap;
            future.HandicapOffset = calcBuildCloseSetting.BuildFutureHandicapOffset;
            future.DetailLimitPriceHandicap = calcBuildCloseSetting.BuildFutureHandicap;
            future.DetailLimitPriceOffset = calcBuildCloseSetting.BuildFutureHandicapOffset;
            // The tick size comes from the build index's PriceTick, not from the stock rule used
            // in BuildComSet.
            future.Hops = calcBuildCloseSetting.BuildSpotCode.Index.PriceTick;
            // Amount is fixed at one contract, so LastMarketValue equals the last price, e.g.
            // 4,980.2. LastQuote must already be set by the caller, because its LastPrice is read
            // here.
            future.Amount = 1;
            future.LastMarketValue = future.Amount * (double)future.LastQuote.LastPrice;
            future.OrderCopies = calcBuildCloseSetting.BuildFutureAmount;
            future.InitParams();
            future.GetAutoFutureHandicapPrice();
            future.GetManualFutureHandicapPrice(manualBuildFutureHandicap,manualBuildFutureOffset);

        }
        /// <summary>
        /// 近月期货参数设置
        /// </summary>
        /// <param name="future"></param>
        private void CloseFutureComSet(FutureAttributes future)//近月期货
        {
            // Mirrors FutureComSet using the close direction, handicap and offset. The tick size
            // comes from the close index's PriceTick and the order copies from CloseFutureAmount.
            future.FutureDirection = calcBuildCloseSetting.CloseFutureEntrustDirection;
            future.FutureDirectionToStockDirection(future.FutureDirection);
            future.BuySellHandicap = calcBuildCloseSetting.CloseFutureHandicap;
            future.HandicapOffset = calcBuildCloseSetting.CloseFutureHandicapOffset;
            future.DetailLimitPriceHandicap = calcBuildCloseSetting.CloseFutureHandicap;
            future.DetailLimitPriceOffset = calcBuildCloseSetting.CloseFutureHandicapOffset;
            future.Hops = calcBuildCloseSetting.CloseSpot.Index.PriceTick;
            future.Amount = 1;
            future.LastMarketValue = future.Amount * (double)future.LastQuote.LastPrice;
            future.OrderCopies = calcBuildCloseSetting.CloseFutureAmount;
            future.InitParams();
            future.GetAutoFutureHandicapPrice();
            future.GetManualFutureHandicapPrice(manualCloseFutureHandicap, manualCloseFutureOffset);
        }
        /// <summary>
        /// 建仓期货赋值
        /// </summary>
        private void TiHuanFutures()
        {
            //主力期货
            var futureTiHuanSplit = futureCode.Split('.');
            // futureCode is split on '.', so the product code must contain no dot. Element 1 is
            // the converted market, which is passed straight to GetSnapshot.
            var futureSnapshot = QuaberixContext.QuoteAdapter.GetSnapshot(futureTiHuanSplit[0], futureTiHuanSplit[1]);
            FutureAttributes futureAttributes=new FutureAttributes();
            futureAttributes.LastQuote = futureSnapshot;
            futureAttributes.ContactMultiplier = calcBuildCloseSetting.BuildSpotCode.Index.Multiplier;
            futureAttributes.InitParams();
            // An existing entry is replaced, so repeated loads always start the main future from a
            // fresh quote.
            if (futureValue.ContainsKey(futureCode))
            {
                futureValue[futureCode] = futureAttributes;
            }
            else
            {
               futureValue.Add(futureCode, futureAttributes);
            }
            //当月期货
            QuoteSnapshot quoteSnapshot = QuaberixContext.QuoteAdapter.GetSnapshot(calcBuildCloseSetting.BuildFutureCode.ProdCode, calcBuildCloseSetting.BuildFutureCode.Market);
            FutureAttributes future = new FutureAttributes();
            future.LastQuote = quoteSnapshot;
            // The build future's multiplier is the build index's Multiplier. CalcImpactCost and
            // every Calc method divide by it.
            future.ContactMultiplier = calcBuildCloseSetting.BuildSpotCode.Index.Multiplier;
            FutureComSet(future);
            if (buildFutureValue.ContainsKey(buildFutureCode))
            {
                buildFutureValue[buildFutureCode] = future;
            }
            else
            {
                buildFutureValue.Add(buildFutureCode, future);
               
            }
            //近月期货
            QuoteSnapshot closequoteSnapshot = QuaberixContext.QuoteAdapter.GetSnapshot(calcBuildCloseSetting.CloseFutureCode.ProdCode, calcBuildCloseSetting.CloseFutureCode.Market);
            FutureAttributes closeFuture = new FutureAttributes();
            closeFuture.LastQuote = closequoteSnapshot;
            // The close future takes its multiplier from the close index, which can differ from
            // the build side's.
            closeFuture.ContactMultiplier = calcBuildCloseSetting.CloseSpot.Index.Multiplier;
            CloseFutureComSet(closeFuture);
            if (closeFutureValue.ContainsKey(closeFutureCode))
            {
                closeFutureValue[closeFutureCode] = closeFuture;
            }
            else
            {
                closeFutureValue.Add(closeFutureCode, closeFuture);
            }
        }
        /// <summary>
        /// 指数赋值
        /// </summary>
        private void TiHuanIndexs()
        {
            //指数
            var str = indexCode.Split('.');
            // indexCode already carries the converted market code from the constructor, so both
            // split parts go directly to GetSnapshot.
            var quoteSnapshot = QuaberixContext.QuoteAdapter.GetSnapshot(str[0], str[1]);
            IndexAttributes index = new IndexAttributes();
            index.LastQuote = quoteSnapshot;
            index.InitParams();
            if (indexValue.ContainsKey(indexCode))
            {
                indexValue[indexCode] = index;
            }
            else
            {
                indexValue.Add(indexCode, index);
              
            }
           

        }
        /// <summary>
        /// 计算建仓交易相关参数
        /// </summary>
        private void BuildCombination()
        {
            // Both build totals restart from the forecast-cash base, so calling this again does
            // not double-count the stocks.
            estimatedBuildStokcMarketValue = 0;//篮子总价值
            estimatedBuildStokcMarketValue = calcBuildCloseSetting.BuildSpotCode.ForecastCash*
                                           calcBuildCloseSetting.BuildSpotAmount;
            estimatedBuildMarketValue = 0;
            estimatedBuildMarketValue = calcBuildCloseSetting.BuildSpotCode.ForecastCash*
                                         calcBuildCloseSetting.BuildSpotAmount;
            // The loop indexes buildFutureValue[buildFutureCode] for each stock's impact cost.
            // TiHuanFutures must therefore have run first, otherwise the indexer throws
            // KeyNotFoundException.
            foreach (var key in buildStockValue.Keys)
            {
                // estimatedBuildMarketValue accumulates the last-price values.
                // estimatedBuildStokcMarketValue accumulates the previous-close or order-book
                // values computed below. CalcMethod turns the first into buildBasis and the second
                // into buildCombination.
                estimatedBuildMarketValue += buildStockValue[key].LastMarketValue;
                var orderAmount = buildStockValue[key].OrderStockTotalAmount;
                double LastPrice = 0;
                var quote = buildStockValue[key].LastQuote;
                if (buildStockValue[key].BsDirection == SecurityBsDirectionEnum.Buy)
                {
                    // These three trade statuses are valued at previous close times the order
                    // quantity, e.g. 5,000 × 10.20 = 51,000. Every other status is priced by
                    // GetBalanceByHandicap on the stock's own side.
                    if (quote.TradeStatus == TradeStatus.Suspending || quote.TradeStatus == TradeStatus.SuspendingChieckBalance ||
                  quote.TradeStatus == TradeStatus.NOEXECUTION)
                    {
                        LastPrice = orderAmount * (double)quote.PreClose;
                        buildStockValue[key].MarketValue = LastPrice; ;
                        estimatedBuildStokcMarketValue += LastPrice;
                    }
                    else
                    {
                        LastPrice = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, orderAmount, quote, handicapRatioList, otherHandicapOffset, 100);
                        buildStockValue[key].MarketValue = LastPrice;
                        estimatedBuildStokcMarketValue += LastPrice;
                    }

                }
                else
                {
                    if (quote.TradeStatus == TradeStatus.Suspending || quote.TradeStatus == TradeStatus.SuspendingChieckBalance ||
                   quote.TradeStatus == TradeStatus.NOEXECUTION)
                    {
                        LastPrice = orderAmount * (double)quote.PreClose;
                        buildStockValue[key].MarketValue = LastPrice; ;
                        estimatedBuildStokcMarketValue += LastPrice;
                    }
                    else
                    {
                        // Any direction other than Buy is priced on the sell side of the book.
                        LastPrice = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Sell, orderAmount, quote, handicapRatioList, otherHandicapOffset, 100);
                        buildStockValue[key].MarketValue = LastPrice;
                        estimatedBuildStokcMarketValue += LastPrice;
                    }
                }
                //计算成份股的成交冲击
                    buildStockValue[key].CalcImpactCost(buildFutureValue[buildFutureCode].ContactMultiplier, calcBuildCloseSetting.BuildFutureAmount);
            }
        }
        /// <summary>
        /// 计算平仓交易相关参数
        /// </summary>
        private void CloseCombination()
        {
            // This is the close-side counterpart of BuildCombination. closeCombinationMarketValue
            // plays the role of estimatedBuildStokcMarketValue, and estimatedCloseMarketValue
            // plays the role of estimatedBuildMarketValue.
            closeCombinationMarketValue = 0;
            closeCombinationMarketValue = calcBuildCloseSetting.CloseSpot.ForecastCash*
                                          calcBuildCloseSetting.CloseSpotAmount;
            estimatedCloseMarketValue = 0;
            estimatedCloseMarketValue = calcBuildCloseSetting.CloseSpot.ForecastCash * calcBuildCloseSetting.CloseSpotAmount;
            foreach (var key in closeStockValue.Keys)
            {
                estimatedCloseMarketValue += closeStockValue[key].LastMarketValue;
                var orderAmount = closeStockValue[key].OrderStockTotalAmount;
                double LastPrice = 0;
                var quote = closeStockValue[key].LastQuote;
                if (closeStockValue[key].BsDirection == SecurityBsDirectionEnum.Buy)
                {
                    // On the buy side, all three statuses are valued at previous close times the
                    // order quantity.
                    if (quote.TradeStatus == TradeStatus.Suspending || quote.TradeStatus == TradeStatus.SuspendingChieckBalance ||
                          quote.TradeStatus == TradeStatus.NOEXECUTION)
                    {
                        LastPrice = orderAmount*(double)quote.PreClose;
                        closeStockValue[key].MarketValue = LastPrice;
                        closeCombinationMarketValue += LastPrice;
                    }
                    else
                    {
                        LastPrice = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, orderAmount, quote, handicapRatioList, otherHandicapOffset, 100);
                        closeStockValue[key].MarketValue = LastPrice;
                        closeCombinationMarketValue += LastPrice;
                    }
                  

                }
                else
                {
                    // On the sell side, only Suspending is valued at previous close.
                    // SuspendingChieckBalance and NOEXECUTION go through GetBalanceByHandicap
                    // instead.
                    if (quote.TradeStatus == TradeStatus.Suspending)
                    {
                        LastPrice = orderAmount*(double)quote.PreClose;
                        closeStockValue[key].MarketValue = LastPrice;
                        closeCombinationMarketValue += LastPrice;
                    }
                    else
                    {
                        LastPrice = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Sell, orderAmount, quote, handicapRatioList, otherHandicapOffset, 100);
                        closeStockValue[key].MarketValue = LastPrice;
                        closeCombinationMarketValue += LastPrice;
                    }
                }
                // Needs closeFutureValue[closeFutureCode], which TiHuanFutures supplies.
                closeStockValue[key].CalcImpactCost(closeFutureValue[closeFutureCode].ContactMultiplier, calcBuildCloseSetting.CloseFutureAmount);
            }
        }

        /// <summary>
        /// 参数初始化
        /// </summary>
        /// <param name="currentBuildStockMap"></param>
        /// <param name="key"></param>
        /// <param name="snapshot"></param>
        private void ItemInitMethod(Dictionary<string, StockAttributes> currentBuildStockMap, string key, QuoteSnapshot snapshot)
        {
            // The checks run in order and the first match wins. Suspending gives Suspended and
            // zero impact cost. An empty best bid with last at the lower limit gives Down. An
            // empty best offer with last at the upper limit gives Up. Anything else is Normal. For
            // example, last 9.00 with down price 9.00 and a bid amount of 0 gives Down.
            if (snapshot.TradeStatus == TradeStatus.Suspending)
            {
                currentBuildStockMap[key].StockImpactCost = 0;
                currentBuildStockMap[key].State = SecurityStatusEnum.Suspended;
            }
            else if (snapshot.BidInfos[0].Amount == 0 && snapshot.LastPrice == snapshot.DownPrice)
            {
                currentBuildStockMap[key].State = SecurityStatusEnum.Down;
            }
            else if (snapshot.OfferInfos[0].Amount == 0 && snapshot.LastPrice == snapshot.UpPrice)
            {
                currentBuildStockMap[key].State = SecurityStatusEnum.Up;
            }
            else
            {
                currentBuildStockMap[key].State = SecurityStatusEnum.Normal;
            }
        }
        /// <summary>
        /// 实时报价更新
        /// </summary>
        /// <param name="snapshot"></param>
        private void TiHuanStockValue(QuoteSnapshot snapshot)
        {
            // Rebuilds the key with the same market conversion used at load, so it matches the
            // keys in buildStockValue and closeStockValue.
            var market = commonCalcFunc.GetNewMarketCode(snapshot.MarketCode);
            var currentKey = snapshot.ProdCode + "." + market;
            // The clone, not the live snapshot, is passed to UpDateMarketValue and
            // UpDateCloseLastMarketValue, while the stock entry stores the snapshot itself.
            QuoteSnapshot quoteSnapshot = QuoteSnapshot.Clone(snapshot);
            // A stock held in both baskets is updated in both blocks. A key in neither basket,
            // such as a future's, is ignored.
            if (buildStockValue.Keys.Contains(currentKey))
            {
                var stockAttribute = buildStockValue[currentKey];
                stockAttribute.LastQuote  = null;
                 stockAttribute.LastQuote = snapshot;
                // The weight is computed against estimatedBuildMarketValue as it stood before this
                // quote. UpDateMarketValue adjusts that total only at the end of the block.
                stockAttribute.CalcStockWeight(estimatedBuildMarketValue);
                stockAttribute.CalcImpactCost(buildFutureValue[buildFutureCode].ContactMultiplier, calcBuildCloseSetting.BuildFutureAmount);
                stockAttribute.ChangePct = (double)snapshot.ChangePct;
                // The status is refreshed after the impact cost and before the handicap prices are
                // recomputed.
                ItemInitMethod(buildStockValue, currentKey, snapshot);
                stockAttribute.GetAutoStockHandicapPrice();
                stockAttribute.GetManualStockHandicapPrice(manualBuildSpotHandicap,manualBuildSpotOffset);
                UpDateMarketValue(quoteSnapshot,EntrustBS.Buy);
            }
            if (closeStockValue.Keys.Contains(currentKey))
            {
                var stockAttribute = closeStockValue[currentKey];
                stockAttribute.LastQuote =null;
                stockAttribute.LastQuote = snapshot;
                // The weight uses the close-side last-price total as it stood before this quote.
                stockAttribute.CalcStockWeight(estimatedCloseMarketValue);
                stockAttribute.CalcImpactCost(closeFutureValue[closeFutureCode].ContactMultiplier, calcBuildCloseSetting.CloseFutureAmount);
                stockAttribute.ChangePct = (double)snapshot.ChangePct;
                ItemInitMethod(closeStockValue, currentKey, snapshot);
                stockAttribute.GetAutoStockHandicapPrice();
                stockAttribute.GetManualStockHandicapPrice(manualCloseSpotHandicap,manualCloseSpotOffset);
                UpDateCloseLastMarketValue(quoteSnapshot);
            }
        }


        #endregion

        /// <summary>
        /// 建仓交易股票相关的估值
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="side"></param>
        private void UpDateMarketValue(QuoteSnapshot snapshot,EntrustBS side=EntrustBS.Buy)
        {
            // A suspended quote returns at once, leaving both totals and the stock's stored values
            // unchanged.
            if (snapshot.TradeStatus == TradeStatus.Suspending)
            {
                return;
            }
            var key = snapshot.ProdCode + "." + commonCalcFunc.GetNewMarketCode(snapshot.MarketCode);
            var buildStockValue1 = buildStockValue[key];
            var orderAmount = buildStockValue1.OrderStockTotalAmount;
            double LastPrice = 0;
            // The totals are updated by difference instead of re-summing the basket. For example,
            // a total of 1,000,000 with an old value of 50,000 and a new value of 10.20 × 5,000 =
            // 51,000 gives 1,001,000. The old LastMarketValue has to be read before the next line
            // overwrites it.
            estimatedBuildMarketValue = estimatedBuildMarketValue - buildStockValue1.LastMarketValue + (double)snapshot.LastPrice * orderAmount;
            buildStockValue1.LastMarketValue = (double)snapshot.LastPrice * orderAmount;
            if (buildStockValue1.BsDirection == SecurityBsDirectionEnum.Buy)
            {
                LastPrice = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, orderAmount, snapshot, handicapRatioList, otherHandicapOffset, 100); ;
             
            }
            else
            {
                LastPrice = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Sell, orderAmount, snapshot, handicapRatioList, otherHandicapOffset, 100);

            }
            // The order-book total gets the same difference update: the stock's old MarketValue is
            // subtracted before it is replaced.
            estimatedBuildStokcMarketValue = estimatedBuildStokcMarketValue   + LastPrice - buildStockValue1.MarketValue;
            buildStockValue1.MarketValue = LastPrice;
            // The body runs only when IsInitTime returns true; false or null skip the impact
            // recalculation.
            if (Utility.IsInitTime() != false && Utility.IsInitTime() != null)
            {
                   buildStockValue1.CalcImpactCost(buildFutureValue[buildFutureCode].ContactMultiplier, calcBuildCloseSetting.BuildFutureAmount);
            }
          

        }

        /// <summary>
        /// 平仓交易股票相关的估值
        /// </summary>
        /// <param name="snapshot"></param>
        private void UpDateCloseLastMarketValue(QuoteSnapshot snapshot)
        {
            // Suspended close-side quotes also leave the totals untouched.
            if (snapshot.TradeStatus == TradeStatus.Suspending)
            {
                return;
            }
            var key = snapshot.ProdCode + "." + commonCalcFunc.GetNewMarketCode(snapshot.MarketCode);
            var closeStockValue1 = closeStockValue[key];
            var orderAmount = closeStockValue1.OrderStockTotalAmount;
            double LastPrice = 0;
            // The close-side difference update works like the build side's: the old last-price
            // value is removed before the new one is stored.
            estimatedCloseMarketValue = estimatedCloseMarketValue - closeStockValue1.LastMarketValue + (double)snapshot.LastPrice * orderAmount;
            closeStockValue[key].LastMarketValue = (double)snapshot.LastPrice * orderAmount;
            if (closeStockValue1.BsDirection == SecurityBsDirectionEnum.Buy)
            {
                LastPrice = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, orderAmount, snapshot, handicapRatioList, otherHandicapOffset, 100); ;
            }
            else
            {

                LastPrice = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Sell, orderAmount, snapshot, handicapRatioList, otherHandicapOffset, 100);
            }
            // The close order-book total is adjusted by the difference between the new price and
            // the stock's previous MarketValue.
            closeCombinationMarketValue = closeCombinationMarketValue  + LastPrice - closeStockValue1.MarketValue;
            closeStockValue1.MarketValue = LastPrice;
            if (Utility.IsInitTime() != false && Utility.IsInitTime() != null)
            {
                 closeStockValue1.CalcImpactCost(closeFutureValue[closeFutureCode].ContactMultiplier, calcBuildCloseSetting.CloseFutureAmount);
            }
        }
        /// <summary>
        /// 获取方法信息
        /// </summary>
        public void ObtainMethod()
        {
            // This order is required. The index and futures load first, so the combinations can
            // index the futures dictionaries. The stocks load next, so the combinations have
            // baskets to sum.
            TiHuanIndexs();
            TiHuanFutures();
            BuildStockMethod();
            CloseStockMethod();
            BuildCombination();
            CloseCombination();
        }
        /// <summary>
        /// 原始计算方法
        /// </summary>
        private void ByCalc()
        {
            // For CM or OM build directions, impact is basket minus basis on the build side and
            // basis minus basket on the close side. Other directions reverse both signs. For
            // example, buildCombination 20 and buildBasis 18 give a buildImpact of 2 under CM, and
            // -2 otherwise.
            if ((calcBuildCloseSetting.BuildFutureDirection == FutureDirections.CM || calcBuildCloseSetting.BuildFutureDirection == FutureDirections.OM))
            {
                buildImpact = buildCombination - buildBasis;
                closeImpact = closeBasis - closeCombination;
            }
            else
            {
                buildImpact = buildBasis - buildCombination;
                closeImpact = closeCombination - closeBasis;
            }
        }
        /// <summary>
        /// 计算监测指标
        /// </summary>
        public void CalcMethod()
        {

            // basis is the index's last price minus the main future's last price, e.g. 5,000 −
            // 4,980 = 20.
            basis=(double)(indexValue[indexCode].LastQuote.LastPrice - futureValue[futureCode].LastQuote.LastPrice);
            // Converts the order-book basket value to index points per future contract. For
            // example, 3,000,000 / 300 / 2 = 5,000, and subtracting a build-future price of 4,980
            // gives 20. A zero multiplier or future amount gives infinity or NaN, not an
            // exception.
            buildCombination = 
                                 estimatedBuildStokcMarketValue /
                                 buildFutureValue[buildFutureCode].ContactMultiplier/
                                 calcBuildCloseSetting.BuildFutureAmount -
                                 (double)buildFutureValue[buildFutureCode].LastQuote.LastPrice;// 计算完美建仓篮子价值

            // This uses the last-price total. Its gap to buildCombination therefore comes only
            // from the order-book valuation, and ByCalc turns that gap into buildImpact.
            buildBasis = estimatedBuildMarketValue /
                                  buildFutureValue[buildFutureCode].ContactMultiplier/
                                  calcBuildCloseSetting.BuildFutureAmount -
                                  (double)buildFutureValue[buildFutureCode].LastQuote.LastPrice;//建仓基差

            // Compares the same last-price basket, in points, with the index instead of the
            // future.
            buildDeviation =  estimatedBuildMarketValue /
                                      buildFutureValue[buildFutureCode].ContactMultiplier/
                                    calcBuildCloseSetting.BuildFutureAmount -
                                      (double)indexValue[indexCode].LastQuote.LastPrice;//建仓偏离

            // The close side uses the close future's multiplier, amount and last price in place of
            // the build future's.
            closeCombination = closeCombinationMarketValue /
                               closeFutureValue[closeFutureCode].ContactMultiplier/
                               calcBuildCloseSetting.CloseFutureAmount -
                               (double)closeFutureValue[closeFutureCode].LastQuote.LastPrice;//平仓篮子

            closeBasis = estimatedCloseMarketValue /
                               closeFutureValue[closeFutureCode].ContactMultiplier/
                               calcBuildCloseSetting.CloseFutureAmount -
                                 (double)closeFutureValue[closeFutureCode].LastQuote.LastPrice;//平仓基差

            closeDeviation = estimatedCloseMarketValue /
                                      closeFutureValue[closeFutureCode].ContactMultiplier/
                                   calcBuildCloseSetting.CloseFutureAmount -
                                     (double)indexValue[indexCode].LastQuote.LastPrice;//平仓偏离
            // Must run after all basket and basis figures above, because it reads them.
            ByCalc();
        }
        /// <summary>
        /// Each branch compares the rebuilt key with one stored code. Because futureCode equals
        /// buildFutureCode, a quote for that contract runs both of the first two branches. Every
        /// key other than indexCode, futures included, also goes to TiHuanStockValue, which ignores
        /// keys outside the baskets.
        /// </summary>
        public void UpdateMethod(QuoteSnapshot snapshot)
        {
            var market = commonCalcFunc.GetNewMarketCode(snapshot.MarketCode);
            var currentKey = snapshot.ProdCode + "." + market;
            if (currentKey==futureCode)
            {
                // The entries must already exist, so ObtainMethod has to have run, or the indexer
                // throws KeyNotFoundException.
                futureValue[currentKey].LastQuote = null;
                futureValue[currentKey].LastQuote=snapshot;
            }
            if (currentKey==buildFutureCode)
            {
                buildFutureValue[currentKey].LastQuote = null; 
                buildFutureValue[currentKey].LastQuote=snapshot;
                // Only the build and close futures have their handicap prices refreshed. The
                // main-future entry just stores the quote.
                buildFutureValue[currentKey].GetAutoFutureHandicapPrice();
                buildFutureValue[currentKey].GetManualFutureHandicapPrice(manualBuildFutureHandicap, manualBuildFutureOffset);
            }
            if (currentKey == closeFutureCode)
            {
                closeFutureValue[currentKey].LastQuote = null;
                closeFutureValue[currentKey].LastQuote = snapshot;
                closeFutureValue[currentKey].GetAutoFutureHandicapPrice();
                closeFutureValue[currentKey].GetManualFutureHandicapPrice(manualCloseFutureHandicap, manualCloseFutureOffset);
            }
            if (currentKey == indexCode)
            {
                indexValue[indexCode].LastQuote = null;
                indexValue[indexCode].LastQuote = snapshot;
            }
            else
            {
                TiHuanStockValue(snapshot);
            }
        }

        /// <summary>
        /// Recomputes only when the quote belongs to the main future. Quotes for stocks, the index
        /// or other futures leave every figure unchanged until the next main-future tick.
        /// </summary>
        public void CalcMethod(QuoteSnapshot snapshot)
        {
            var market = commonCalcFunc.GetNewMarketCode(snapshot.MarketCode);
            var currentKey = snapshot.ProdCode + "." + market;
            if (currentKey == futureCode )
            {
                // The guard passes if any one condition holds: a non-zero index price, or a
                // non-empty build or close basket. For example, an index price of 0 with a loaded
                // basket still recomputes.
                if (indexValue[indexCode].LastQuote.LastPrice != 0 || buildStockValue.Count!=0 || closeStockValue.Count!=0)
                {
                    // Applies the same formulas as the parameterless CalcMethod, but reads the
                    // main-future price through the quote's own key.
                    basis = (double)(indexValue[indexCode].LastQuote.LastPrice - futureValue[currentKey].LastQuote.LastPrice);
                    buildCombination =
                                 estimatedBuildStokcMarketValue /
                                 buildFutureValue[buildFutureCode].ContactMultiplier /
                                 calcBuildCloseSetting.BuildFutureAmount -
                                 (double)buildFutureValue[buildFutureCode].LastQuote.LastPrice;// 计算完美建仓篮子价值

                    buildBasis = estimatedBuildMarketValue /
                                          buildFutureValue[buildFutureCode].ContactMultiplier /
                                          calcBuildCloseSetting.BuildFutureAmount -
                                          (double)buildFutureValue[buildFutureCode].LastQuote.LastPrice;//建仓基差

                    buildDeviation = estimatedBuildMarketValue /
                                              buildFutureValue[buildFutureCode].ContactMultiplier /
                                            calcBuildCloseSetting.BuildFutureAmount -
                                              (double)indexValue[indexCode].LastQuote.LastPrice;//建仓偏离

                    closeCombination = closeCombinationMarketValue /
                                       closeFutureValue[closeFutureCode].ContactMultiplier /
                                       calcBuildCloseSetting.CloseFutureAmount -
                                       (double)closeFutureValue[closeFutureCode].LastQuote.LastPrice;//平仓篮子

                    closeBasis = estimatedCloseMarketValue /
                                       closeFutureValue[closeFutureCode].ContactMultiplier /
                                       calcBuildCloseSetting.CloseFutureAmount -
                                         (double)closeFutureValue[closeFutureCode].LastQuote.LastPrice;//平仓基差

                    closeDeviation = estimatedCloseMarketValue /
                                              closeFutureValue[closeFutureCode].ContactMultiplier /
                                           calcBuildCloseSetting.CloseFutureAmount -
                                             (double)indexValue[indexCode].LastQuote.LastPrice;//平仓偏离
                    // The impact figures are refreshed from the values just computed.
                    ByCalc();
                }

            }
        }
        /// <summary>
        /// 替换股票是否停牌
        /// </summary>
        public void TiHuanStocks()
        {
            // Per-stock settings are looked up by the code part of the key alone, taking the first
            // match. A found entry overrides the stock's handicap level and offset on both
            // branches.
            foreach (var key in buildStockValue.Keys)
            {
                var tiHuanSplit = key.Split('.');
                var detail = calcPerSetting.StockList.Where(a => a.StockCode == tiHuanSplit[0]).FirstOrDefault();
                if (buildStockValue[key].State == SecurityStatusEnum.Suspended)
                {
                    // A suspended stock gets today's local date as an eight-digit yyyyMMdd
                    // integer.
                    buildStockValue[key].Date = Convert.ToInt32(DateTime.Now.ToString("yyyy-MM-dd").Replace("-", ""));
                    if (detail != null)
                    {
                        buildStockValue[key].BuySellHandicap = detail.BuildHandicap;
                        buildStockValue[key].HandicapOffset = detail.BuildHandicapOffset;
                    }
                    // The four lists are appended to and never cleared here, so each call adds
                    // every stock again.
                    BuildSuspendedStocks.Add(buildStockValue[key]);
                }
                else
                {
                    if (detail != null)
                    {
                        buildStockValue[key].BuySellHandicap = detail.BuildHandicap;
                        buildStockValue[key].HandicapOffset = detail.BuildHandicapOffset;
                    }
                    // Only non-suspended stocks have their automatic price recomputed with the
                    // overridden handicap.
                    buildStockValue[key].GetAutoStockHandicapPrice();
                    BuildNormalStocks.Add(buildStockValue[key]);
                }
            }
            foreach (var key in closeStockValue.Keys)
            {
                var tiHuanSplit = key.Split('.');
                // The close basket uses the close handicap and offset from the same per-stock
                // entry.
                var detail = calcPerSetting.StockList.Where(a => a.StockCode == tiHuanSplit[0]).FirstOrDefault();
                if (closeStockValue[key].State == SecurityStatusEnum.Suspended)
                {
                    closeStockValue[key].Date = Convert.ToInt32(DateTime.Now.ToString("yyyy-MM-dd").Replace("-", ""));
                    if (detail != null)
                    {
                        closeStockValue[key].HandicapOffset = detail.CloseHandicapOffset;
                        closeStockValue[key].BuySellHandicap = detail.CloseHandicap;
                    }
                    CloseSuspendedStocks.Add(closeStockValue[key]);
                }
                else
                {
                    if (detail != null)
                    {
                        closeStockValue[key].BuySellHandicap = detail.CloseHandicap;
                        closeStockValue[key].HandicapOffset = detail.CloseHandicapOffset;
                    }
                    closeStockValue[key].GetAutoStockHandicapPrice();
                    CloseNormalStocks.Add(closeStockValue[key]);
                }
            }

        }
        /// <summary>
        /// 复选框状态变化
        /// </summary>
        public void StocksState()
        {
            // Splits stocks into the suspended and normal lists the same way TiHuanStocks does,
            // but without per-stock overrides or price recalculation. These lists also only grow.
            foreach (var key in buildStockValue.Keys)
            {
                if (buildStockValue[key].State == SecurityStatusEnum.Suspended)
                {
                    buildStockValue[key].Date = Convert.ToInt32(DateTime.Now.ToString("yyyy-MM-dd").Replace("-", ""));
                    BuildSuspendedStocks.Add(buildStockValue[key]);
                }
                else
                {
                    BuildNormalStocks.Add(buildStockValue[key]);
                }
            }
            foreach (var key in closeStockValue.Keys)
            {
                if (closeStockValue[key].State == SecurityStatusEnum.Suspended)
                {
                    closeStockValue[key].Date = Convert.ToInt32(DateTime.Now.ToString("yyyy-MM-dd").Replace("-", ""));
                    CloseSuspendedStocks.Add(closeStockValue[key]);
                }
                else
                {
                    CloseNormalStocks.Add(closeStockValue[key]);
                }
            }
        }
        #region 实现Dispose方法
        /// <summary>
        /// 实现IDisposable中的Dispose方法
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Only records that disposal has happened; it releases nothing itself.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                }
                this.disposed = true;
            }
        }
        public void Dispose()
        {
            // Sets every collection field to null before marking disposal, so any later call that
            // touches them throws NullReferenceException.
            buildStockValue = null;
            closeStockValue = null;
            buildFutureValue = null;
            closeFutureValue = null;
            futureValue = null;
            indexValue = null;
            BuildSuspendedStocks = null;
            BuildNormalStocks = null;
            CloseSuspendedStocks = null;
            CloseNormalStocks = null;
            Dispose(true);
        }
        #endregion
        /// <summary>
        /// 计算指标数据
        /// </summary>
        public void CalcPerCloseMethod()
        {
            // Resets all four totals to the forecast-cash base, then adds each component at its
            // latest CK5 K-line close instead of the live quote.
            estimatedBuildStokcMarketValue = calcBuildCloseSetting.BuildSpotCode.ForecastCash *
                                                         calcBuildCloseSetting.BuildSpotAmount;
             closeCombinationMarketValue = calcBuildCloseSetting.CloseSpot.ForecastCash*
                                                       calcBuildCloseSetting.CloseSpotAmount;
             estimatedBuildMarketValue = calcBuildCloseSetting.BuildSpotCode.ForecastCash *
                                                         calcBuildCloseSetting.BuildSpotAmount;
             estimatedCloseMarketValue = calcBuildCloseSetting.CloseSpot.ForecastCash*
                                                         calcBuildCloseSetting.CloseSpotAmount;
            foreach (var code in calcBuildCloseSetting.BuildSpotCode.ComTemplateList)
            {
                // The key keeps only the first dot-separated segment of the raw market string
                // instead of calling GetNewMarketCode. It has to equal the key stored at load,
                // otherwise the indexer throws KeyNotFoundException.
                var key = code.Code + "." + code.Market.Split('.')[0];
                // FirstOrDefault returns null when no bar comes back, and reading ClosePrice then
                // throws NullReferenceException.
                var price =
                    QuaberixContext.QuoteAdapter.
                        GetKLineByOffset(code.Code, code.Market, KLinePeriod.CK5,
                            0 ,                                 -1, 1, SearchDirection.former,
                            RightRecoveryMode.Forward ).FirstOrDefault().ClosePrice;
                // The same amount goes into both build totals, e.g. 10.30 × 1,000 × 3 = 30,900.
                // buildCombination therefore equals buildBasis, and ByCalc yields a build impact
                // of 0.
                estimatedBuildStokcMarketValue += (double)price * code.Amount* calcBuildCloseSetting.BuildSpotAmount;
                estimatedBuildMarketValue+= (double)price * code.Amount* calcBuildCloseSetting.BuildSpotAmount;
                // The impact cost is zeroed for every build component.
                buildStockValue[key].StockImpactCost = 0;
            }
            foreach (var code in calcBuildCloseSetting.CloseSpot.ComTemplateList)
            {
                var key = code.Code + "." + code.Market.Split('.')[0];
                var price =
                   QuaberixContext.QuoteAdapter.
                       GetKLineByOffset(code.Code, code.Market, KLinePeriod.CK5,
                           0,                                     -1, 1, SearchDirection.former,
                           RightRecoveryMode.Forward).FirstOrDefault().ClosePrice;
                // Both close totals also grow by the same amount, so the close impact comes out 0.
                closeCombinationMarketValue+=(double)price * code.Amount* calcBuildCloseSetting.CloseSpotAmount;
                estimatedCloseMarketValue +=(double)price * code.Amount* calcBuildCloseSetting.CloseSpotAmount;
                closeStockValue[key].StockImpactCost = 0;
            }
            var futureTiHuanSplit = futureCode.Split('.');
            // Futures and index bars are requested with NoRecovery, while the stock bars above use
            // Forward.
            var futurePrice =
                  (double)QuaberixContext.QuoteAdapter.
                      GetKLineByOffset(futureTiHuanSplit[0], futureTiHuanSplit[1], KLinePeriod.CK5,
                          0,                                                                               -1, 1, SearchDirection.former,
                          RightRecoveryMode.NoRecovery).FirstOrDefault().ClosePrice;

            var buildTiHuanSplit = buildFutureCode.Split('.');
            var buildFuturePrice =
                   (double)QuaberixContext.QuoteAdapter.
                       GetKLineByOffset(buildTiHuanSplit[0], buildTiHuanSplit[1], KLinePeriod.CK5,
                           0,                                              -1, 1, SearchDirection.former,
                           RightRecoveryMode.NoRecovery).FirstOrDefault().ClosePrice;
            var closeTiHuanSplit = closeFutureCode.Split('.');
            var closeFuturePrice =
                       (double)QuaberixContext.QuoteAdapter.
                           GetKLineByOffset(closeTiHuanSplit[0], closeTiHuanSplit[1], KLinePeriod.CK5,
                               0,                                   -1, 1, SearchDirection.former,
                               RightRecoveryMode.NoRecovery).FirstOrDefault().ClosePrice;
            var indexTiHuanSplit = indexCode.Split('.');
            var indexPrice =
                   (double)QuaberixContext.QuoteAdapter.
                       GetKLineByOffset(indexTiHuanSplit[0], indexTiHuanSplit[1], KLinePeriod.CK5,
                           0,                            -1, 1, SearchDirection.former,
                           RightRecoveryMode.NoRecovery).FirstOrDefault().ClosePrice;
            // Computes the same figures as CalcMethod from bar closes, still dividing by the
            // multipliers stored in buildFutureValue and closeFutureValue.
            basis = indexPrice - futurePrice;
            buildCombination = estimatedBuildStokcMarketValue /
                                 buildFutureValue[buildFutureCode].ContactMultiplier/
                                 calcBuildCloseSetting.BuildFutureAmount -
                                 buildFuturePrice;// 计算完美建仓篮子价值

            buildBasis = estimatedBuildMarketValue /
                                  buildFutureValue[buildFutureCode].ContactMultiplier/
                                  calcBuildCloseSetting.BuildFutureAmount -
                                  buildFuturePrice;//建仓基差

            buildDeviation = estimatedBuildMarketValue /
                                      buildFutureValue[buildFutureCode].ContactMultiplier/
                                     calcBuildCloseSetting.BuildFutureAmount -
                                      indexPrice;//建仓偏离

            closeCombination = closeCombinationMarketValue /
                               closeFutureValue[closeFutureCode].ContactMultiplier/
                               calcBuildCloseSetting.CloseFutureAmount -
                               closeFuturePrice;//平仓篮子


            closeBasis = estimatedCloseMarketValue /
                               closeFutureValue[closeFutureCode].ContactMultiplier/
                               calcBuildCloseSetting.CloseFutureAmount -
                                 closeFuturePrice;//平仓基差

            closeDeviation = estimatedCloseMarketValue /
                                      closeFutureValue[closeFutureCode].ContactMultiplier/
                                       calcBuildCloseSetting.CloseFutureAmount - 
                                     indexPrice;//平仓偏离
            ByCalc();
        }
        public void CalcLastMethod()
        {
            // Works like CalcPerCloseMethod, but each price comes from a fresh snapshot's
            // LastPrice. Stock snapshots are requested with the raw market string.
            estimatedBuildStokcMarketValue = calcBuildCloseSetting.BuildSpotCode.ForecastCash *
                                                         calcBuildCloseSetting.BuildSpotAmount;
             closeCombinationMarketValue = calcBuildCloseSetting.CloseSpot.ForecastCash*
                                                       calcBuildCloseSetting.CloseSpotAmount;
             estimatedBuildMarketValue = calcBuildCloseSetting.BuildSpotCode.ForecastCash *
                                                         calcBuildCloseSetting.BuildSpotAmount;
             estimatedCloseMarketValue = calcBuildCloseSetting.CloseSpot.ForecastCash*
                                                         calcBuildCloseSetting.CloseSpotAmount;
            foreach (var code in calcBuildCloseSetting.BuildSpotCode.ComTemplateList)
            {
                // Uses the same first-segment key rule as CalcPerCloseMethod; a mismatch with the
                // load key throws KeyNotFoundException.
                var key = code.Code + "." + code.Market.Split('.')[0];
                var price =QuaberixContext.QuoteAdapter.
                        GetSnapshot(code.Code, code.Market).LastPrice;
                estimatedBuildStokcMarketValue += (double)price * code.Amount * calcBuildCloseSetting.BuildSpotAmount;
                estimatedBuildMarketValue += (double)price * code.Amount * calcBuildCloseSetting.BuildSpotAmount;
                // The impact cost is zeroed for every build component.
                buildStockValue[key].StockImpactCost = 0;
            }
            foreach (var code in calcBuildCloseSetting.CloseSpot.ComTemplateList)
            {
                var key = code.Code + "." + code.Market.Split('.')[0];
                var price =
                   QuaberixContext.QuoteAdapter.
                        GetSnapshot(code.Code, code.Market).LastPrice;
                closeCombinationMarketValue += (double)price * code.Amount * calcBuildCloseSetting.CloseSpotAmount;
                estimatedCloseMarketValue += (double)price * code.Amount * calcBuildCloseSetting.CloseSpotAmount;
                closeStockValue[key].StockImpactCost = 0;
            }
            // Each price here comes from a new snapshot request, not from the quotes held in the
            // dictionaries.
            var futureTiHuanSplit = futureCode.Split('.');
            var futurePrice =
                  (double)QuaberixContext.QuoteAdapter.
                       GetSnapshot(futureTiHuanSplit[0], futureTiHuanSplit[1]).LastPrice;

            var buildTiHuanSplit = buildFutureCode.Split('.');
            var buildFuturePrice =
                   (double)QuaberixContext.QuoteAdapter.
                        GetSnapshot(buildTiHuanSplit[0], buildTiHuanSplit[1]).LastPrice;
            var closeTiHuanSplit = closeFutureCode.Split('.');
            var closeFuturePrice =
                       (double)QuaberixContext.QuoteAdapter.
                            GetSnapshot(closeTiHuanSplit[0], closeTiHuanSplit[1]).LastPrice;
            var indexTiHuanSplit = indexCode.Split('.');
            var indexPrice =
                   (double)QuaberixContext.QuoteAdapter.
                        GetSnapshot(indexTiHuanSplit[0], indexTiHuanSplit[1]).LastPrice;
            // As in CalcPerCloseMethod, both totals of each side receive identical additions, so
            // buildImpact and closeImpact come out 0.
            basis = indexPrice - futurePrice;
            buildCombination = estimatedBuildStokcMarketValue /
                                 buildFutureValue[buildFutureCode].ContactMultiplier /
                                 calcBuildCloseSetting.BuildFutureAmount -
                                 buildFuturePrice;// 计算完美建仓篮子价值

            buildBasis = estimatedBuildMarketValue /
                                  buildFutureValue[buildFutureCode].ContactMultiplier /
                                  calcBuildCloseSetting.BuildFutureAmount -
                                  buildFuturePrice;//建仓基差

            buildDeviation = estimatedBuildMarketValue /
                                      buildFutureValue[buildFutureCode].ContactMultiplier /
                                     calcBuildCloseSetting.BuildFutureAmount -
                                      indexPrice;//建仓偏离

            closeCombination = closeCombinationMarketValue /
                               closeFutureValue[closeFutureCode].ContactMultiplier /
                               calcBuildCloseSetting.CloseFutureAmount -
                               closeFuturePrice;//平仓篮子


            closeBasis = estimatedCloseMarketValue /
                               closeFutureValue[closeFutureCode].ContactMultiplier /
                               calcBuildCloseSetting.CloseFutureAmount -
                                 closeFuturePrice;//平仓基差

            closeDeviation = estimatedCloseMarketValue /
                                      closeFutureValue[closeFutureCode].ContactMultiplier /
                                       calcBuildCloseSetting.CloseFutureAmount -
                                     indexPrice;//平仓偏离
            ByCalc();
        }
    }
}
