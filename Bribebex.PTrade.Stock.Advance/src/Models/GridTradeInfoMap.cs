/*
 * Maps GridTradeInfoProxy properties to CSV columns with Chinese headers, so grid-trading settings
 * can be read from and written to a CSV file with CsvHelper. When a field is empty, most numeric
 * columns fall back to values ConfigHelper.Read returns from section GridTradeInfo. Enum, exchange
 * and on/off columns instead go through the three nested converters, which parse the cell text.
 * The enum and on/off converters fall back to that same section, keyed by the property name. Every
 * Default argument is evaluated once, when the map is constructed, so later config changes only
 * reach a new map instance.
 */
using System;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.PTrade.Stock.Advance.Models.Enums;
namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Registering this map on a CsvReader or CsvWriter makes it control both header names and
    /// value conversion for GridTradeInfoProxy rows.
    /// </summary>
    public class GridTradeInfoMap : ClassMap<GridTradeInfoProxy>
    {
        /// <summary>
        /// Each Map call binds one property to the header given by Name, and the header text must
        /// match the file exactly for reading to find the column.
        /// </summary>
        public GridTradeInfoMap()
        {
            // Columns with a TypeConverter get no Default, because an empty cell is handled inside
            // the converter itself.
            this.Map((GridTradeInfoProxy a) => a.AssetProp, useExistingMap: true).Name("资产属性").TypeConverter<GridTradeInfoMap.EnumConverter<AssetProp>>();
            this.Map((GridTradeInfoProxy a) => a.TradeCode, useExistingMap: true).Name("交易代码");
            // Exchange cells hold a display name that ExchangeTypeConverter turns into a
            // dictionary key, and turns back into a name on write.
            this.Map((GridTradeInfoProxy a) => a.ExchangeType, useExistingMap: true).Name("交易市场").TypeConverter<GridTradeInfoMap.ExchangeTypeConverter>();
            // CsvHelper uses Default when the field is empty, so a blank cell here takes the
            // configured InitPrice rather than failing to parse.
            this.Map((GridTradeInfoProxy a) => a.InitPrice, useExistingMap: true).Name("网格初始价").Default(ConfigHelper.Read<double>("GridTradeInfo", "InitPrice", true));
            this.Map((GridTradeInfoProxy a) => a.UpLimitPrice, useExistingMap: true).Name("网格上限").Default(ConfigHelper.Read<double>("GridTradeInfo", "UpLimitPrice", true));
            this.Map((GridTradeInfoProxy a) => a.DownLimitPrice, useExistingMap: true).Name("网格下限").Default(ConfigHelper.Read<double>("GridTradeInfo", "DownLimitPrice", true));
            this.Map((GridTradeInfoProxy a) => a.GridValueType, useExistingMap: true).Name("网格取值").TypeConverter<GridTradeInfoMap.EnumConverter<GridValueType>>();
            // TradeCode, above, and GridValue have no Default, so a blank cell goes through
            // CsvHelper's normal conversion for the property type.
            this.Map((GridTradeInfoProxy a) => a.GridValue, useExistingMap: true).Name("网格均值");
            this.Map((GridTradeInfoProxy a) => a.OrderAmountMode, useExistingMap: true).Name("下单数取值").TypeConverter<GridTradeInfoMap.EnumConverter<OrderAmountMode>>();
            this.Map((GridTradeInfoProxy a) => a.OrderAmountValue, useExistingMap: true).Name("下单数值").Default(ConfigHelper.Read<int>("GridTradeInfo", "OrderAmountValue", true));
            this.Map((GridTradeInfoProxy a) => a.OrderAmountStrategy, useExistingMap: true).Name("下单数策略").TypeConverter<GridTradeInfoMap.EnumConverter<OrderAmountStrategy>>();
            this.Map((GridTradeInfoProxy a) => a.OrderAmountFactor, useExistingMap: true).Name("下单数策略系数").Default(ConfigHelper.Read<double>("GridTradeInfo", "OrderAmountFactor", true));
            this.Map((GridTradeInfoProxy a) => a.OrderMode, useExistingMap: true).Name("下单方式").TypeConverter<GridTradeInfoMap.EnumConverter<OrderMode>>();
            this.Map((GridTradeInfoProxy a) => a.OrderGridCount, useExistingMap: true).Name("单次下单档数").Default(ConfigHelper.Read<int>("GridTradeInfo", "OrderGridCount", true));
            // Read<int?> allows the fallback itself to be null, so an empty cell can leave
            // SlippageLimit unset.
            this.Map((GridTradeInfoProxy a) => a.SlippageLimit, useExistingMap: true).Name("滑点限制").Default(ConfigHelper.Read<int?>("GridTradeInfo", "SlippageLimit", true));
            this.Map((GridTradeInfoProxy a) => a.StartMode, useExistingMap: true).Name("下单起始模式").TypeConverter<GridTradeInfoMap.EnumConverter<StartMode>>();
            this.Map((GridTradeInfoProxy a) => a.BuyHandicap, useExistingMap: true).Name("买入盘口").TypeConverter<GridTradeInfoMap.EnumConverter<Handicap>>();
            this.Map((GridTradeInfoProxy a) => a.BuyHandicapOffset, useExistingMap: true).Name("买入盘口偏移").Default(ConfigHelper.Read<int>("GridTradeInfo", "BuyHandicapOffset", true));
            this.Map((GridTradeInfoProxy a) => a.SellHandicap, useExistingMap: true).Name("卖出盘口").TypeConverter<GridTradeInfoMap.EnumConverter<Handicap>>();
            this.Map((GridTradeInfoProxy a) => a.SellHandicapOffset, useExistingMap: true).Name("卖出盘口偏移").Default(ConfigHelper.Read<int>("GridTradeInfo", "SellHandicapOffset", true));
            this.Map((GridTradeInfoProxy a) => a.BuyTurn, useExistingMap: true).Name("买入轮次").Default(ConfigHelper.Read<decimal>("GridTradeInfo", "BuyTurn", true));
            this.Map((GridTradeInfoProxy a) => a.SellTurn, useExistingMap: true).Name("卖出轮次").Default(ConfigHelper.Read<decimal>("GridTradeInfo", "SellTurn", true));
            this.Map((GridTradeInfoProxy a) => a.CreditTradeDirection, useExistingMap: true).Name("融资融券交易方向").TypeConverter<GridTradeInfoMap.EnumConverter<CreditTradeDirection>>();
            // This overload passes an explicit fallback, today's date as an eight-digit yyyyMMdd
            // integer, captured at construction time rather than per row.
            this.Map((GridTradeInfoProxy a) => a.BeginDate, useExistingMap: true).Name("业务起始日期").Default(ConfigHelper.Read<int>("GridTradeInfo", "BeginDate", int.Parse(DateTime.Now.ToString("yyyyMMdd")), true));
            this.Map((GridTradeInfoProxy a) => a.EndDate, useExistingMap: true).Name("业务截止日期").Default(ConfigHelper.Read<int>("GridTradeInfo", "EndDate", 29991231, true));
            this.Map((GridTradeInfoProxy a) => a.BeginTime, useExistingMap: true).Name("业务起始时间").Default(ConfigHelper.Read<int>("GridTradeInfo", "BeginTime", 93000, true));
            this.Map((GridTradeInfoProxy a) => a.EndTime, useExistingMap: true).Name("业务截止时间").Default(ConfigHelper.Read<int>("GridTradeInfo", "EndTime", 150000, true));
            this.Map((GridTradeInfoProxy a) => a.MinHoldAmount, useExistingMap: true).Name("最小持仓数量").Default(ConfigHelper.Read<int?>("GridTradeInfo", "MinHoldAmount", true));
            this.Map((GridTradeInfoProxy a) => a.MaxHoldAmount, useExistingMap: true).Name("最大持仓数量").Default(ConfigHelper.Read<int?>("GridTradeInfo", "MaxHoldAmount", true));
            this.Map((GridTradeInfoProxy a) => a.MinHoldBalance, useExistingMap: true).Name("保留金额").Default(ConfigHelper.Read<double?>("GridTradeInfo", "MinHoldBalance", true));
            this.Map((GridTradeInfoProxy a) => a.MaxHoldBalance, useExistingMap: true).Name("最大持仓市值").Default(ConfigHelper.Read<double?>("GridTradeInfo", "MaxHoldBalance", true));
            this.Map((GridTradeInfoProxy a) => a.PriceCage, useExistingMap: true).Name("价格笼子").Default(ConfigHelper.Read<double?>("GridTradeInfo", "PriceCage", true));
            // The five switch columns below share SwitchConverter, which reads and writes only the
            // two literal labels it checks for.
            this.Map((GridTradeInfoProxy a) => a.AutoWithdraw, useExistingMap: true).Name("成交自动撤单").TypeConverter<GridTradeInfoMap.SwitchConverter>();
            this.Map((GridTradeInfoProxy a) => a.ContinousTrade, useExistingMap: true).Name("连续成交").TypeConverter<GridTradeInfoMap.SwitchConverter>();
            this.Map((GridTradeInfoProxy a) => a.CoverFlag, useExistingMap: true).Name("自动平仓").TypeConverter<GridTradeInfoMap.SwitchConverter>();
            this.Map((GridTradeInfoProxy a) => a.SleepWhenDR, useExistingMap: true).Name("异常时停止").TypeConverter<GridTradeInfoMap.SwitchConverter>();
            this.Map((GridTradeInfoProxy a) => a.OnlyAutoWithdrawBuy, useExistingMap: true).Name("仅停止买入").TypeConverter<GridTradeInfoMap.SwitchConverter>();
        }

        /// <summary>
        /// The text is parsed with EnumHelper, and anything it rejects is replaced by the
        /// configured value for the mapped member.
        /// </summary>
        private class EnumConverter<TEnum> : DefaultTypeConverter
        {
            public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
            {
                // TryParse overwrites this with the parsed value on success, and the initial
                // default is never returned.
                TEnum enumItem = default(TEnum);
                if (EnumHelper.TryParse<TEnum>(text, out enumItem))
                {
                    return enumItem;
                }
                // The config key is the property name, so a bad or empty 下单方式 cell reads key
                // OrderMode, and renaming a property changes which setting is used.
                return ConfigHelper.Read<TEnum>("GridTradeInfo", memberMapData.Member.Name, true);
            }

            public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
            {
                // Writing emits the enum's description text via EnumHelper rather than its
                // identifier.
                return EnumHelper.GetDescription((Enum)value);
            }
        }

        /// <summary>
        /// Converts between exchange display names and the keys of system dictionary 1301.
        /// </summary>
        private class ExchangeTypeConverter : DefaultTypeConverter
        {
            public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
            {
                // The lookup matches the cell text against dictionary 1301, and a non-null item
                // supplies its Key as the stored value.
                var c = SystemDictionaryHelper.GetDictionaryItem(1301, text);
                if (c == null)
                {
                    // Unknown or empty text becomes an empty string instead of throwing, so the
                    // row still loads with no exchange set.
                    return "";
                }
                return c.Key;
            }

            public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
            {
                // The reverse direction asks the same dictionary for the display name of the
                // stored key.
                return SystemDictionaryHelper.GetDictionaryItemName<object>(1301, value);
            }
        }


        /// <summary>
        /// Parses on/off cells into bool values.
        /// </summary>
        private class SwitchConverter : DefaultTypeConverter
        {
            public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
            {
                // Only a null or empty cell falls back to config, again keyed by the property
                // name, for example AutoWithdraw.
                if (string.IsNullOrEmpty(text))
                {
                    return ConfigHelper.Read<bool>("GridTradeInfo", memberMapData.Member.Name, true);
                }
                // Matching is exact, so only "开启" yields true, while "关闭", a typo or the value
                // with surrounding spaces all yield false.
                return text == "开启";
            }

            public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
            {
                // Writing produces "关闭" for false and "开启" for true, the pair that reading
                // accepts.
                if (!(bool)value)
                {
                    return "关闭";
                }
                return "开启";
            }
        }
    }
}
