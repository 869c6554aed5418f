using System;
using System.Collections.Generic;
using System.Windows;
using QUABERIX.Common.Models;

namespace QUABERIX.Component.Quote
{
    public delegate void QuaberixQuoteEventHandler(object sender, QuaberixQuoteEventArgs e);

    /// <summary>选中或双击一个代码时的事件参数。</summary>
    public class QuaberixQuoteEventArgs : RoutedEventArgs
    {
        public QuaberixQuoteEventArgs()
        {
        }

        public QuaberixQuoteEventArgs(QuoteCode product, RoutedEvent routedEvent) : base(routedEvent)
        {
            Product = product;
        }

        public QuoteCode Product { get; set; }

        /// <summary>触发方式，如 Click、DoubleClick</summary>
        public string Type { get; set; }
    }

    /// <summary>点击买卖盘一档时的事件参数。</summary>
    public class QuaberixQuoteBidOfferEventArgs : RoutedEventArgs
    {
        public QuaberixQuoteBidOfferEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public QuoteCode Product { get; set; }
        public string Price { get; set; }
        public string Index { get; set; }
        public PricePostionMode PricePostionMode { get; set; }
        public List<BidOfferInfo> BidInfos { get; set; }
        public List<BidOfferInfo> OfferInfos { get; set; }
    }

    /// <summary>点击涨停价、跌停价时的事件参数。</summary>
    public class QuaberixQuoteBidOfferUpDownPriceEventArgs : RoutedEventArgs
    {
        public QuaberixQuoteBidOfferUpDownPriceEventArgs(RoutedEvent routedEvent, string price) : base(routedEvent)
        {
            Price = price;
        }

        /// <summary>The price as shown (the null placeholder when there is none).</summary>
        public string Price { get; private set; }
    }

    /// <summary>在T型报价中选中一行时的事件参数：认购与认沽合约代码。</summary>
    public class QuaberixQuoteTBoardEventArgs : RoutedEventArgs
    {
        public QuaberixQuoteTBoardEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public QuoteCode COptionCode { get; set; }
        public QuoteCode POptionCode { get; set; }
    }

    /// <summary>在所属板块窗口中点击一个代码时的事件参数。</summary>
    public class QuaberixQuoteStockBlockWindowClickedEventArgs : RoutedEventArgs
    {
        public QuaberixQuoteStockBlockWindowClickedEventArgs(RoutedEvent routedEvent, QuoteCode product) : base(routedEvent)
        {
            Product = product;
        }

        public QuoteCode Product { get; private set; }
    }

    /// <summary>双击市场指数时的事件参数。</summary>
    public class QuaberixQuoteMarketIndexDoubleClickArgs : RoutedEventArgs
    {
        public QuaberixQuoteMarketIndexDoubleClickArgs(RoutedEvent routedEvent, QuoteCode product) : base(routedEvent)
        {
            Product = product;
        }

        public QuoteCode Product { get; private set; }
    }

    /// <summary>在图上选中一个价格时的事件参数。</summary>
    public class PriceSelectedEventArgs : RoutedEventArgs
    {
        public PriceSelectedEventArgs(RoutedEvent routedEvent, decimal price) : base(routedEvent)
        {
            Price = price;
        }

        public decimal Price { get; private set; }
    }

    /// <summary>选中板块菜单项时的事件参数。</summary>
    public class MenuItemSelectedEventArgs : RoutedEventArgs
    {
        public MenuItemSelectedEventArgs(RoutedEvent routedEvent, MarketMenuItemKey menuKey) : base(routedEvent)
        {
            MenuKey = menuKey;
        }

        public MarketMenuItemKey MenuKey { get; private set; }
    }
}
