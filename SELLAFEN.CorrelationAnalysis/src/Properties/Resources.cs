namespace SELLAFEN.CorrelationAnalysis.Properties
{
    /// <summary>
    /// 界面文字及图表画布名；画布名与 CorrelationAnalysis 中比较的名称一致
    /// </summary>
    internal class Resources
    {
        internal static string correlation_difference_c { get { return "TrackingDifferenceCanvas"; } }
        internal static string correlation_trackingerror_c { get { return "TrackingErrorCanvas"; } }
        internal static string correlation_normal_c { get { return "CointegrationMiuCanvas"; } }
        internal static string correlation_semicolon_s { get { return "；"; } }
        internal static string correlation_monitor_g_t { get { return "监控组合"; } }
        internal static string correlation_setting_t { get { return "参数设置"; } }
        internal static string correlation_setting_incorrect { get { return "开始时间不能晚于结束时间！"; } }
        internal static string correlation_setting_incorrect_message { get { return "设置"; } }
        internal static string data_calculating { get { return "正在计算..."; } }
        internal static string stock_markettype_SSHA { get { return "SSHA"; } }
        internal static string stock_markettype_SSHB { get { return "SSHB"; } }
        internal static string stock_markettype_SSE { get { return "SSE"; } }
        internal static string stock_markettype_SEHA { get { return "SEHA"; } }
        internal static string stock_markettype_SEHB { get { return "SEHB"; } }
        internal static string stock_markettype_HK { get { return "HK"; } }
        internal static string stock_markettype_HKIX { get { return "HKIX"; } }
    }
}
