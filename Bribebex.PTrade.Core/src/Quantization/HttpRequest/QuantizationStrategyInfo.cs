using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 量化策略列表类
    /// </summary>
    public class QuantizationStrategyInfo
    {
        /// <summary>
        /// 策略类型列表
        /// </summary>
        public List<QuantizationStrategy> custom_strategy_list { get; set; }
    }

    /// <summary>
    /// 量化策略类
    /// </summary>
    public class QuantizationStrategy
    {
        /// <summary>
        /// 策略加密
        /// </summary>
        public string is_encryption { get; set; }

        /// <summary>
        /// 价格冲击
        /// </summary>
        public string price_impact { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string update_time { get; set; }

        /// <summary>
        /// 基准标的池
        /// </summary>
        public string benchmark { get; set; }

        /// <summary>
        /// 策略ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 交易量（手）
        /// </summary>
        public string volume_limit { get; set; }

        /// <summary>
        /// 运行方式
        /// </summary>
        public string business_mode { get; set; }

        /// <summary>
        /// 回测周期
        /// </summary>
        public string frequency { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string time { get; set; }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 策略类型
        /// </summary>
        public string business_type { get; set; }
    }

    /// <summary>
    /// 量化上传策略限制设置类
    /// </summary>
    public class UpLoadStrategySettingInfo
    {
        /// <summary>
        /// 策略上传文件大小限制
        /// </summary>
        public int update_file_limit { get; set; }

        /// <summary>
        /// 服务器同步时间
        /// </summary>
        public string datetime { get; set; }

        /// <summary>
        /// 策略上传文件最近修改时间与上传时间间隔的设置
        /// </summary>
        public string update_forbidden_time_limit { get; set; }

        /// <summary>
        /// 文件夹里的文件数目限制
        /// </summary>
        public int update_file_num_limit { get; set; }
    }
}
