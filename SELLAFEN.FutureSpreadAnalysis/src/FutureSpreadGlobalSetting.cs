using System.Runtime.CompilerServices;
namespace SELLAFEN.FutureSpreadAnalysis;

/// <summary>
/// 期指分析窗口全局设置编辑器类.
/// </summary>
public class FutureSpreadGlobalSetting : Editor
{
    /// <summary>
    /// 获取或设置 指数MA值.
    /// </summary>
    public double Average { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

    /// <summary>
    /// 获取或设置 分析周期.
    /// </summary>
    public double Volatility { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

    /// <summary>
    /// 获取或设置 波动带宽.
    /// </summary>
    public double VolatilityBandwidth { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

    /// <summary>
    /// 初始化 FutureSpreadGlobalSetting 类的新实例.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FutureSpreadGlobalSetting()
    {
        // Defaults: a moving average of 10, an analysis period of 40 and a band width of 1.35.
        // Volatility holds the period, not a volatility value.
        Average = 10.0;
        Volatility = 40.0;
        VolatilityBandwidth = 1.35;
    }
}
