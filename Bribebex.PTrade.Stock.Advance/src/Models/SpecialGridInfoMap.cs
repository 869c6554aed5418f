/*
 * Tells CsvHelper how SpecialGridInfo members map to Chinese-headed CSV columns, both for reading
 * and for writing. Enum columns go through a generic converter built on EnumHelper. The three flag
 * columns store 是 (yes) and 否 (no) rather than true and false.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using System;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class SpecialGridInfoMap : ClassMap<SpecialGridInfo>
    {
        public SpecialGridInfoMap()
        {
            // Columns are matched by these header texts, not by their position in the file.
            Map(m => m.TradeCode).Name("证券代码");
            Map(m => m.TradeName).Name("证券名称");
            Map(m => m.ExchangeType).Name("市场名称");
            Map(m => m.BasePrice).Name("基准价格");
            Map(m => m.ChangeType).Name("变化类型").TypeConverter<EnumConverter<MonitorChangeType>>();
            Map(m => m.ChangePriceOrPct).Name("变化价格或百分比");
            Map(m => m.EntrustAmount).Name("委托数量");
            Map(m => m.BuyMode).Name("买入方式").TypeConverter<EnumConverter<BuyModeType>>();
            Map(m => m.SellMode).Name("卖出方式").TypeConverter<EnumConverter<SellModeType>>();
            Map(m => m.IsStopAutoWithdraw).Name("自动撤单").TypeConverter<BooleanConverter>();
            Map(m => m.IsAutoUpdateBasePrice).Name("自动更新基准价").TypeConverter<BooleanConverter>();
            Map(m => m.IsAuctionEntrust).Name("竞价时间委托").TypeConverter<BooleanConverter>();
        }

        private class EnumConverter<T> : DefaultTypeConverter
        {
            /// <summary>
            /// Returns null instead of throwing when EnumHelper.TryParse rejects the text.
            /// </summary>
            public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
            {
                T result = default(T);
                if (EnumHelper.TryParse(text, out result))
                {
                    return result;
                }
                return null;
            }

            public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
            {
                // Writes the description text, so a file written by this map reads back only if
                // TryParse accepts that same text.
                return EnumHelper.GetDescription((Enum)value);
            }
        }

        /// <summary>
        /// This nested type hides CsvHelper's own BooleanConverter inside this class, so the
        /// TypeConverter&lt;BooleanConverter&gt; calls above use this one.
        /// </summary>
        private class BooleanConverter : DefaultTypeConverter
        {
            public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
            {
                if (string.IsNullOrEmpty(text))
                    return false;
                // Exact match only: "是 " with a trailing space, or any other word, reads as false.
                return text == "是";
            }

            public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
            {
                if (!((bool)value))
                    return "否";
                return "是";
            }
        }
    }
}
