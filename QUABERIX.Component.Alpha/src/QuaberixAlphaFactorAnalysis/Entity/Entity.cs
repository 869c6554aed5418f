/*
 * Provides two Newtonsoft.Json converters that round float tokens while reading, a message wrapper
 * pairing an operation type with an untyped payload, and two WPF view models for stock-pool
 * category trees and style-factor choices. The converters are attached per property through
 * JsonConverter attributes, as the IC models do, and write values back unchanged, so rounding
 * happens only when JSON is read. The view models derive from ViewModelBase and keep some
 * properties in its GetValue/SetValue store.
 */
using QUABERIX.Component.Alpha.Common.Enums;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    /// <summary>
    /// 保留两位小数
    /// </summary>
    public class ApiPrecisionConverter : JsonConverter
    {
        /// <summary>
        /// Accepts every type, so where it applies is decided by where it is attached, here through
        /// property attributes.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writing passes the value through unrounded; a null becomes a JSON null.
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteValue(value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // Only Float tokens are rounded; an Integer, String or Null token falls through, and
            // the converter yields null instead of a number, so a value such as 5 written without
            // a decimal point does not come back as 5.
            if (reader.TokenType.Equals(JsonToken.Float))
            {
                var value = Convert.ToSingle(reader.Value);
                // NaN is returned before rounding; infinities are not caught here and pass through
                // Math.Round unchanged.
                if (float.IsNaN(value))
                {
                    return value;
                }

                // Rounds the float widened to double, midpoints away from zero, then narrows back:
                // -0.4567 becomes -0.46, stored as the nearest float to it.
                return Convert.ToSingle(Math.Round(value, 2, MidpointRounding.AwayFromZero));
            }

            return null;
        }
    }
    /// <summary>
    /// 保留三位小数
    /// </summary>
    public class ApiPrecisionConverter3 : JsonConverter
    {
        /// <summary>
        /// Same as ApiPrecisionConverter except ReadJson keeps three decimals, so -0.4567 reads as
        /// -0.457.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteValue(value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            if (reader.TokenType.Equals(JsonToken.Float))
            {
                var value = Convert.ToSingle(reader.Value);
                if (float.IsNaN(value))
                {
                    return value;
                }

                return Convert.ToSingle(Math.Round(value, 3, MidpointRounding.AwayFromZero));
            }

            return null;
        }
    }

    /// <summary>
    /// 操作API消息对象
    /// </summary>
    public class FactorAnalysisMessageObject
    {
        /// <summary>
        /// 操作类型
        /// <remarks>标识操作API的类型</remarks>
        /// </summary>
        public FactorAnalysisOperationType OperationType { get; set; }
        /// <summary>
        /// 消息对象
        /// </summary>
        public object Message { get; set; }
    }

    /// <summary>
    /// Only IsExpanded and IsSelected go through the base class store; the other properties are
    /// plain auto-properties, and Children starts empty so a leaf node has an empty list rather
    /// than null.
    /// </summary>
    public class StockPoolCategoryModel: ViewModelBase
    {
        /// <summary>
        /// 父级分类
        /// </summary>
        public string ParentCategory { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 分类
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// 分类类型
        /// </summary>
        public string CategoryType { get; set; }
        /// <summary>
        /// 分类子类型
        /// </summary>
        public string CategorySubType { get; set; }
        /// <summary>
        /// IsExpanded
        /// </summary>
        public bool IsExpanded
        {
            get { return GetValue<bool>(() => IsExpanded); }
            set { SetValue(() => IsExpanded, value); }
        }
        /// <summary>
        /// IsSelected
        /// </summary>
        public bool IsSelected
        {
            get { return GetValue<bool>(() => IsSelected); }
            set { SetValue(() => IsSelected, value); }
        }
        /// <summary>
        /// Children
        /// </summary>
        public List<StockPoolCategoryModel> Children { get; set; } = new List<StockPoolCategoryModel>();
    }

    public class StyleFactorModel : ViewModelBase
    {
        public StyleFactorModel()
        {
            // New instances start enabled, so disabling a factor needs an explicit IsEnabled =
            // false.
            IsEnabled = true;
        }
        public string Name
        {
            get { return GetValue<string>(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public string ID
        {
            get { return GetValue<string>(() => ID); }
            set { SetValue(() => ID, value); }
        }
        public bool IsEnabled
        {
            get { return GetValue<bool>(() => IsEnabled); }
            set { SetValue(() => IsEnabled, value); }
        }
        public bool IsChecked
        {
            get { return GetValue<bool>(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        /// <summary>
        /// 所属公司ID
        /// </summary>
        public string CompanyID
        {
            get { return GetValue<string>(() => CompanyID); }
            set { SetValue(() => CompanyID, value); }
        }
        /// <summary>
        /// 数据来源
        /// </summary>
        public string DataBelong
        {
            get { return GetValue<string>(() => DataBelong); }
            set { SetValue(() => DataBelong, value); }
        }
    }
}
