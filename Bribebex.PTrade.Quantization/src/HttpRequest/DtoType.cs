using System;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    ///  交易参数列表信息
    /// </summary>
    public class ZALBELIXTradeBSParamsInfo
    {
        /// <summary>
        /// 基准亏损比例
        /// </summary>
        public decimal loss_refer_ratio { get; set; }

        /// <summary>
        /// 交易亏损比例
        /// </summary>
        public decimal loss_trade_ratio { get; set; }

        /// <summary>
        /// 资金使用比例
        /// </summary>
        public decimal capital_use_ratio { get; set; }

        /// <summary>
        /// 买入基准比例
        /// </summary>
        public decimal buy_refer_ratio { get; set; }

        /// <summary>
        /// 买入基准比例下限
        /// </summary>
        public decimal buy_refer_ratio_low { get; set; }

        /// <summary>
        /// 买入基准比例上限
        /// </summary>
        public decimal buy_refer_ratio_high { get; set; }

        /// <summary>
        /// 盈利基准比例
        /// </summary>
        public decimal profit_refer_ratio { get; set; }

        /// <summary>
        /// 盈利交易比例
        /// </summary>
        public decimal profit_trade_ratio { get; set; }

        /// <summary>
        /// 交易资金
        /// </summary>
        public decimal capital_of_transaction { get; set; }

        /// <summary>
        /// 最大持股数
        /// </summary>
        public int max_position { get; set; }

        /// <summary>
        /// 单股资金
        /// </summary>
        public decimal capital_of_per_share { get; set; }

        /// <summary>
        /// IPO开启 1是 0否
        /// </summary>
        public int IPO_flag { get; set; }

        /// <summary>
        /// 逆回购开启 1是 0否
        /// </summary>
        public int RR_flag { get; set; }

        /// <summary>
        /// 买入策略执行时间
        /// </summary>
        public String buy_time { get; set; }

        /// <summary>
        /// 卖出策略执行时间
        /// </summary>
        public String sell_time { get; set; }

        /// <summary>
        /// 定时交易任务时间
        /// </summary>
        public String trade_time { get; set; }
    }


    /// <summary>
    /// 因子交易日期限制信息
    /// </summary>
    public class ZALBELIXExchangeFactorInfo
    {
        /// <summary>
        /// No value convention is documented for these int filters, unlike IPO_flag and RR_flag,
        /// which use 1 for on and 0 for off. Nothing in this class limits their range.
        /// </summary>
        public int A_S { get; set; }
        /// <summary>
        /// 上海a股
        /// </summary>
        public int SHA_S { get; set; }
        /// <summary>
        /// 深圳a股
        /// </summary>
        public int SZA_S { get; set; }
        /// <summary>
        /// 中小板
        /// </summary>
        public int ZXB { get; set; }
        /// <summary>
        /// 创业板
        /// </summary>
        public int CYB { get; set; }
        /// <summary>
        /// 上证50
        /// </summary>
        public int SZ50 { get; set; }
        /// <summary>
        /// 沪深300
        /// </summary>
        public int HS300 { get; set; }
        /// <summary>
        /// 科创板
        /// </summary>
        public int KCB { get; set; }
        public int KZZ { get; set; }
        /// <summary>
        /// Like the other filters this is a plain int with no default besides 0.
        /// </summary>
        public int ST { get; set; }
    }

    /// <summary>
    /// 参数信息
    /// </summary>
    public class ZALBELIXKeyValueInfo
    {
        /// <summary>
        /// All four members are strings, so a numeric setting travels as text in value. Its unit is
        /// kept separately in unit, not inside value.
        /// </summary>
        public String key { get; set; }
        public String name { get; set; }
        public String value { get; set; }
        public String unit { get; set; }
    }

    /// <summary>
    /// 因子保存信息
    /// </summary>
    public class ZALBELIXFactorSaveInfo
    {
        /// <summary>
        /// The field names match ZALBELIXWizardFactorInit, but every field here is a plain string,
        /// including algo_params, algo_type and selection_type.
        /// </summary>
        public String factor { get; set; }
        public String factor_main { get; set; }
        public String factor_type { get; set; }
        public String algo_params { get; set; }
        public String algo_type { get; set; }
        public String selection_type { get; set; }
    }

    /// <summary>
    /// 因子向导初始化信息
    /// </summary>
    public class ZALBELIXWizardFactorInit
    {
        /// <summary>
        /// The name and factor_type_name fields exist only in this class and are not part of
        /// ZALBELIXFactorSaveInfo.
        /// </summary>
        public String factor { get; set; }
        public String name { get; set; }
        public String factor_main { get; set; }
        public String factor_type { get; set; }
        public String factor_type_name { get; set; }
        /// <summary>
        /// Here algo_params, algo_type and selection_type are lists of key/value entries, while
        /// ZALBELIXFactorSaveInfo holds fields of the same names as single strings. These classes do
        /// not convert between the two shapes.
        /// </summary>
        public System.Collections.Generic.List<ZALBELIXKeyValueInfo> algo_params { get; set; }
        public System.Collections.Generic.List<ZALBELIXKeyValueInfo> algo_type { get; set; }
        public System.Collections.Generic.List<ZALBELIXKeyValueInfo> selection_type { get; set; }
    }
}
