/*
 * Evaluates a buy condition for one instrument on each quote snapshot passed to Verify, with two
 * mutually exclusive modes selected by CheckStrategy1 and CheckStrategy2, whose setters flip each
 * other. Mode one caches previous-day MA and average-price thresholds once per market date. It
 * tracks the lowest last price seen as the turning point and tests that low against whichever
 * thresholds are enabled, falling back to an AP signal check in PendingSign when a threshold
 * fails. It then requires a rebound of ReboundPercent above the low. Mode two can require the last
 * price to clear an opening-price MA band once, then applies its own rebound test. Reset clears
 * the cached run state, and UpdateParam binds the instrument and refreshes the two read-only
 * display prices.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Bribebex.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// Strategy parameters are the public properties; run state lives in the non-serialized private
    /// properties and persists across Verify calls until Reset.
    /// </summary>
    public  class BuyAtMA10Strategy : Strategy
    {
        #region 属性
        /// <summary>
        /// Builds a new seven-element array on every read, one lookup call per allowed market code.
        /// </summary>
        protected override string[] AllowMarketCodes => new[] { dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33398), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33446),
             dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33422), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33494),
             dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33466), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(110740), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(110764) };
        /// <summary>
        ///开始时间
        /// </summary> 
        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }

        /// <summary>
        ///结束时间
        /// </summary> 
        [DisplayName("结束时间")]
        [System.ComponentModel.DataAnnotations.DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 策略Ma10
        /// </summary>
        [DisplayName("策略一")]
        public bool CheckStrategy1 { get => GetValue(() => CheckStrategy1); set { SetValue(() => CheckStrategy1, value, () => { CheckStrategy2 = !value; if (!value) { EnableStrategy1 = false; EnableStrategy2 = false; EnableStrategy3 = false; } }); } }
        /// <summary>
        /// 启动Ma10策略
        /// </summary>
        [DisplayName("前N日均线价格")]
        [Category("CheckStrategy1")]
        public bool EnableStrategy1 { get => GetValue(() => EnableStrategy1); set { SetValue(() => EnableStrategy1, value); } }
        /// <summary>
        /// ma10
        /// </summary>
        [DisplayName("MA10均线数量")]
        [Tooltip("拐点价格小于等于前N日（不包含当日）均线价格，N为参数值。")]
        [Category("EnableStrategy1")]
        [Unit("天")]
        public MA10PreCount MA10PreCount { get => GetValue(() => MA10PreCount); set { SetValue(() => MA10PreCount, value, RefreshValue); } }

        /// <summary>
        /// 监控标的的数据
        /// </summary>
        [DisplayName("前N日均线价格")]
        [Tooltip("监控标的的前N日均线价格")]
        [IsEnable(false)]
        [JsonIgnore]
        [MinValue(0)]
        public double PreMAPriceShow { get => GetValue(() => PreMAPriceShow); set { SetValue(() => PreMAPriceShow, value); } }

        /// <summary>
        /// 启用前N日平均价格
        /// </summary>
        [DisplayName("前N日平均价格")]
        [Category("CheckStrategy1")]
        public bool EnableStrategy2 { get => GetValue(() => EnableStrategy2); set { SetValue(() => EnableStrategy2, value); } }
        /// <summary>
        /// 平均价格K线数量
        /// </summary>
        [DisplayName("平均价格K线数量")]
        [Tooltip("拐点价格小于等于前N日平均价格（成交总金额/成交总量），N为参数值。")]
        [Category("EnableStrategy2")]

        [Unit("天")]
        public MA10PreCount KLineCount { get => GetValue(() => KLineCount); set { SetValue(() => KLineCount, value, RefreshValue); } }

        /// <summary>
        /// 监控标的的数据
        /// </summary>
        [DisplayName("前N日平均价格")]
        [Tooltip("监控标的的前N日平均价格")]
        [IsEnable(false)]
        [JsonIgnore]
        [MinValue(0)]
        public double PreAvgPriceShow { get => GetValue(() => PreAvgPriceShow); set { SetValue(() => PreAvgPriceShow, value); } }

        /// <summary>
        /// 实时MA上浮数据
        /// </summary>
        [DisplayName("实时MA上浮")]
        [Category("CheckStrategy1")]
        public bool EnableStrategy3 { get => GetValue(() => EnableStrategy3); set { SetValue(() => EnableStrategy3, value); } }
        /// <summary>
        /// 实时MA天数
        /// </summary>
        [DisplayName("实时MA天数")]
        [Category("EnableStrategy3")]
        [Tooltip("拐点价格小于等于实时MA上浮比例价格。根据参数值取实时MA。")]
        [Unit("天")]
        public MA10PreCount MACount { get; set; }
        /// <summary>
        /// 实时MA上浮数据
        /// </summary>
        [DisplayName("实时MA上浮比例")]
        [Category("EnableStrategy3")]
        [Tooltip("拐点价格小于等于实时MA上浮比例价格。")]
        [Unit("%")]
        [MinValue(0)]
        public double MA10FloatingPercent { get; set; }

        /// <summary>
        /// 最新价小于等于实时MA比例
        /// </summary>
        [DisplayName("屏蔽最新价实时MA比例")]
        [Category("EnableStrategy3")]
        [Tooltip("最新价小于等于实时MA比例价格。")]
        [Unit("%")]
        [MinValue(0)]
        public double LastPriceMA10PricePercent { get; set; }


        /// <summary>
        /// 从下跌拐点价开始计算，反弹幅度大于等于参数值
        /// </summary>
        [DisplayName("触底反弹幅度")]
        [Category("CheckStrategy1")]
        [Tooltip("从下跌拐点价开始计算，反弹幅度大于等于参数值。")]
        [Unit("%")]
        [MinValue(0)]
        public double ReboundPercent { get; set; }

        /// <summary>
        /// Ma10趋势策略
        /// </summary>
        [DisplayName("策略二")]
        public bool CheckStrategy2 { get => GetValue(() => CheckStrategy2); set { SetValue(() => CheckStrategy2, value, () => { CheckStrategy1 = !value; if (!value) { EnableStrategy4 = false; } }); } }

        /// <summary>
        /// 集合竞价的上浮数据
        /// </summary>
        [DisplayName("集合竞价MA上浮")]
        [Category("CheckStrategy2")]
        public bool EnableStrategy4 { get => GetValue(() => EnableStrategy4); set { SetValue(() => EnableStrategy4, value); } }
        /// <summary>
        /// 集合竞价MA天数
        /// </summary>
        [DisplayName("集合竞价MA天数")]
        [Category("EnableStrategy4")]
        [Tooltip("最新价大于等于集合竞价MA上浮比例价格。根据参数值取MA。")]
        [Unit("天")]
        public MA10PreCount CallAutionMACount { get; set; }
        /// <summary>
        /// 集合竞价的上浮数据
        /// </summary>
        [DisplayName("集合竞价MA上浮比例")]
        [Category("EnableStrategy4")]
        [Tooltip("最新价大于等于集合竞价MA上浮比例价格。")]
        [Unit("%")]
        [MinValue(0)]
        public double CallAutionMA10FloatingPercent { get; set; }

        /// <summary>
        /// 从下跌拐点价开始计算，反弹幅度大于等于参数值
        /// </summary>
        [DisplayName("触底反弹幅度")]
        [Category("CheckStrategy2")]
        [Tooltip("从下跌拐点价开始计算，反弹幅度大于等于参数值。")]
        [Unit("%")]
        [MinValue(0)]
        public double CheckStrategy2ReboundPercent { get; set; }


        /// <summary>
        /// 是否叠加AP信号买入
        /// </summary>
        [DisplayName("叠加AP信号买入")]
        public bool EnableAPSign { get; set; }
        /// <summary>
        /// 信号开始时间
        /// </summary>
        [DisplayName("信号开始时间")]
        [Category("EnableAPSign")]
        [DisplayFormat(DataFormatString = "HH:mm")]
        public DateTime SignBeginTime { get; set; }
        /// <summary>
        /// 信号结束时间
        /// </summary>
        [DisplayName("信号结束时间")]
        [Category("EnableAPSign")]
        [DisplayFormat(DataFormatString = "HH:mm")]
        public DateTime SignEndTime { get; set; }
        /// <summary>
        /// MM值
        /// </summary>
        [DisplayName("AP线MM值")]
        [Category("EnableAPSign")]
        [MinValue(0)]
        public double MMValue { get; set; }
        /// <summary>
        /// NN值
        /// </summary>
        [DisplayName("AP线NN值")]
        [Category("EnableAPSign")]
        [MinValue(0)]
        public double NNValue { get; set; }

        /// <summary>
        /// 是否实时计算AP
        /// </summary>
        [DisplayName("实时计算AP信号")]
        [Tooltip("勾选则按实时计算AP信号，不勾选则按分钟计算AP信号。")]
        [Category("EnableAPSign")]
        public bool IsCalcuRealTime { get => GetValue(() => IsCalcuRealTime); set { SetValue(() => IsCalcuRealTime, value); } }

        /// <summary>
        /// 监控标的绑定的触发委托价格
        /// </summary>
        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }
        #endregion

        #region 属性
        /// <summary>
        /// 上一次状态的日期
        /// </summary>
        [JsonIgnore]
        int lastDate { get; set; }
        /// <summary>
        /// 前N天的均线价格 第一个条件的值，在标的开盘之前一次性计算即可
        /// </summary>
        [JsonIgnore]
        double preMAValue { get; set; }
        /// <summary>
        /// 前N天的平均价格 第二个条件的值，在标的开盘之前一次性计算即可
        /// </summary>
        [JsonIgnore]
        double preAvgPriceValue { get; set; }
        /// <summary>
        /// 实时MA值
        /// </summary>
        [JsonIgnore]
        double ma10value { get; set; }

        /// <summary>
        /// 策略最小值
        /// </summary>
        [JsonIgnore]
        double minValue { get; set; }
        /// <summary>
        /// 最小值出现时的实时MA值
        /// </summary>
        [JsonIgnore]
        double startMa10 { get; set; }
        /// <summary>
        /// 最小值出现时的实时MA上浮后的价格
        /// </summary>
        [JsonIgnore]
        double maxMa10 { get; set; }
        /// <summary>
        /// 监控标的的品种信息
        /// </summary>
        [JsonIgnore]
        QuoteCode QuoteCode { get; set; }
        /// <summary>
        /// 监控标的的集合竞价MA值
        /// </summary>
        [JsonIgnore]
        double preOpenPriceMa10Value { get; set; }
        /// <summary>
        /// 策略集合竞价是否成功过一次 然后之后不考虑集合竞价策略也可以
        /// </summary>
        [JsonIgnore]
        bool hasCallAution { get; set; }

        #endregion

        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        public BuyAtMA10Strategy()
        {
           
        }
        #endregion

        #region 交易策略

        /// <summary>
        /// Fills default parameters. The EnableStrategy flags are not assigned here, so no
        /// sub-condition is active until one is switched on.
        /// </summary>
        protected override void Initialize()
        {
            this.StrategyType = StrategyType.BuyAtMA10;
            this.EntrustBS = '1';
            this.BeginTime = DateTime.Today.AddHours(9);
            this.EndTime = DateTime.Today.AddHours(15);
            this.EntrustHandicap = TriggerHandicap.OfferPrice5;
            // The setter passes RefreshValue as its callback; while no QuoteCode is bound, that
            // callback only zeroes PreMAPriceShow and PreAvgPriceShow.
            this.MA10PreCount = MA10PreCount.Ten;
            this.KLineCount = MA10PreCount.Ten;
            this.MACount = MA10PreCount.Ten;
            this.MA10FloatingPercent = 1;
            this.EnableAPSign = false;
            // The default signal window of 9:33 to 10:30 starts exactly at the earliest start
            // CheckParams accepts (933).
            this.SignBeginTime = DateTime.Today.AddHours(9).AddMinutes(33);
            this.SignEndTime = DateTime.Today.AddHours(10).AddMinutes(30);
            this.MMValue = 0.5;
            this.NNValue = 2.5;
            this.ReboundPercent = 1;
            // A value of 100 caps the last price at the live MA itself, because openPriceMa in
            // Verify is ma10value * 100 / 100.
            this.LastPriceMA10PricePercent = 100;
            // The CheckStrategy1 setter callback sets CheckStrategy2 to the opposite value, so
            // this line also selects mode one over mode two.
            this.CheckStrategy1 = true;
            this.CallAutionMACount = MA10PreCount.Ten;
            this.CallAutionMA10FloatingPercent = 1;
            this.CheckStrategy2ReboundPercent = 1;
            this.NeedCallAution= true;
        }

        /// <summary>
        /// Returns true only when every enabled condition of the active mode holds. A failed
        /// threshold test returns PendingSign's result, so an AP signal can still let it pass,
        /// while a zero price or a missing rebound returns false outright.
        /// </summary>
        public override bool Verify(QuoteSnapshot snapshot)
        {
            // The snapshot price is converted to double once and reused by every comparison and
            // log message below.
            double lastPrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.LastPrice );
            if (CheckStrategy1)
            {
                // The previous-day values change only with the market date, so they are computed
                // on the first snapshot of each date. lastDate is stored only after both enabled
                // calculations return nonzero, so a zero result is retried on every later snapshot
                // that day.
                if (this.lastDate != snapshot.MarketDate)
                {
                    if (EnableStrategy1)
                    {
                        preMAValue = QuoteHelper.GetPreMAAvgPrice(snapshot, (int)MA10PreCount, 0);
                        if (DoubleHelper.DoubleEquals(preMAValue, 0))
                        {
                            LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{StrategyKey}，计算前{(int)MA10PreCount}天的均线数值为0，不符合条件");
                            return false;
                        }
                    }
                    if (EnableStrategy2)
                    {
                        preAvgPriceValue = QuoteHelper.GetPreAvgPrice(snapshot, (int)KLineCount, 0);
                        if (DoubleHelper.DoubleEquals(preAvgPriceValue, 0))
                        {
                            LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{StrategyKey}，计算前{(int)KLineCount}天的平均值价格数值为0，不符合条件");
                            return false;
                        }
                    }
                    this.lastDate = snapshot.MarketDate;
                }
                // The live MA is recomputed on every snapshot, unlike the cached previous-day
                // values.
                ma10value = QuoteHelper.GetMAAvgPrice(snapshot, (int)MACount);
                // A zero price is rejected before it can become the low; minValue uses 0 to mean
                // no low yet, so storing a zero would be indistinguishable from an unset low.
                if (DoubleHelper.DoubleEquals(lastPrice, 0))
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{StrategyKey}，最新价{lastPrice}为0，不符合条件");
                    return false;
                }
                // Starts or lowers the recorded turning point. It also freezes the live MA at that
                // moment and its upper band, so the EnableStrategy3 test compares against the MA
                // at the low rather than the current MA. Example: ma10value 10.00 and
                // MA10FloatingPercent 1 give maxMa10 10.10.
                if (DoubleHelper.DoubleEquals(minValue, 0) || DoubleHelper.DoubleLessThan(lastPrice, minValue))
                {
                    minValue = lastPrice;
                    startMa10 = ma10value;
                    maxMa10 = ma10value * (1 + MA10FloatingPercent / 100);
                }
                // Packs the time as an integer, so 09:24:57.000 becomes 92457000 and a plain
                // integer comparison orders times. The low has already been updated above, so
                // call-auction prices still feed minValue even when this check rejects.
                int dataTime = int.Parse(snapshot.DataTime.ToString("HHmmssfff"));
                if (QuoteHelper.IsCallAuction(snapshot) && dataTime < 92457000)
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{this.StrategyKey}，快照数据时间：{snapshot.DataTime}，最小值{minValue}，实时MA{(int)MACount}：{startMa10}，不在集合竞价时间，不符合条件");
                    return false;
                }
                // The low must be at or below the cached previous N-day MA; otherwise the AP
                // signal decides.
                if (EnableStrategy1 && DoubleHelper.DoubleGreaterThan(minValue, preMAValue))
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{this.StrategyKey}，最小值{minValue}，起拐点价格前{(int)MA10PreCount}日的价格{preMAValue}，最小值大于拐点价格不符合条件");
                    return PendingSign(snapshot);
                }
                // 起拐点价为 低于前N日平均价格时，买入
                if (EnableStrategy2 && DoubleHelper.DoubleGreaterThan(minValue, preAvgPriceValue))
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{this.StrategyKey}，最小值{minValue}，起拐点价格前{(int)KLineCount}日的平均价格{preAvgPriceValue}，最小值大于拐点价格不符合条件");
                    return PendingSign(snapshot);
                }

                // Uses the MA band frozen when the current low was set.
                if (EnableStrategy3 && DoubleHelper.DoubleGreaterThan(minValue, maxMa10))
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{this.StrategyKey}，最小值{minValue}，起拐点价格最小值后的{(int)MACount}日均线{startMa10}使用实时上浮比例{MA10FloatingPercent}后的价格为{maxMa10}，最小值大于实时MA均线以及上浮比例之后的价格不符合条件");
                    return PendingSign(snapshot);
                }

                // 最新价低于或者等于MA均线（LastPriceMA10PricePercent）
                var openPriceMa=ma10value * LastPriceMA10PricePercent / 100;
                // Caps the last price relative to the current MA. Example: ma10value 10.00 with
                // LastPriceMA10PricePercent 105 gives a cap of 10.50, so a last price of 10.60
                // defers to PendingSign.
                if (EnableStrategy3 && DoubleHelper.DoubleGreaterThan(lastPrice, openPriceMa))
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{this.StrategyKey}，最新价{lastPrice}，屏蔽实时MA{(int)MACount}：{ma10value}上浮百分比数值{LastPriceMA10PricePercent}之后的价格，因此最新价{lastPrice}大于使用实时条件的价格{openPriceMa}不符合条件");
                    return PendingSign(snapshot);
                }

                // Required rebound above the low. Example: minValue 9.50 and ReboundPercent 1 give
                // 9.595, so a last price of 9.58 returns false and 9.60 passes. This rejection
                // does not consult the AP signal.
                double checkCanLowerPrice = minValue * (1 + ReboundPercent / 100);
                if (DoubleHelper.DoubleLessThan(lastPrice, checkCanLowerPrice))
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{this.StrategyKey}，最新价{lastPrice}，最小值{minValue}，要求最小值后的反弹比例值{ReboundPercent}，计算后的反弹比例值为{checkCanLowerPrice}，因此最新价{lastPrice}低于计算后的反弹比例值{checkCanLowerPrice}不符合条件");
                    return false;
                }


                //处理监控文本的内容
                string logActionText = $"【盘中策略RT1监控价格计算】策略key：{StrategyKey}，快照数据时间：{snapshot.DataTime}";
                // The summary log is built only after every test has passed, listing just the
                // enabled sub-conditions.
                if (EnableStrategy1)
                {
                    logActionText += $"，开启均线策略，最小值{minValue}，计算前{(int)MA10PreCount}天的均线数值为{preMAValue}";
                }
                if (EnableStrategy2)
                {
                    logActionText += $"，开启平均值策略，最小值{minValue}，计算前{(int)KLineCount}天的平均值价格数值为{preAvgPriceValue}";
                }
                if (EnableStrategy3)
                {
                    logActionText += $"，开启MA上浮策略，最小值{minValue}，实时MA{(int)MACount}：{startMa10}，策略中上浮比例：{MA10FloatingPercent}，符合策略过滤之后的MA10价格为{maxMa10}"
                        + $"，开启{LastPriceMA10PricePercent}上浮策略，实时MA{(int)MACount}的价格为{ma10value}，MA{(int)MACount}的策略中上浮比：{LastPriceMA10PricePercent}，计算后的MA{(int)MACount}数值为{openPriceMa}";

                }
                // The rebound part is always appended, because the rebound test applies regardless
                // of the Enable flags.
                logActionText += $"，开启回调策略，最小值{minValue}，最新价{lastPrice}，从最小值后的反弹比例值{ReboundPercent}，计算后的反弹比例值为{checkCanLowerPrice}";
                LogAction?.Invoke(logActionText);
            }
            else if (CheckStrategy2)
            {
                // Mode two keeps its own rebound percent and ignores the EnableStrategy1 to
                // EnableStrategy3 thresholds.
                if (EnableStrategy4)
                {
                    // Unlike mode one, which cuts off at 9:24:57, this branch rejects every
                    // call-auction snapshot while EnableStrategy4 is on.
                    if (QuoteHelper.IsCallAuction(snapshot))
                    {
                        LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{this.StrategyKey}，在集合竞价时间,不符合条件");
                        return false;
                    }
                    // Zero marks the opening-price MA as not yet computed, so it is fetched lazily
                    // and fetched again on each snapshot for as long as the service returns 0.
                    if (DoubleHelper.DoubleEquals(preOpenPriceMa10Value, 0))
                    {
                        preOpenPriceMa10Value = MultiStrategyTradeService.GetOpenPriceMAAvgPrice(snapshot, (int)CallAutionMACount);
                        LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{this.StrategyKey}，集合竞价MA{(int)CallAutionMACount}的上浮价格:{preOpenPriceMa10Value}");
                    }
                    // hasCallAution latches after the first snapshot whose price clears the band,
                    // so later snapshots skip this test until Reset clears it.
                    if (!hasCallAution)
                    {
                        if (DoubleHelper.DoubleEquals(preOpenPriceMa10Value, 0))
                        {
                            LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{StrategyKey}，计算前{(int)CallAutionMACount}天的价格数值为0，不符合条件");
                            return false;
                        }

                        // 集合竞价价格要大于集合竞价的价格
                        double maxCallAutionPrice = preOpenPriceMa10Value * (1 + CallAutionMA10FloatingPercent / 100);
                        // Example: preOpenPriceMa10Value 10.00 with CallAutionMA10FloatingPercent
                        // 1 gives 10.10; a last price of 10.05 leaves the latch unset and defers
                        // to PendingSign.
                        if (DoubleHelper.DoubleLessThan(lastPrice, maxCallAutionPrice))
                        {
                            LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{StrategyKey}，最新价{lastPrice}，前{(int)CallAutionMACount}的价格{preOpenPriceMa10Value}，MA10集合竞价上浮后计算的价格低于最新价指定的比例{CallAutionMA10FloatingPercent}，最新价策略过滤之后的价格为{maxCallAutionPrice}，最新价过滤超最新价大不符合条件");
                            return PendingSign(snapshot);
                        }

                        hasCallAution = true;
                    }
                }
                // Checked after the band test, so a zero price with the latch unset is decided by
                // the band test first.
                if (DoubleHelper.DoubleEquals(lastPrice, 0))
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{StrategyKey}，最新价{lastPrice}为0，不符合条件");
                    return false;
                }
                // Same zero-as-unset low tracking as mode one, but no MA is captured with it.
                if (DoubleHelper.DoubleEquals(minValue, 0) || DoubleHelper.DoubleLessThan(lastPrice, minValue))
                {
                    minValue = lastPrice;
                }

                // Example: minValue 20.00 and CheckStrategy2ReboundPercent 2 give 20.40, so a last
                // price of 20.30 returns false.
                double checkCanLowerPrice = minValue * (1 + CheckStrategy2ReboundPercent / 100);
                if (DoubleHelper.DoubleLessThan(lastPrice, checkCanLowerPrice))
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】策略key：{StrategyKey}，最新价{lastPrice}，最小值{minValue}，要求最小值后的反弹比例值{CheckStrategy2ReboundPercent}，计算后的反弹比例值为{checkCanLowerPrice}，因此最新价{lastPrice}低于计算后的反弹比例值{checkCanLowerPrice}不符合条件");
                    return false;
                }
                //处理监控文本的内容
                string logActionText = $"【盘中策略RT1监控价格计算】策略key：{StrategyKey}，快照数据时间：{snapshot.DataTime}";
                if (EnableStrategy4)
                {
                    // Recomputes the band from the cached MA for the log only; the value matches
                    // the one tested above.
                    logActionText += $"，开启匹配集合竞价上浮策略，最新价{lastPrice}，计算前{(int)CallAutionMACount}天的价格数值为{preOpenPriceMa10Value}，上浮参数比例为{CallAutionMA10FloatingPercent}，计算后的匹配集合竞价价格{preOpenPriceMa10Value * (1 + CallAutionMA10FloatingPercent / 100)}";

                }
                // Appended for every passing snapshot, since the rebound test always applies in
                // mode two.
                logActionText += $"，开启回调策略，最小值{minValue}，最新价{lastPrice}，从最小值后的反弹比例值{CheckStrategy2ReboundPercent}，计算后的反弹比例值为{checkCanLowerPrice}";
                LogAction?.Invoke(logActionText);

            }

            //返回数据
            return true;
        }

        /// <summary>
        /// Clears all run state, including lastDate, so the next Verify recomputes previous-day
        /// values, restarts low tracking and clears the auction latch. Parameters, QuoteCode and
        /// the display prices are left as they are.
        /// </summary>
        public override void Reset()
        {
            lastDate = 0;
            preMAValue = 0;
            preAvgPriceValue = 0;
            ma10value = 0;
            minValue = 0;
            startMa10 = 0;
            maxMa10 = 0;
            hasCallAution = false;
            preOpenPriceMa10Value = 0;
        }

        /// <summary>
        /// Validates the AP signal window only when EnableAPSign is on. Times are compared as HHmm
        /// integers, so 9:30 becomes 930 and fails the 933 minimum. An end time equal to the start
        /// passes, because only end &lt; begin is rejected.
        /// </summary>
        public override bool CheckParams()
        {
            if (this.EnableAPSign)
            {
                int sBeginTime = ObjectHelper.CastTo<int>(this.SignBeginTime.ToString("HHmm"));
                if (sBeginTime < 933)
                {
                    Bribebex.WPF.Core.MessageBox.Info("信号的开始时间需要>=9:33");
                    return false;
                }
                int sEndTime = ObjectHelper.CastTo<int>(this.SignEndTime.ToString("HHmm"));

                if (sEndTime < sBeginTime)
                {
                    Bribebex.WPF.Core.MessageBox.Info("信号的开始时间需要小于结束时间");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the configured parameters only. Run state, QuoteCode and the display prices start
        /// fresh in the copy. The CheckStrategy flags are assigned last, and their setter callbacks
        /// flip the partner flag and clear the other mode's Enable flags when set false, so the
        /// inactive mode's Enable flags can end up false in the copy.
        /// </summary>
        public override object Clone()
        {
            return new BuyAtMA10Strategy()
            {
                BeginTime = this.BeginTime,
                EndTime = this.EndTime,
                EntrustHandicap = this.EntrustHandicap,
                EnableStrategy1 = this.EnableStrategy1,
                MA10PreCount = this.MA10PreCount,
                EnableStrategy2 = this.EnableStrategy2,
                KLineCount = this.KLineCount,
                EnableStrategy3 = this.EnableStrategy3,
                MACount = this.MACount,
                MA10FloatingPercent = this.MA10FloatingPercent,
                EnableAPSign = this.EnableAPSign,
                SignBeginTime = this.SignBeginTime,
                SignEndTime = this.SignEndTime,
                MMValue = this.MMValue,
                NNValue = this.NNValue,
                ReboundPercent = this.ReboundPercent,
                LastPriceMA10PricePercent = this.LastPriceMA10PricePercent,
                IsCalcuRealTime = this.IsCalcuRealTime,
                EnableStrategy4 = this.EnableStrategy4,
                CallAutionMACount = this.CallAutionMACount,
                CallAutionMA10FloatingPercent = this.CallAutionMA10FloatingPercent,
                CheckStrategy2ReboundPercent = this.CheckStrategy2ReboundPercent,
                CheckStrategy1 = this.CheckStrategy1,
                CheckStrategy2 = this.CheckStrategy2,


            };
        }

        /// <summary>
        /// The code must be stored before RefreshValue runs, because RefreshValue reads QuoteCode
        /// and only zeroes the display prices when it is null.
        /// </summary>
        public override void UpdateParam(QuoteCode quoteCode)
        {
            QuoteCode = quoteCode;
            RefreshValue();
        }

        #endregion

        #region 私有


        /// <summary>
        /// 叠加AP信号买入的验证，只有配置叠加AP信号买入，才会执行这个方法
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        private bool PendingSign(QuoteSnapshot snapshot)
        {
            // With the AP overlay off, every threshold failure that routes here becomes a plain
            // false.
            if (!this.EnableAPSign)
            {
                return false;
            }
            int signBegin = ObjectHelper.CastTo<int>(SignBeginTime.ToString("HHmm"));
            int signEnd = ObjectHelper.CastTo<int>(SignEndTime.ToString("HHmm"));
            int dateTime = ObjectHelper.CastTo<int>(snapshot.DataTime.ToString("HHmm"));
            // The window is inclusive at both ends and compared at minute resolution. Example:
            // with 9:33 to 10:30, a snapshot at 10:30:59 gives 1030 and is still inside.
            if (dateTime < signBegin || dateTime > signEnd)//不在信号时间范围内
            {
                return false;
            }
            bool apSignResult;
            // The minute-based path reads only the signal, while the real-time path also gets the
            // power-line series, whose last entry is logged.
            if (!this.IsCalcuRealTime)
            {
                APSign apSign = MultiStrategyTradeService.GetApLineSign(snapshot, new SignParam(signBegin, signEnd, this.MMValue, this.NNValue));
                apSignResult = apSign.Attention2;
                if (apSignResult)
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】，策略key：{StrategyKey}，快照数据时间：{snapshot.DataTime}，AP信号结果：{apSign.Attention2}");
                }
                else
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】，策略key：{StrategyKey}，AP信号结果：{apSign.Attention2}");
                }
            }
            else
            {
                APData apData = MultiStrategyTradeService.GetRealTimeApData(snapshot, new SignParam(signBegin, signEnd, this.MMValue, this.NNValue));
                APSign apSign = apData.Sign;
                // LastOrDefault yields null for an empty list, which Json.NET serializes as "null"
                // in the log.
                PowerLineData powerLine = apData.PowerLineList.LastOrDefault();
                apSignResult = apSign.Attention2;
                if (apSignResult)
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】，策略key：{StrategyKey}，快照数据时间：{snapshot.DataTime}，AP信号结果：{apSign.Attention2}，MM参数{this.MMValue}，NN参数{this.NNValue}，最新的冲量线数据：{Newtonsoft.Json.JsonConvert.SerializeObject(powerLine)}");
                }
                else
                {
                    LogAction?.Invoke($"【盘中策略RT1监控价格计算】，策略key：{StrategyKey}，AP信号结果：{apSign.Attention2}，MM参数{this.MMValue}，NN参数{this.NNValue}，最新的冲量线数据：{Newtonsoft.Json.JsonConvert.SerializeObject(powerLine)}");
                }

            }

            // Only the Attention2 flag of the signal decides the result; the rest of the signal
            // data appears only in the logs.
            return apSignResult;
        }
        /// <summary>
        /// 刷新MA10 当前数据使用的数据源信息
        /// </summary>
        private void RefreshValue()
        {
            // Feeds the read-only display prices shown beside MA10PreCount and KLineCount. Both
            // setters call this method, as does UpdateParam.
            QuoteCode code = this.QuoteCode;
            if (code == null)
            {
                this.PreMAPriceShow = 0;
                this.PreAvgPriceShow = 0;
                return;
            }
  
            // Uses the wall-clock time, not a snapshot time, as the cut-off passed to the helpers.
            // Example: 14:05 becomes 1405.
            int dataTime = ObjectHelper.CastTo<int>(DateTime.Now.ToString("HHmm"));
            // A null result from the helper is shown as 0, and each display value is rounded to
            // three decimals.
            double v1 = QuoteHelper.GetPreMAAvgPrice(code.ProdCode, code.MarketCode, (int)MA10PreCount, dataTime) ?? 0;
            this.PreMAPriceShow = Math.Round(v1, 3);
            double v2 = QuoteHelper.GetPreAvgPrice(code.ProdCode, code.MarketCode, (int)KLineCount, dataTime) ?? 0;
            this.PreAvgPriceShow = Math.Round(v2, 3);
        }
        #endregion

    }
}
