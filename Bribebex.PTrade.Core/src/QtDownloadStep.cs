/*
 * Stages of the data download. The enum lists None, then an in-progress and a finished value for
 * each of K-line, base, pre-market trend and finance data, then Cancel and Complete. Values are
 * numbered implicitly by declaration order, so inserting a member shifts every later value.
 */
using System.ComponentModel;

namespace Bribebex.PTrade.Core {
    /// <summary>
    /// 资料数据下载相关阶段
    /// </summary>
    public enum QtDownloadStep {
        [Description("未启动")]
        None,
        [Description("行情下载中")]
        DownloadingKline,
        [Description("行情下载完成")]
        DownloadedKline,

        [Description("基础下载中")]
        DownloadingBase,
        [Description("基础下载完成")]
        DownloadedBase,

        [Description("盘前下载中")]
        DownloadingTrend,
        [Description("盘前下载完成")]
        DownloadedTrend,

        [Description("财务下载中")]
        DownloadingFinance,
        [Description("财务下载完成")]
        DownloadedFinance,

        [Description("取消")]
        Cancel,

        [Description("完成")]
        Complete,
    }
}
