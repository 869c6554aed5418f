using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 量化自动下载进度插件数据模型
    /// </summary>
    public class QuantizationAutoDownloadPram : BindableBase
    {
        /// <summary>
        /// 启用自动定时下载
        /// </summary>
        public bool IsEnableDownload
        {
            get
            {
                return GetValue(() => IsEnableDownload);

            }
            set
            {
                SetValue(() => IsEnableDownload, value);
            }
        }

        /// <summary>
        /// 自动下载时间
        /// </summary>
        public string AutoDownloadTime
        {
            // The time is kept as a string and its format is not checked here.
            get
            {
                return GetValue(() => AutoDownloadTime);

            }
            set
            {
                SetValue(() => AutoDownloadTime, value);
            }
        }
    }

    /// <summary>
    /// A selectable K-line period. KlineKey identifies the period and KlineName is the text shown
    /// to the user.
    /// </summary>
    public class QuantizationKlineType : BindableBase
    {
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public string KlineKey
        {
            get { return GetValue(() => KlineKey); }
            set { SetValue(() => KlineKey, value); }
        }

        public string KlineName
        {
            get { return GetValue(() => KlineName); }
            set { SetValue(() => KlineName, value); }
        }
    }

    /// <summary>
    /// A selectable instrument, identified by the MarketCode and ProdCode pair. This is the same
    /// pair QuoteCenter uses as its key.
    /// </summary>
    public class QuantizationVarietyInfo : BindableBase
    {
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public string ProdCode
        {
            get { return GetValue(() => ProdCode); }
            set { SetValue(() => ProdCode, value); }
        }

        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }
    }

    /// <summary>
    /// Reply from the local service. When a key is missing from the JSON, Newtonsoft leaves the
    /// property at its default, so PythonVersionList can be null.
    /// </summary>
    public class QuantizationPythonVersion
    {
        public QuantizationPythonVersion()
        {
        }

        /// <summary>
        /// 错误码
        /// </summary>
        [Newtonsoft.Json.JsonProperty("error_no")]
        public int ErrorNo { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("error_info")]
        public string ErrorInfo { get; set; }

        /// <summary>
        /// 当前python版本
        /// </summary>
        [Newtonsoft.Json.JsonProperty("current_python_version")]
        public string PythonVersion { get; set; }

        /// <summary>
        /// 本地支持的python版本列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("all_python_versions")]
        public List<string> PythonVersionList { get; set; }
    }
}
