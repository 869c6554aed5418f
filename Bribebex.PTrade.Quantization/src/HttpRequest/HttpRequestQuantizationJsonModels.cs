/*
 * Plain data classes for quantization service responses, with lowercase property names matching
 * the JSON keys they carry. Strategy fields are all text, while entrust rows use nullable decimals
 * for prices and amounts. Each list wrapper pairs one page of rows with a total page count.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class QuantizationStrategyInfo
    {
        /// <summary>
        /// Has no initializer, so it stays null until assigned; callers must check for null before
        /// iterating.
        /// </summary>
        public List<QuantizationStrategy> custom_strategy_list { get; set; }
    }

    public class QuantizationStrategy
    {
        /// <summary>
        /// Flags, times and limits are all kept as strings here, so callers parse or compare their
        /// text themselves.
        /// </summary>
        public string is_encryption { get; set; }

        public string price_impact { get; set; }

        public string update_time { get; set; }

        public string benchmark { get; set; }

        public string id { get; set; }

        public string volume_limit { get; set; }

        public string business_mode { get; set; }

        public string frequency { get; set; }

        public string time { get; set; }

        public string name { get; set; }

        public string business_type { get; set; }
    }

    /// <summary>
    /// 双子座升级配置信息
    /// </summary>
    public class UpLoadStrategySettingInfo
    {

        /// <summary>
        /// The two limits are ints, while the forbidden-time limit and datetime stay as strings.
        /// </summary>
        public int update_file_limit { get; set;}
        public string datetime { get; set; }
        public string update_forbidden_time_limit { get; set; }
        public int update_file_num_limit { get; set; }

    }


    public class QuantizationTradeEntrustInfos
    {

        public List<QuantizationTradeEntrustInfo> transaction { get; set; }

        /// <summary>
        /// An int, so it reads 0 when never set.
        /// </summary>
        public int totalpage { get; set; }


    }

    public class QuantizationTradeEntrustInfo
    {

        public string id { get; set; }
        public string date { get; set; }
        public string stock { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Nullable so a missing price or amount stays null rather than becoming 0.
        /// </summary>
        public decimal? price { get; set; }
        public decimal? entrust_price { get; set; }
        public decimal? business_price { get; set; }
        /// <summary>
        /// share is text while the money fields are decimals.
        /// </summary>
        public string share { get; set; }
        public decimal? business_amount { get; set; }
        public string status { get; set; }
    }

    public class QuantizationTradeFutureEntrustInfos
    {
        /// <summary>
        /// Same shape as the stock list: one page of rows plus the total page count.
        /// </summary>
        public List<QuantizationTradeFutureEntrustInfo> transaction { get; set; }

        public int totalpage { get; set; }
    }
}
