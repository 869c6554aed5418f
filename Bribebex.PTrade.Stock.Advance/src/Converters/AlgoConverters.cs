/*
 * Supplies WPF binding converters, one markup extension and a JSON creation converter for the
 * algorithmic and grid trading views. Each converter is independent and keeps no state between
 * calls. Results come from the bound values, the ConverterParameter, application resources, the
 * AlgoBarDictionary singleton or enum reflection. Several multi-value converters use the parameter
 * string to choose which of several unrelated outputs to compute, so the same class serves many
 * bindings. The JSON pair reads a discriminator property first and then fills the chosen strategy
 * object from the rest of the JSON.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Core.MarkupExtensions;
using Bribebex.PBOXFAST.Infrastructure;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Markup;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.Converters
{
    /// <summary>
    /// 量价交易RadioButton属性转化器
    /// </summary>
    public class AlgoBarModBtnVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shows the bar only when values[0] is a non-zero int algorithm id and values[1] is a
        /// non-empty strategy dictionary holding that id. Any other shape, including fewer than two
        /// values, unbound values or a wrong dictionary type, gives Collapsed.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values.Length < 2)
                {
                    return Visibility.Collapsed;
                }

                var firstValue = values[0];

                var isInt = firstValue is int;
                // A boxed non-int, such as a long or a string, is not unboxed here; it is rejected
                // by the check that follows.
                int algoId = isInt ? (int)firstValue : 0;

                if (!isInt)
                    return Visibility.Collapsed;

                var strategyDic = values[1] as ConcurrentDictionary<int, AlgoStrategyInfo>;
                if (strategyDic == null)
                {
                    return Visibility.Collapsed;
                }

                if (algoId == 0 || strategyDic == null || strategyDic.Count == 0)
                {
                    return Visibility.Collapsed;
                }

                if (strategyDic.ContainsKey(algoId))
                {
                    return strategyDic[algoId].AlgoTcaStrategyClass == 5 ? Visibility.Visible : Visibility.Collapsed; //5 量价算法
                }
                return Visibility.Collapsed;


            }
            catch (Exception ex)
            {
                // Exceptions are logged and the bar is hidden, so a failing lookup never breaks
                // the binding.
                ex.LogException();
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 枚举数量类型转化器，用于展示数量相关的下拉列表
    /// </summary>
    public class AmountTypeEnumConverter : IValueConverter
    {
        /// <summary>
        /// The bound value is ignored and a fresh list is built on every call. The parameter acts
        /// only as a flag: any non-null parameter changes the display text of the Proportion item.
        /// Bindings must use the property names exactly as spelled here, DisplayMemeber included.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<object> list = new List<object>();
            if(parameter != null)
            {
                list.Add(new { ValueMember = AmountType.Proportion, DisplayMemeber = "手" });
                list.Add(new { ValueMember = AmountType.Quantity, DisplayMemeber = "股" });
            }
            else
            {
                list.Add(new { ValueMember = AmountType.Proportion, DisplayMemeber = "普" });
                list.Add(new { ValueMember = AmountType.Quantity, DisplayMemeber = "股" });
            }
            return list;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 可转债开合仓单选转换器
    /// </summary>
    public class ConvertibleArbitrageStyleConverter : InstanceMarkupExtension<ConvertibleArbitrageStyleConverter>, IMultiValueConverter
    {
        /// <summary>
        /// The ConverterParameter selects the branch and is read before any try block, so it must
        /// be set. Each branch falls back to its own default if casting or indexing fails, and an
        /// unknown parameter gives null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            if (parameter.ToString() == "IsOpenChecked")
            {
                try
                {
                    return values[0].ToString() == "0";    //OpenOrClose 0：开仓，1：平仓
                }
                catch
                {
                    return true;

                }
            }
            else if (parameter.ToString() == "AreaIsEnabled")
            {
                try
                {
                    // Enabled when values[0] is false, or when values[1] and values[2] are both
                    // true. For example, (true, true, false) gives false and (false, false, false)
                    // gives true.
                    return !(bool)values[0] || ((bool)values[1] && (bool)values[2]);

                }
                catch
                {
                    return true;
                }

            }
            else if (parameter.ToString() == "AmountBackgroundVisibility")
            {
                try
                {
                    // Visible only for the pair (true, false); any other pair, or bad input,
                    // collapses the background.
                    if ((bool)values[0] && !(bool)values[1])
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                catch
                {
                    return Visibility.Collapsed;
                }

            }

            else
            {
                return null;
            }


        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return base.ProvideValue(serviceProvider);
        }
    }

    /// <summary>
    /// 3位数整数补0转换器
    /// </summary>
    public class DecimalStringConverter : IValueConverter
    {
        /// <summary>
        /// The padding never changes the numeric value, so "5" becomes "005" and then the decimal
        /// 5. It only matters for the string that is parsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDecimal(value.ToString().PadLeft(3, '0'));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converts back to an int and left-pads it to three digits, so 7 becomes "007" and
            // 1234 stays "1234". Convert.ToInt32 rounds a non-integer decimal rather than
            // truncating it.
            return System.Convert.ToInt32(value).ToString().PadLeft(3, '0');
        }
    }

    /// <summary>
    /// 量价交易字典，根据Key转行对应的值
    /// </summary>
    public class AlgoBarDictionaryConverter : InstanceMarkupExtension<AlgoBarDictionaryConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter names which dictionary to read, and the bound value's string form is
            // the key. If the key is not present, the original value is returned unchanged, so
            // unknown codes still show their raw value.
            if (value != null)
            {
                string key = value.ToString();
                string dicName = parameter.ToString();
                var dic = AlgoBarDictionary.Instance[dicName];
                if (dic.HasItem(key))
                {
                    return dic[key].Name;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns this instance directly rather than deferring to the base, so the XAML usage
            // binds to the object the parser created.
            return this;
        }
    }

    /// <summary>
    /// 量价交易档位价格枚举转换器
    /// </summary>
    public class GearPriceEnumConverter : InstanceMarkupExtension<GearPriceEnumConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an Enum throws InvalidCastException. The text shown is whatever
            // GetDescription returns for the value.
            var enumValue = (Enum)value;

            return enumValue.GetDescription();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 枚举值转化的扩展类
    /// </summary>
    [MarkupExtensionReturnType(typeof(object[]))]
    public class GearPriceEnumExtension : MarkupExtension
    {
        private Global _Global;
        public GearPriceEnumExtension()
            : base()
        {
            // Resolved through IoC.Get as IGlobal and cast to Global; the cast throws if the
            // registered object is of another type.
            _Global = (Global)IoC.Get<IGlobal>();
        }

        public GearPriceEnumExtension(Type enumType)
            : this()
        {
            this.EnumType = enumType;
        }

        [ConstructorArgument("enumType")]
        public Type EnumType { get; set; }

        /// <summary>
        /// Builds a name-to-description map from EnumType's fields, starting at index 1, so the
        /// first field GetFields returns is left out. Every included field must have a
        /// DescriptionAttribute, or indexing [0] throws.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            if(EnumType == null)
            {
                throw new ArgumentException("事件类型不可以null");
            }

            var fieldInfos = EnumType.GetFields();


            //获取用户行情权限，
            if (QUABERIX.Core.QuaberixContext.QuoteAdapter.GetQuoteLevel("$QuoteAdapter$") == 2) //沪V5
            {
                //沪V5的六档行情比较特殊，走默认判断
                for (int i = 1; i < fieldInfos.Length; i++)
                {
                    //保存名字
                    string key = fieldInfos[i].Name;

                    //保存描述信息
                    string value = ((DescriptionAttribute[])fieldInfos[i].GetCustomAttributes(typeof(DescriptionAttribute), false))[0].Description;

                    // At quote level 2, every field after the first is added.
                    dict.Add(key, value);
                }
            }
            else
            {
                //其他情况下 直接下标循环
                for (int i = 1; i < fieldInfos.Length; i++)
                {
                    //保存名字
                    string key = fieldInfos[i].Name;

                    //保存描述信息
                    string value = ((DescriptionAttribute[])fieldInfos[i].GetCustomAttributes(typeof(DescriptionAttribute), false))[0].Description;

                    dict.Add(key, value);

                    //如果是V5六个档位档位对应的枚举项，则跳过其他V5对应的档位
                    if (i == 6 || i == 16)
                        i += 5;
                }
            }


            return dict;
        }
    }

    /// <summary>
    /// 量价交易网格，根据起始索引与当前索引返回前景色
    /// </summary>
    public class GridTradeGridForegroundConverter : IMultiValueConverter
    {
        /// <summary>
        /// Both values are parsed from their string forms. If either fails to parse, the even-row
        /// brush is returned.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var startParsed = int.TryParse(values[0].ToString(), out int StartIndex);
            var currentParsed = int.TryParse(values[1].ToString(), out int CurrentIndex);
            if (startParsed && currentParsed)
            {
                // The selected brush needs both an equal index and the StartRequestTimeBrush
                // parameter. If the indices are equal but the parameter differs, the code falls
                // through and the even brush results.
                if (StartIndex == CurrentIndex)
                    if (parameter?.ToString() == "StartRequestTimeBrush")
                        return Application.Current.Resources["GridTradeGridSelectedForegroundMaster"] as System.Windows.Media.SolidColorBrush;

                // Example: start 3, current 4 and parameter "RequestTimeBrush" give the odd-row
                // brush. The same indices with any other parameter give the even brush.
                if (StartIndex + 1 == CurrentIndex)
                    if (parameter?.ToString() == "RequestTimeBrush")
                        return Application.Current.Resources["GridTradeGridOddNumberForegroundMaster"] as System.Windows.Media.SolidColorBrush;
            }

            // The "as" cast yields null when the resource is missing or is not a SolidColorBrush.
            return Application.Current.Resources["GridTradeGridEvenNumberForegroundMaster"] as System.Windows.Media.SolidColorBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 整数型时间HHmmssfff转换为字符串HH:mm:ss
    /// </summary>
    public class IntDateTimeConverter : InstanceMarkupExtension<IntDateTimeConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Pads to nine digits so that hour values below 10 keep a leading zero, then keeps
            // only HHmmss. For example, 93015500 becomes "093015500" and then "09:30:15", and the
            // milliseconds are dropped.
            var temp = value.ToString().PadLeft(9, '0');
            return $"{temp.Substring(0, 2)}:{temp.Substring(2, 2)}:{temp.Substring(4, 2)}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 多策略下单JSON解析类型
    /// </summary>
    public abstract class JsonCreationConverter<T> : Newtonsoft.Json.JsonConverter
    {
        protected abstract T Create(Type objectType, Newtonsoft.Json.Linq.JObject jsonObject);

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// The whole JSON object is buffered so that Create can inspect properties such as the
        /// discriminator before any instance exists. Populate then copies the same JSON into that
        /// instance.
        /// </summary>
        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            var jsonObject = Newtonsoft.Json.Linq.JObject.Load(reader);

            var target = Create(objectType, jsonObject);

            serializer.Populate(jsonObject.CreateReader(), target);

            return target;
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {

        }

        /// <summary>
        /// Returning false makes the serializer use its default writing, so the empty WriteJson is
        /// not reached.
        /// </summary>
        public override bool CanWrite => false;
    }

    /// <summary>
    /// 多策略下单JSON解析类型转换器
    /// </summary>
    public class JsonStrategyConverter : JsonCreationConverter<Models.MultiStrategyTrade.IStrategy>
    {
        protected override Models.MultiStrategyTrade.IStrategy Create(Type objectType, Newtonsoft.Json.Linq.JObject jsonObject)
        {
            // Enum.Parse accepts the enum member name or its numeric string. An unknown name
            // throws ArgumentException.
            string type = jsonObject["StrategyType"].ToString();
            return MultiStrategyTradeService.GetStrategy((Models.MultiStrategyTrade.StrategyType)Enum.Parse(typeof(Models.MultiStrategyTrade.StrategyType), type));
        }
    }

    /// <summary>
    /// 港股大股东样式
    /// </summary>
    public class MajorShareholderStyleConverter : InstanceMarkupExtension<MajorShareholderStyleConverter>, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter selects which text, brush or name to return from values[0]. Every
            // branch except LimitPrice casts values[0] to bool.
            if (parameter.ToString() == "IsCheck")
            {
                if (!(bool)values[0])
                    return "请勾选标识";

                return "标识成功";
            }
            else if (parameter.ToString() == "IsCheckContent")
            {
                if (!(bool)values[0])
                    return "标识类型";

                return "备案该大股东";
            }
            else if (parameter.ToString() == "IsCheckForeground")
            {
                // Each call parses the hex color and creates new brushes rather than reusing
                // cached ones.
                SolidColorBrush selectBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#33c61b"));
                SolidColorBrush normalBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#33c61b"));
                if (!(bool)values[0])
                    return normalBrush;

                return selectBrush;
            }
            else if (parameter.ToString() == "IsCheckOppcositeForeground")
            {
                if (!(bool)values[0])
                    return "Y";

                return "本人";
            }

            else if (parameter.ToString() == "IsCheckForegroundOnPress")
            {
                SolidColorBrush selectBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#33c61b"));
                SolidColorBrush normalBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#33c61b"));
                if (!(bool)values[0])
                    return normalBrush;

                return selectBrush;
            }
            else if (parameter.ToString() == "IsCheckOpppcositeForegroundOnPress")
            {
                SolidColorBrush selectBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#33c61b"));
                SolidColorBrush normalBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#33c61b"));
                if (!(bool)values[0])
                    return normalBrush;

                return selectBrush;
            }

            else if (parameter.ToString() == "LimitPrice")
            {
                // Only a value whose string form contains "HK" gets "Min"; every other value gets
                // "PriceTick".
                if (!values[0].ToString().Contains("HK"))
                    return "PriceTick";

                return "Min";
            }

            // An unrecognised parameter returns null.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return base.ProvideValue(serviceProvider);
        }
    }
}
