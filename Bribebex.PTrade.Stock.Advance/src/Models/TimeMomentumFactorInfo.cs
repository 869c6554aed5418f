/*
 * Holds one configurable set of screening and order settings for a time-based momentum strategy as
 * a bindable object. Most numeric thresholds are paired with a boolean switch, and there are
 * separate groups for a time-range amplitude check, trend price comparisons, and order price,
 * offset and size. No property has a backing field in this class. Each getter and setter instead
 * calls the inherited GetValue or SetValue with a lambda that names the property itself, so
 * storage is whatever BindableBase does with those calls. Clone is the only method, and it builds
 * an independent settings object by assigning every property one by one.
 */
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 时间动量打板器因子
    /// </summary>
    public class TimeMomentumFactorInfo : BindableBase
    {
        /// <summary>
        /// 是否生效
        /// </summary>
        public bool Enabled { get { return GetValue<bool>(() => Enabled); }set { SetValue<bool>(() => Enabled, value); } }

        /// <summary>
        /// 时间节点
        /// </summary>
        public int TimeLine { get { return GetValue<int>(() => TimeLine); } set { SetValue<int>(() => TimeLine, value); } }

        /// <summary>
        /// 是否启动速度
        /// </summary>
        public bool IsSpeedEnabled { get { return GetValue<bool>(() => IsSpeedEnabled); } set { SetValue<bool>(() => IsSpeedEnabled, value); } }

        /// <summary>
        /// 速度
        /// </summary>
        public decimal Speed { get { return GetValue<decimal>(() => Speed); } set { SetValue<decimal>(() => Speed, value); } }

        /// <summary>
        /// 是否启动成交量
        /// </summary>
        public bool IsTotalAmountEnabled { get { return GetValue<bool>(() => IsTotalAmountEnabled); } set { SetValue<bool>(() => IsTotalAmountEnabled, value); } }

        /// <summary>
        /// 成交量(万元)
        /// </summary>
        public decimal TotalAmount { get { return GetValue<decimal>(() => TotalAmount); } set { SetValue<decimal>(() => TotalAmount, value); } }

        /// <summary>
        /// 是否启动流通市值
        /// </summary>
        public bool IsTotalBalanceEnabled { get { return GetValue<bool>(() => IsTotalBalanceEnabled); } set { SetValue<bool>(() => IsTotalBalanceEnabled, value); } }

        /// <summary>
        /// 流通市值(亿元)
        /// </summary>
        public decimal TotalBalance { get { return GetValue<decimal>(() => TotalBalance); } set { SetValue<decimal>(() => TotalBalance, value); } }

        /// <summary>
        /// 是否启动量比
        /// </summary>
        public bool IsVolRatioEnabled { get { return GetValue<bool>(() => IsVolRatioEnabled); } set { SetValue<bool>(() => IsVolRatioEnabled, value); } }

        /// <summary>
        /// 量比(%)
        /// </summary>
        public decimal VolRatio { get { return GetValue<decimal>(() => VolRatio); } set { SetValue<decimal>(() => VolRatio, value); } }

        /// <summary>
        /// 是否启动振幅
        /// </summary>
        public bool IsAmplitudeEnabled { get { return GetValue<bool>(() => IsAmplitudeEnabled); } set { SetValue<bool>(() => IsAmplitudeEnabled, value); } }

        /// <summary>
        /// 振幅(%)
        /// </summary>
        public decimal Amplitude { get { return GetValue<decimal>(() => Amplitude); } set { SetValue<decimal>(() => Amplitude, value); } }

        /// <summary>
        /// 是否启动涨跌幅
        /// </summary>
        public bool IsLimitChangePct { get { return GetValue<bool>(() => IsLimitChangePct); } set { SetValue<bool>(() => IsLimitChangePct, value); } }

        /// <summary>
        /// 高位涨跌幅
        /// </summary>
        public decimal LimitChangePctUp { get { return GetValue<decimal>(() => LimitChangePctUp); } set { SetValue<decimal>(() => LimitChangePctUp, value); } }

        /// <summary>
        /// 低位涨跌幅
        /// </summary>
        public decimal LimitChangePctDown { get { return GetValue<decimal>(() => LimitChangePctDown); } set { SetValue<decimal>(() => LimitChangePctDown, value); } }

        #region 区间振幅参数

        /// <summary>
        /// 是否启动区间振幅
        /// </summary>
        public bool IsLimitRegionAmplitude { get { return GetValue<bool>(() => IsLimitRegionAmplitude); } set { SetValue<bool>(() => IsLimitRegionAmplitude, value); } }

        /// <summary>
        /// 时间范围
        /// </summary>
        public int RegionTime { get { return GetValue<int>(() => RegionTime); } set { SetValue<int>(() => RegionTime, value); } }

        /// <summary>
        /// 当前价离当日最低价 跌幅范围
        /// </summary>
        public decimal RegionChangePctDown { get { return GetValue<decimal>(() => RegionChangePctDown); } set { SetValue<decimal>(() => RegionChangePctDown, value); } }
        #endregion

        #region 趋势演示项模型

        /// <summary>
        /// N日最高价
        /// </summary>
        public bool IsCompareNClosePrice { get { return GetValue<bool>(() => IsCompareNClosePrice); } set { SetValue<bool>(() => IsCompareNClosePrice, value); } }

        /// <summary>
        /// N日最高价 N
        /// </summary>
        public int CompareNClosePriceDays { get { return GetValue<int>(() => CompareNClosePriceDays); } set { SetValue<int>(() => CompareNClosePriceDays, value); } }

        /// <summary>
        /// 当日最高价
        /// </summary>
        public bool IsCompareNHighPrice { get { return GetValue<bool>(() => IsCompareNHighPrice); } set { SetValue<bool>(() => IsCompareNHighPrice, value); } }

        /// <summary>
        /// N日最高价-N
        /// </summary>
        public int CompareNHighPriceDays { get { return GetValue<int>(() => CompareNHighPriceDays); } set { SetValue<int>(() => CompareNHighPriceDays, value); } }

        /// <summary>
        /// 是否有趋势价
        /// </summary>
        public bool IsCompareTrendPrice { get { return GetValue<bool>(() => IsCompareTrendPrice); } set { SetValue<bool>(() => IsCompareTrendPrice, value); } }
        #endregion

        /// <summary>
        /// 报价参数
        /// </summary>
        public Handicap PriceProp { get { return GetValue<Handicap>(() => PriceProp); } set { SetValue<Handicap>(() => PriceProp, value); } }
        /// <summary>
        /// 报价偏移 以厘为单位
        /// </summary>
        public int PriceOffset { get { return GetValue<int>(() => PriceOffset); } set { SetValue<int>(() => PriceOffset, value); } }
        /// <summary>
        /// 委托挂单数量
        /// </summary>
        public int EntrustBalance { get { return GetValue<int>(() => EntrustBalance); } set { SetValue<int>(() => EntrustBalance, value); } }

        /// <summary>
        /// 是否启动均价偏离幅度
        /// </summary>
        public bool IsAveragePriceDeviate { get { return GetValue<bool>(() => IsAveragePriceDeviate); } set { SetValue<bool>(() => IsAveragePriceDeviate, value); } }

        /// <summary>
        /// 均价向上偏离幅度
        /// </summary>
        public decimal UpAveragePriceDeviate { get { return GetValue<decimal>(() => UpAveragePriceDeviate); } set { SetValue<decimal>(() => UpAveragePriceDeviate, value); } }

        /// <summary>
        /// 均价向下偏离幅度
        /// </summary>
        public decimal DownAveragePriceDeviate { get { return GetValue<decimal>(() => DownAveragePriceDeviate); } set { SetValue<decimal>(() => DownAveragePriceDeviate, value); } }

        /// <summary>
        /// 是否启动尾盘价格百分比
        /// </summary>
        public bool IsLimitLowPrice { get { return GetValue<bool>(() => IsLimitLowPrice); } set { SetValue<bool>(() => IsLimitLowPrice, value); } }

        /// <summary>
        /// 尾盘价格百分比
        /// </summary>
        public decimal LimitLowPricePct { get { return GetValue<decimal>(() => LimitLowPricePct); } set { SetValue<decimal>(() => LimitLowPricePct, value); } }


        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public TimeMomentumFactorInfo Clone() {
            // Builds the copy with an object initializer, so each value passes through the new
            // instance's SetValue rather than being copied as stored state. All 31 properties
            // declared in the class are listed here, in an order that differs from the
            // declarations, and the order has no effect because each setter is independent. A
            // property added to the class must also be added here, or the clone keeps that type's
            // default (false, 0 or null) instead of the source value. PriceProp is a Handicap and
            // is assigned directly rather than cloned, so the copy gets whatever plain assignment
            // of that type yields.
            return new TimeMomentumFactorInfo() {
                 Enabled = this.Enabled, TimeLine = this.TimeLine,
                 IsSpeedEnabled = this.IsSpeedEnabled, Speed = this.Speed,
                 IsTotalAmountEnabled = this.IsTotalAmountEnabled, TotalAmount = this.TotalAmount,
                 IsTotalBalanceEnabled = this.IsTotalBalanceEnabled, TotalBalance = this.TotalBalance,

                 IsAmplitudeEnabled = this.IsAmplitudeEnabled, Amplitude = this.Amplitude, IsVolRatioEnabled = this.IsVolRatioEnabled, VolRatio = this.VolRatio,

                IsLimitChangePct = this.IsLimitChangePct, LimitChangePctDown = this.LimitChangePctDown, LimitChangePctUp = this.LimitChangePctUp,

                EntrustBalance = this.EntrustBalance, PriceProp = this.PriceProp, PriceOffset = this.PriceOffset,

                IsLimitRegionAmplitude = this.IsLimitRegionAmplitude,
                RegionTime = this.RegionTime,
                RegionChangePctDown = this.RegionChangePctDown,

                IsCompareNClosePrice = this.IsCompareNClosePrice,
                IsCompareNHighPrice = this.IsCompareNHighPrice,
                IsCompareTrendPrice = this.IsCompareTrendPrice,

                CompareNClosePriceDays = this.CompareNClosePriceDays, CompareNHighPriceDays = this.CompareNHighPriceDays,

                 IsLimitLowPrice=this.IsLimitLowPrice
                 ,LimitLowPricePct=this.LimitLowPricePct,

                 IsAveragePriceDeviate = this.IsAveragePriceDeviate,
                 DownAveragePriceDeviate = this.DownAveragePriceDeviate,
                 UpAveragePriceDeviate = this.UpAveragePriceDeviate,
            };
        }
    }
}
