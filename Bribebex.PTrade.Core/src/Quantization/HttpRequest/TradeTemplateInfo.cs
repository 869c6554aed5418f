using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 量化交易模板策略类
    /// </summary>
    public class TradeTemplateInfo
    {
        /// <summary>
        /// 固判交易股票编码
        /// </summary>
        public List<ZALBELIXTradeStockInfo> zalbelix_trade_stock_list { get; set; }

        /// <summary>
        /// 择时策略参数
        /// </summary>
        public List<ZALBELIXCommonStrategyInfo> zalbelix_common_strategy_list { get; set; }

        /// <summary>
        /// 择时因子及参数初始默认值
        /// </summary>
        public ZALBELIXStrategyAndFactorInfo zalbelix_common_custom_factor { get; set; }

        /// <summary>
        /// 策略下单条件
        /// </summary>
        public ZALBELIXTradeBSParamsInfo zalbelix_bs_params { get; set; }

        /// <summary>
        /// 现价交易参数
        /// </summary>
        public List<ZALBELIXStrategyAndFactorInfo> zalbelix_factor_params { get; set; }

        /// <summary>
        /// 交易所交易参数类
        /// </summary>
        public List<ZALBELIXKeyValueInfo> zalbelix_common_exchange_factor { get; set; }

        /// <summary>
        /// 向导参数
        /// </summary>
        public List<ZALBELIXWizardFactorInit> zalbelix_wizard_factor_init { get; set; }

        /// <summary>
        /// RSI交易所交易参数类
        /// </summary>
        public ZALBELIXExchangeFactorInfo zalbelix_common_exchange_factor_v1 { get; set; }

        /// <summary>
        /// RSI选股列表类
        /// </summary>
        public List<string> rsi_stock_list { get; set; }

        /// <summary>
        /// RSI股票黑名单类
        /// </summary>
        public List<string> black_stock_list { get; set; }

        /// <summary>
        /// RSI选股策略类
        /// </summary>
        public List<RSIStockParams> rsi_stock_params { get; set; }

        /// <summary>
        /// RSI交易策略类
        /// </summary>
        public List<RSITradeParams> rsi_trade_params { get; set; }
    }
    /// <summary>
    /// 交易模板策略类ID
    /// </summary>
    public class TradeTemplateIdInfo
    {
        /// <summary>
        /// 交易模板策略类ID
        /// </summary>
        public string strategy_id { get; set; }
    }

    /// <summary>
    /// 交易模板策略类ID
    /// </summary>
    public class TradeTemplateStatusInfo
    {
        /// <summary>
        /// 应用模板交易ID
        /// </summary>
        public string trade_id { get; set; }

        /// <summary>
        /// 应用模板交易状态
        /// </summary>
        public string trade_status { get; set; }

        /// <summary>
        /// 应用模板交易名称
        /// </summary>
        public string trade_name { get; set; }
    }
}
