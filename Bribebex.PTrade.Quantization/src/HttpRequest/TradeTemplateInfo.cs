/*
 * Groups the sections of a trade template: stock and common strategy lists, custom, factor and
 * exchange-factor settings, zalbelix_bs_params, wizard factor initial values, RSI stock lists and
 * parameters, and a black list of stocks. Each member is a settable reference property, so any
 * section not filled in stays null.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class TradeTemplateInfo
    {
        public List<ZALBELIXTradeStockInfo> zalbelix_trade_stock_list { get; set; }
        public List<ZALBELIXCommonStrategyInfo> zalbelix_common_strategy_list { get; set; }
        /// <summary>
        /// Uses the same type as the items of zalbelix_factor_params below.
        /// </summary>
        public ZALBELIXStrategyAndFactorInfo zalbelix_common_custom_factor { get; set; }
        public ZALBELIXTradeBSParamsInfo zalbelix_bs_params { get; set; }
        public List<ZALBELIXStrategyAndFactorInfo> zalbelix_factor_params { get; set; }
        public List<ZALBELIXKeyValueInfo> zalbelix_common_exchange_factor { get; set; }
        public List<ZALBELIXWizardFactorInit> zalbelix_wizard_factor_init { get; set; }
        /// <summary>
        /// Single-object counterpart of the zalbelix_common_exchange_factor list above. Both properties
        /// sit on the same template.
        /// </summary>
        public ZALBELIXExchangeFactorInfo zalbelix_common_exchange_factor_v1 { get; set; }
        public List<string> rsi_stock_list { get; set; }
        public List<string> black_stock_list { get; set; }
        public List<RSIStockParams> rsi_stock_params { get; set; }
        public List<RSITradeParams> rsi_trade_params { get; set; }
    }
}
