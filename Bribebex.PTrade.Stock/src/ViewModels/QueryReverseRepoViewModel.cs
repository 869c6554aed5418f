/*
 * Shows a fixed list of reverse-repo codes, with each code listed once for the Shenzhen exchange
 * and once for Shanghai, and keeps each row's last price current from quote snapshots. The
 * constructor builds the rows. OnOpened then hooks the quote adapter's publish event and, outside
 * lite or no-quote mode, subscribes every row's code. Each incoming snapshot is matched back to
 * one row by code and market. Double-clicking a row fetches that code's snapshot and publishes a
 * market message so other views can switch to it.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// The MEF contract name is the string the host uses to find this plugin. NonShared gives every
    /// import its own instance, with its own rows and subscriptions.
    /// </summary>
    [Export("QueryReverseRepoViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class QueryReverseRepoViewModel : QueryPlugin
    {
        /// <summary>
        /// Filled once by InitInfoes in the constructor. Quote updates change the row objects in
        /// place, and the collection itself is not replaced after that.
        /// </summary>
        public ObservableCollection<ReverseRepoInfo> ReverseRepoInfos
        {
            get { return GetValue(() => ReverseRepoInfos); }
            set { SetValue(() => ReverseRepoInfos, value); }
        }

        public ReverseRepoInfo CurrentReverseRepo
        {
            get { return GetValue(() => CurrentReverseRepo); }
            set { SetValue(() => CurrentReverseRepo, value); }
        }

        /// <summary>
        /// The rows must exist before OnOpened runs, because SubscribeRelativeQuote builds its
        /// subscription list from them.
        /// </summary>
        public QueryReverseRepoViewModel()
        {
            InitInfoes();
        }

        public override void OnOpened()
        {
            // The handler is attached in every run mode. Only the subscription below depends on
            // the mode.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;

            if (!Global.RunMode.IsLiteOrNoQuote())
            {
                // 订阅相关行情
                SubscribeRelativeQuote();
            }
        }

        /// <summary>
        /// A null snapshot is ignored. A snapshot that matches no row changes nothing.
        /// </summary>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot e)
        {
            var snapshot = e;
            if (snapshot == null)
                return;

            // Each code appears twice, once per exchange, so the snapshot's market code is
            // compared as well and only the row of the matching exchange is updated.
            var row = ReverseRepoInfos.FirstOrDefault(r => r.StockCode == snapshot.ProdCode && (r.ExchangeType == "深圳Ａ股" ? "SZ" : "SH") == snapshot.MarketCode);
            if (row != null)
            {
                // The snapshot price is cast to the double that the row exposes.
                row.LastPrice =(double) snapshot.LastPrice;
            }
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public DelegateCommand<ReverseRepoInfo> RowDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<ReverseRepoInfo>(i =>
                {
                    if (i == null)
                        return;

                    if (Global.RunMode.IsLiteOrNoQuote())
                        return;

                    // Only the first market code in the helper's list is used for the snapshot
                    // lookup.
                    var codeList = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(i.ExchangeType);
                    var snapshot = QuoteHelper.GetSnapshot(i.StockCode, codeList[0], null);
                    // If no snapshot is found, the user sees an error and no market message is
                    // sent.
                    if (snapshot == null)
                    {
                        MessageBox.Error("未获取到标的" + i.StockCode + "的行情数据", "错误");
                        return;
                    }

                    StockMarketMessage stockMarketMessage = new StockMarketMessage
                    {
                        QuoteCode = new QuoteCode { ProdCode = snapshot.ProdCode, MarketCode = snapshot.MarketCode },
                        EventType = StockMarketEventType.Code,
                        GroupId = GroupId
                    };

                    // The message carries this plugin's GroupId along with the code and market
                    // taken from the snapshot.
                    EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Publish(stockMarketMessage);
                });
            }
        }

        private void SubscribeRelativeQuote()
        {
            // For example, the Shanghai row for 204001 becomes ProdCode 204001 with MarketCode
            // "SH", and the Shenzhen row becomes ProdCode 204001 with MarketCode "SZ".
            var list = ReverseRepoInfos.Select(i => new QuoteCode
            {
                ProdCode = i.StockCode,
                MarketCode = i.ExchangeType == "深圳Ａ股" ? "SZ" : "SH"
            }).ToList();

            // This plugin is passed as the subscriber, at Basic subscription level.
            QuaberixContext.QuoteAdapter.Subscribe(list, this, SubscribeType.Basic);
        }

        /// <summary>
        /// Adds eighteen rows covering nine codes. Each code gets a Shenzhen row and then a
        /// Shanghai row, and the two share the same name and BondTerm.
        /// </summary>
        private void InitInfoes()
        {
            ReverseRepoInfos = new ObservableCollection<ReverseRepoInfo>();
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204001", StockName = "GC001", ExchangeType = "深圳Ａ股", BondTerm = 1 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204001", StockName = "GC001", ExchangeType = "上海Ａ股", BondTerm = 1 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204002", StockName = "GC002", ExchangeType = "深圳Ａ股", BondTerm = 2 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204002", StockName = "GC002", ExchangeType = "上海Ａ股", BondTerm = 2 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204003", StockName = "GC003", ExchangeType = "深圳Ａ股", BondTerm = 3 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204003", StockName = "GC003", ExchangeType = "上海Ａ股", BondTerm = 3 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204004", StockName = "GC004", ExchangeType = "深圳Ａ股", BondTerm = 4 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204004", StockName = "GC004", ExchangeType = "上海Ａ股", BondTerm = 4 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204007", StockName = "GC007", ExchangeType = "深圳Ａ股", BondTerm = 7 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204007", StockName = "GC007", ExchangeType = "上海Ａ股", BondTerm = 7 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204014", StockName = "GC014", ExchangeType = "深圳Ａ股", BondTerm = 14 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204014", StockName = "GC014", ExchangeType = "上海Ａ股", BondTerm = 14 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204028", StockName = "GC028", ExchangeType = "深圳Ａ股", BondTerm = 28 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204028", StockName = "GC028", ExchangeType = "上海Ａ股", BondTerm = 28 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204091", StockName = "GC091", ExchangeType = "深圳Ａ股", BondTerm = 91 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204091", StockName = "GC091", ExchangeType = "上海Ａ股", BondTerm = 91 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204182", StockName = "GC182", ExchangeType = "深圳Ａ股", BondTerm = 182 });
            ReverseRepoInfos.Add(new ReverseRepoInfo { StockCode = "204182", StockName = "GC182", ExchangeType = "上海Ａ股", BondTerm = 182 });
        }
    }
}
