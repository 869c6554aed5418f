using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// 组件所显示的代码：没有另行给出（本地值、模板绑定或样式）时，加载后取所在视图的模型（DataContext）的 StockCodeKey，
    /// 视图模型换代码时随之而换。
    /// </summary>
    internal static class ViewModelStockCode
    {
        internal static void Take(FrameworkElement component, DependencyProperty stockCodeKey)
        {
            component.Loaded += (s, e) =>
            {
                if (DependencyPropertyHelper.GetValueSource(component, stockCodeKey).BaseValueSource == BaseValueSource.Default)
                {
                    component.SetBinding(stockCodeKey, new Binding("StockCodeKey"));
                }
            };
        }
    }

    /// <summary>
    /// 显示一个代码行情的组件的基类：StockCodeKey 变化时订阅该代码，推送来的快照放进 Snapshot 供模板绑定。
    /// </summary>
    public class QuaberixQuoteSnapshotComponent : ComponentBase
    {
        public static readonly DependencyProperty StockCodeKeyProperty = DependencyProperty.Register("StockCodeKey", typeof(QuoteCode), typeof(QuaberixQuoteSnapshotComponent),
            new PropertyMetadata(null, (d, e) => ((QuaberixQuoteSnapshotComponent)d).OnStockCodeKeyChanged()));

        public static readonly DependencyProperty SnapshotProperty = DependencyProperty.Register("Snapshot", typeof(QuoteSnapshot), typeof(QuaberixQuoteSnapshotComponent),
            new PropertyMetadata(null, (d, e) => ((QuaberixQuoteSnapshotComponent)d).OnSnapshotChanged((QuoteSnapshot)e.NewValue)));

        public QuaberixQuoteSnapshotComponent()
        {
            ViewModelStockCode.Take(this, StockCodeKeyProperty);
        }

        public QuoteCode StockCodeKey
        {
            get { return (QuoteCode)GetValue(StockCodeKeyProperty); }
            set { SetValue(StockCodeKeyProperty, value); }
        }

        public QuoteSnapshot Snapshot
        {
            get { return (QuoteSnapshot)GetValue(SnapshotProperty); }
            set { SetValue(SnapshotProperty, value); }
        }

        /// <summary>按当前代码重新取数。</summary>
        public void Reload()
        {
            OnStockCodeKeyChanged();
        }

        protected virtual void OnStockCodeKeyChanged()
        {
            var adapter = QuaberixContext.QuoteAdapter;
            var code = StockCodeKey;
            if (adapter == null) return;
            adapter.CancelSubscribe(this);
            if (code == null || string.IsNullOrEmpty(code.ProdCode))
            {
                Snapshot = null;
                return;
            }
            Snapshot = adapter.GetSnapshotByCache(code.ProdCode, code.MarketCode);
            adapter.Subscribe(new[] { code }, this, true, s =>
            {
                Dispatcher.BeginInvoke(new Action(() => Snapshot = s));
                return Task.FromResult(0);
            });
        }

        protected virtual void OnSnapshotChanged(QuoteSnapshot snapshot)
        {
        }
    }

    /// <summary>个股快照：最新价、涨跌、开高低与成交。</summary>
    public class QuaberixQuoteSnapshot : QuaberixQuoteSnapshotComponent
    {
        static QuaberixQuoteSnapshot()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteSnapshot), new FrameworkPropertyMetadata(typeof(QuaberixQuoteSnapshot)));
        }
    }

    /// <summary>个股标题：代码、名称、最新价与涨跌幅。</summary>
    public class QuaberixQuoteStockTitle : QuaberixQuoteSnapshotComponent
    {
        static QuaberixQuoteStockTitle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteStockTitle), new FrameworkPropertyMetadata(typeof(QuaberixQuoteStockTitle)));
        }
    }

    /// <summary>
    /// 买卖盘：列出各档买卖价与量；点击一档时发出 BidOfferClicked。
    /// </summary>
    public class QuaberixQuoteBidOffer : QuaberixQuoteSnapshotComponent
    {
        public static readonly RoutedEvent BidOfferClickedEvent = EventManager.RegisterRoutedEvent("BidOfferClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QuaberixQuoteBidOffer));

        public static readonly DependencyProperty BidOfferTypeProperty = DependencyProperty.Register("BidOfferType", typeof(QuaberixQuoteBidOfferType), typeof(QuaberixQuoteBidOffer),
            new PropertyMetadata(QuaberixQuoteBidOfferType.Five, (d, e) => ((QuaberixQuoteBidOffer)d).OnSnapshotChanged(((QuaberixQuoteBidOffer)d).Snapshot)));

        private readonly ObservableCollection<BidOfferInfo> _bids = new ObservableCollection<BidOfferInfo>();
        private readonly ObservableCollection<BidOfferInfo> _offers = new ObservableCollection<BidOfferInfo>();

        static QuaberixQuoteBidOffer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteBidOffer), new FrameworkPropertyMetadata(typeof(QuaberixQuoteBidOffer)));
        }

        public event RoutedEventHandler BidOfferClicked
        {
            add { AddHandler(BidOfferClickedEvent, value); }
            remove { RemoveHandler(BidOfferClickedEvent, value); }
        }

        public QuaberixQuoteBidOfferType BidOfferType
        {
            get { return (QuaberixQuoteBidOfferType)GetValue(BidOfferTypeProperty); }
            set { SetValue(BidOfferTypeProperty, value); }
        }

        public ObservableCollection<BidOfferInfo> Bids { get { return _bids; } }

        /// <summary>卖盘，高价在上</summary>
        public ObservableCollection<BidOfferInfo> Offers { get { return _offers; } }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Hook(GetTemplateChild("PART_Bids") as ListBox, PricePostionMode.Bid);
            Hook(GetTemplateChild("PART_Offers") as ListBox, PricePostionMode.Offer);
        }

        protected override void OnSnapshotChanged(QuoteSnapshot snapshot)
        {
            int levels = BidOfferType == QuaberixQuoteBidOfferType.One ? 1 : BidOfferType == QuaberixQuoteBidOfferType.Ten ? 10 : BidOfferType == QuaberixQuoteBidOfferType.None ? 0 : 5;
            _bids.Clear();
            _offers.Clear();
            if (snapshot == null) return;
            foreach (var bid in (snapshot.BidInfos ?? new List<BidOfferInfo>()).Take(levels)) _bids.Add(bid);
            foreach (var offer in (snapshot.OfferInfos ?? new List<BidOfferInfo>()).Take(levels).Reverse()) _offers.Add(offer);
        }

        private void Hook(ListBox list, PricePostionMode mode)
        {
            if (list == null) return;
            list.MouseLeftButtonUp += (s, e) =>
            {
                var info = list.SelectedItem as BidOfferInfo;
                if (info == null || Snapshot == null) return;
                RaiseEvent(new QuaberixQuoteBidOfferEventArgs(BidOfferClickedEvent)
                {
                    Product = Snapshot,
                    Price = info.Price.ToString(),
                    Index = info.Index.ToString(),
                    PricePostionMode = mode,
                    BidInfos = Snapshot.BidInfos,
                    OfferInfos = Snapshot.OfferInfos
                });
            };
        }
    }

    /// <summary>委托队列：买一、卖一的价与量。</summary>
    public class QuaberixQuoteEntrustQueue : QuaberixQuoteBidOffer
    {
        static QuaberixQuoteEntrustQueue()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteEntrustQueue), new FrameworkPropertyMetadata(typeof(QuaberixQuoteEntrustQueue)));
        }

        public QuaberixQuoteEntrustQueue()
        {
            BidOfferType = QuaberixQuoteBidOfferType.One;
        }
    }

    /// <summary>逐笔成交：当日的成交明细，新的在前。</summary>
    public class QuaberixQuoteTick : QuaberixQuoteSnapshotComponent
    {
        private readonly ObservableCollection<TickInfo> _ticks = new ObservableCollection<TickInfo>();

        static QuaberixQuoteTick()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteTick), new FrameworkPropertyMetadata(typeof(QuaberixQuoteTick)));
        }

        public int Count { get; set; } = 100;

        public ObservableCollection<TickInfo> Ticks { get { return _ticks; } }

        protected override void OnStockCodeKeyChanged()
        {
            base.OnStockCodeKeyChanged();
            _ticks.Clear();
            var adapter = QuaberixContext.QuoteAdapter;
            var code = StockCodeKey;
            if (adapter == null || code == null || string.IsNullOrEmpty(code.ProdCode)) return;
            foreach (var tick in (adapter.GetTick(code.ProdCode, code.MarketCode, 0, 0, SearchDirection.Backward, Count) ?? new List<TickInfo>()).OrderByDescending(t => t.DateTime))
            {
                _ticks.Add(tick);
            }
            OnTicksLoaded();
        }

        protected virtual void OnTicksLoaded()
        {
        }
    }

    /// <summary>成交明细。</summary>
    public class QuaberixQuoteBusinessDetails : QuaberixQuoteTick
    {
        static QuaberixQuoteBusinessDetails()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteBusinessDetails), new FrameworkPropertyMetadata(typeof(QuaberixQuoteBusinessDetails)));
        }
    }

    /// <summary>分价表：当日成交按价格汇总的量。</summary>
    public class QuaberixQuotePriceVolumeDistribution : QuaberixQuoteTick
    {
        private readonly ObservableCollection<BidOfferInfo> _distribution = new ObservableCollection<BidOfferInfo>();

        static QuaberixQuotePriceVolumeDistribution()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuotePriceVolumeDistribution), new FrameworkPropertyMetadata(typeof(QuaberixQuotePriceVolumeDistribution)));
        }

        public QuaberixQuotePriceVolumeDistribution()
        {
            Count = 10000;
        }

        /// <summary>每个价格一项，Amount 为该价格的成交量合计，高价在上</summary>
        public ObservableCollection<BidOfferInfo> Distribution { get { return _distribution; } }

        protected override void OnTicksLoaded()
        {
            _distribution.Clear();
            int no = 0;
            foreach (var group in Ticks.GroupBy(t => t.Price).OrderByDescending(g => g.Key))
            {
                _distribution.Add(new BidOfferInfo { No = no++, Price = group.Key, Amount = group.Sum(t => t.Amount) });
            }
        }
    }

    /// <summary>图表面板：同一代码的分时与K线。</summary>
    public class QuaberixQuoteChartPanel : QuaberixQuoteSnapshotComponent
    {
        static QuaberixQuoteChartPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteChartPanel), new FrameworkPropertyMetadata(typeof(QuaberixQuoteChartPanel)));
        }

        protected override void OnStockCodeKeyChanged()
        {
            base.OnStockCodeKeyChanged();
            foreach (var name in new[] { "PART_TrendChart", "PART_KLineChart" })
            {
                var chart = GetTemplateChild(name) as QuaberixQuoteChart;
                if (chart != null) chart.StockCodeKey = StockCodeKey;
            }
        }
    }
}
