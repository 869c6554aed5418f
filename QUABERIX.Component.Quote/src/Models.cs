using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ModulusFE;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// 图表类型：分时、K线的各周期，以及各处使用的其他叫法。
    /// </summary>
    public enum StockChartType
    {
        TrendChart,
        Minute,
        MINUTE,
        KLine,
        K,
        K线图,
        Day,
        DAY_K,
        Week,
        WEEK_K,
        Month,
        Year,
        OneMinute,
        FiveMinute,
        TenMinute,
        FifteenMinute,
        FiftyMinute,
        SixtyMinute,
        HOURLINE,
        MoreMinute,
        MoreHour,
        TIME_SHARING_WEEK_K,
        TIME_SHARING_MONTH_K,
        TIME_SHARING_QUARTER_K,
        TIME_SHARING_YEAR_K,
        PriceVolumeComboChart,
        VolumesChart
    }

    /// <summary>买卖盘显示的档数。</summary>
    public enum QuaberixQuoteBidOfferType
    {
        None,
        One,
        Five,
        Ten
    }

    /// <summary>点击的价格在买卖盘中的位置：买盘（B5toB1）或卖盘（S1toS5）。</summary>
    public enum PricePostionMode
    {
        Bid,
        Offer,
        B5toB1 = Bid,
        S1toS5 = Offer
    }

    /// <summary>价差图上一个点：所属序列、时间与数值。</summary>
    public class SpreadsInfo
    {
        public string Name { get; set; }
        public DateTime DateTime { get; set; }
        public double? Value { get; set; }
    }

    /// <summary>图上的一条价位水平线。</summary>
    public class LineInfo
    {
        public string Key { get; set; }
        public double Price { get; set; }
        public Brush Brush { get; set; }
        public LinePattern LinePattern { get; set; }
        public bool Selectable { get; set; }
    }

    /// <summary>价差图的一条序列。</summary>
    public class SpreadSeries
    {
        public SpreadSeries()
        {
            LineColor = Colors.Red;
        }

        public string Name { get; set; }
        public Color LineColor { get; set; }
        public bool CheckBoxVisible { get; set; }
    }

    /// <summary>交易标记的种类。</summary>
    public enum TradeMarkerType
    {
        Buy,
        BuyEntrust,
        BuyMarker,
        BuySuccessMarker,
        Sell,
        SellEntrust,
        SellMarker,
        SellSuccessMarker
    }

    /// <summary>图上一个交易标记的右键菜单项。</summary>
    public class TradeMarkerContextMenu
    {
        public TradeMarkerContextMenu(string header, Action<TradeMarker> action)
        {
            Header = header;
            Action = action;
        }

        public string Header { get; set; }
        public Action<TradeMarker> Action { get; set; }
    }

    /// <summary>图表上的一个交易标记：种类、时间、价格与说明。</summary>
    public class TradeMarker
    {
        public TradeMarker(TradeMarkerType tradeMarkerType, DateTime dateTime, double price)
            : this(tradeMarkerType, dateTime, price, new Point(), string.Empty)
        {
        }

        public TradeMarker(TradeMarkerType tradeMarkerType, DateTime dateTime, double price, Point offset, string detail)
        {
            Id = Guid.NewGuid();
            TradeMarkerType = tradeMarkerType;
            DateTime = dateTime;
            Price = price;
            Offset = offset;
            Detail = detail;
            ContextMenuList = new List<TradeMarkerContextMenu>();
        }

        public Guid Id { get; private set; }
        public TradeMarkerType TradeMarkerType { get; private set; }
        public DateTime DateTime { get; private set; }
        public double Price { get; private set; }
        public Point Offset { get; private set; }
        public string Detail { get; private set; }
        public List<TradeMarkerContextMenu> ContextMenuList { get; private set; }
    }

    /// <summary>板块菜单的种类。</summary>
    public enum MenuType
    {
        System,
        SpecialMarker,
        NeeqVarietyObject,
        Individual
    }

    /// <summary>板块菜单的一项：名称、板块与市场代码，及其下级菜单。</summary>
    public class MarketMenuItemKey
    {
        public MarketMenuItemKey()
        {
            MenuItemNode = new List<MarketMenuItemKey>();
        }

        public MenuType Type { get; set; }
        public string MenuItemName { get; set; }
        public string MenuItemBlockCode { get; set; }
        public string MenuItemMarketCode { get; set; }
        public List<MarketMenuItemKey> MenuItemNode { get; set; }
    }

    /// <summary>市场板块信息：板块名、板块代码与行情类别。</summary>
    public class MarketInfoKey
    {
        public string BlockName { get; set; }
        public string BlockCode { get; set; }
        public string HqTypeCode { get; set; }
    }
}
