/*
 * Holds one point of futures spread chart data as bindable values: buy, sell, latest and
 * previous-close prices, an upper and a lower volatility band, an LLT value, an overall volatility
 * and three fixed-window volatilities. Every property sends both reads and writes through the
 * inherited GetValue and SetValue helpers and passes the property itself as an expression lambda.
 * The class therefore declares no backing fields, and all of its state lives in the base class's
 * store.
 */
using System.Runtime.CompilerServices;
using TORREBEX.WPF.Core;
namespace SELLAFEN.FutureSpreadAnalysis;

/// <summary>
/// 期货价差数据详细信息.
/// </summary>
public class FutureSpreadChartData : ViewModelBase
{
    /// <summary>
    /// 买入价格
    /// </summary>
    public double BuyPrice
    {
        // NoInlining stops the JIT from inlining this accessor, so it stays a real call. Every
        // accessor in this class carries the same attribute.
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // The lambda names this property for the base class's store. The type argument matches
            // the declared type, double here.
            return this.GetValue<double>(() => BuyPrice);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // Writes go through SetValue rather than a field, so whatever the base class does on a
            // write applies the same way to every property here.
            SetValue(() => BuyPrice, value);
        }
    }

    /// <summary>
    /// 卖出价格
    /// </summary>
    public double SellPrice
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<double>(() => SellPrice);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => SellPrice, value);
        }
    }

    /// <summary>
    /// 最新价
    /// </summary>
    public double LatestPrice
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<double>(() => LatestPrice);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => LatestPrice, value);
        }
    }

    /// <summary>
    /// 昨收
    /// </summary>
    public double PreClosePrice
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<double>(() => PreClosePrice);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => PreClosePrice, value);
        }
    }

    /// <summary>
    /// 波动上轨
    /// </summary>
    public double VolatilityHigh
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // VolatilityHigh and VolatilityLow are independent stored values. Nothing in this
            // class keeps them ordered or derives them from Volatility.
            return this.GetValue<double>(() => VolatilityHigh);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => VolatilityHigh, value);
        }
    }

    /// <summary>
    /// 波动下轨
    /// </summary>
    public double VolatilityLow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<double>(() => VolatilityLow);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => VolatilityLow, value);
        }
    }

    /// <summary>
    /// LLT值
    /// </summary>
    public double LLT
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<double>(() => LLT);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => LLT, value);
        }
    }

    /// <summary>
    /// 波动率
    /// </summary>
    public double Volatility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<double>(() => Volatility);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => Volatility, value);
        }
    }

    /// <summary>
    /// 5分钟波动
    /// </summary>
    public decimal FiveMinutesVolatility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // The three window volatilities are decimal while the other values are double, so
            // GetValue is called with decimal here. Combining these with the double properties in
            // arithmetic needs an explicit conversion.
            return this.GetValue<decimal>(() => FiveMinutesVolatility);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => FiveMinutesVolatility, value);
        }
    }

    /// <summary>
    /// 10分钟波动
    /// </summary>
    public decimal TenMinutesVolatility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<decimal>(() => TenMinutesVolatility);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => TenMinutesVolatility, value);
        }
    }

    /// <summary>
    /// 15分钟波动
    /// </summary>
    public decimal FifteenMinutesVolatility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<decimal>(() => FifteenMinutesVolatility);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => FifteenMinutesVolatility, value);
        }
    }
}
