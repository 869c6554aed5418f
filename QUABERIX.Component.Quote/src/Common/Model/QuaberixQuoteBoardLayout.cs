using System.Collections.Generic;

namespace QUABERIX.Component.Quote.Common.Model
{
    /// <summary>市场类别，如 Option、一个板块类别名。与字符串可互相转换。</summary>
    public class MarketCategoryType
    {
        public static readonly MarketCategoryType Option = new MarketCategoryType { Type = "Option" };

        public string Type { get; set; }

        public static explicit operator MarketCategoryType(string type)
        {
            return type == null ? null : new MarketCategoryType { Type = type };
        }

        public static explicit operator string(MarketCategoryType category)
        {
            return category == null ? null : category.Type;
        }

        public override string ToString()
        {
            return Type;
        }
    }

    /// <summary>报价表的一列：字段名（QuoteSnapshot 的属性）与列头。</summary>
    public class QuaberixQuoteBoardLayoutField
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public double Width { get; set; }
    }

    /// <summary>一个市场类别的报价表列布局。</summary>
    public class QuaberixQuoteBoardLayout
    {
        public QuaberixQuoteBoardLayout()
        {
            Fields = new List<QuaberixQuoteBoardLayoutField>();
        }

        public MarketCategoryType Category { get; set; }
        public List<QuaberixQuoteBoardLayoutField> Fields { get; set; }
    }
}
