/*
 * Drives a ranking panel by filling the list of selectable market types once the ranking control
 * exists in the view, and by swapping the list of block codes whenever the selected market type
 * changes. Other parts of the program can choose that market type by publishing a
 * ComprehensiveRankMessage. Double-clicks on a ranked product go the other way, as a
 * MarketChartMessage asking for a K-line chart. The constructor prepares QuoteInitializer and
 * subscribes before any message can arrive. OnOpened hooks the view's layout passes, and Loaded
 * unhooks itself after its first success, so MarketTypes is filled once per opened view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Quotes;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using QUABERIX.Common.Keys;
using QUABERIX.Component.Quote;
using QUABERIX.Common.Models.Consts;
using QUABERIX.Component.Information;
using QUABERIX.Core;

namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    /// <summary>
    /// Exported to MEF under the contract name "ComprehensiveRankViewModel" as an IPlugin; the
    /// NonShared policy gives each import its own instance, and each instance makes its own event
    /// subscription in the constructor.
    /// </summary>
    [Export("ComprehensiveRankViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ComprehensiveRankViewModel:Plugin
    {
        /// <summary>
        /// Codes of the blocks the ranking works with, replaced as a whole list by the MarketType
        /// setter rather than edited in place.
        /// </summary>
        public List<string> BlockCodes
        {
            get { return GetValue(() => BlockCodes); }
            set { SetValue(() => BlockCodes, value); }
        }

        /// <summary>
        /// Entries offered for selection, set by InitMarketTypes; it stays unset until the ranking
        /// control has been found in the view.
        /// </summary>
        public List<string> MarketTypes
        {
            get { return GetValue(() => MarketTypes); }
            set { SetValue(() => MarketTypes, value); }
        }

        /// <summary>
        /// Selected market name; its setter is the only place in this class that assigns
        /// BlockCodes.
        /// </summary>
        public string MarketType
        {
            get { return GetValue(() => MarketType); }
            set
            {
                // The callback reads MarketType back through the getter, so it switches on the
                // value SetValue has just stored.
                SetValue(() => MarketType, value, () =>
                                                    {
                                                        // Matching is an exact string comparison against the
                                                        // literal labels below, so a name that differs in
                                                        // any character falls through to default.
                                                        switch (MarketType)
                                                        {

                                                            // Each case builds a fresh list, so no two market
                                                            // types share one list instance; this label yields
                                                            // seven codes, the widest set in the switch.
                                                            case "沪深":
                                                                BlockCodes = new List<string>
                                                                                {
                                                                                    ResourceKeys.QuoteCodeHSJY,
                                                                                    ResourceKeys.QuoteCodeSHJY,
                                                                                    ResourceKeys.QuoteCodeSZJY,
                                                                                    ResourceKeys.QuoteCodeZXB1,
                                                                                    ResourceKeys.QuoteCodeZXB2,
                                                                                    ResourceKeys.QuoteCodeCYB,
                                                                                    ResourceKeys.QuoteCodeKCB
                                                                                };
                                                                break;
                                                            case "上证":
                                                                BlockCodes = new List<string>
                                                                                {
                                                                                    ResourceKeys.QuoteCodeSHJY
                                                                                };
                                                                break;
                                                            case "深证":
                                                                BlockCodes = new List<string>
                                                                                {
                                                                                    ResourceKeys.QuoteCodeZXB1,
                                                                                };
                                                                break;
                                                            case "创业板":
                                                                BlockCodes = new List<string>
                                                                                {
                                                                                    ResourceKeys.QuoteCodeSHJY,
                                                                                };
                                                                break;
                                                            case "中小板":
                                                                BlockCodes = new List<string>
                                                                                {
                                                                                    ResourceKeys.QuoteCodeZXB3,
                                                                                };
                                                                break;
                                                            case "科创板":
                                                                BlockCodes = new List<string>
                                                                                {
                                                                                    ResourceKeys.QuoteCodeHSJY,
                                                                                };
                                                                break;
                                                            // A single market type can map to several blocks,
                                                            // here five, and all of them are handed over
                                                            // together in one list.
                                                            case "创业板块":
                                                                BlockCodes = new List<string>
                                                                                 {
                                                                                     ResourceKeys.QuoteCodeZXB5,
                                                                                     ResourceKeys.QuoteCodeZXB6,
                                                                                     ResourceKeys.QuoteCodeZXB7,
                                                                                     ResourceKeys.QuoteCodeZXB8,
                                                                                     ResourceKeys.QuoteCodeZXB9
                                                                                 };
                                                                break;
                                                            // Two codes, both taken from the JR-suffixed keys.
                                                            case "金融":
                                                                BlockCodes = new List<string>
                                                                                 {
                                                                                    ResourceKeys.QuoteCodeSZJYJR,
                                                                                    ResourceKeys.QuoteCodeSHJYJR
                                                                                 };
                                                                break;
                                                            case "八届三次":
                                                                BlockCodes = new List<string>
                                                                                {
                                                                                    ResourceKeys.QuoteCodeHSFSFYZHY2
                                                                                };
                                                                break;
                                                            case "十三五":
                                                                BlockCodes = new List<string>
                                                                                 {
                                                                                    ResourceKeys.QuoteCodeSZJYSanWuGuiHua
                                                                                 };
                                                                break;
                                                            case "专精特新":
                                                                BlockCodes = new List<string>
                                                                                 {
                                                                                    ResourceKeys.QuoteCodeZhuanJingSha,
                                                                                    ResourceKeys.QuoteCodeZhuanJingTe
                                                                                 };
                                                                break;
                                                            // Four keys that use the Quote prefix rather than
                                                            // QuoteCode as in the other cases.
                                                            case "转债":
                                                                BlockCodes = new List<string>
                                                                                 {
                                                                                    ResourceKeys.QuoteKZZHuo,
                                                                                    ResourceKeys.QuoteKZZHuoB,
                                                                                    ResourceKeys.QuoteKZZShen,
                                                                                    ResourceKeys.QuoteKZZShenB
                                                                                 };
                                                                break;
                                                            // An unknown name leaves BlockCodes holding its
                                                            // previous list; null also lands here, since a
                                                            // switch on a null string matches no case label.
                                                            default:
                                                                break;
                                                        }
                                                    });
            }
        }

        public ComprehensiveRankViewModel()
        {
            // QuoteInitializer is prepared before the subscription below, because ChangeRank calls
            // GetMarketBlockNameByCode as soon as a message arrives.
            QuoteInitializer.Initialize();
            InitEvent();
        }

        public override void OnOpened()
        {
            // The ranking control may not exist yet when the view opens, so the check is repeated
            // on each layout pass instead of done once here.
            View.LayoutUpdated += Loaded;
        }

        /// <summary>
        /// Waits until the view's visual tree holds the QuaberixQuoteRanking child before filling
        /// MarketTypes; until then every layout pass returns here without effect.
        /// </summary>
        private void Loaded(object sender, EventArgs e)
        {
            // A null result means no such child is in the visual tree yet, and the handler stays
            // attached for the next layout pass.
            var rank =
                VisualTreeOper.FindFirstVisualChild<QuaberixQuoteRanking>(View,
                                                                     AssemblyResource.QUABERIXQuoteRanking);
            if (rank != null)
            {
                InitMarketTypes();
                // Detaching here stops the tree search on later layout passes, which are frequent,
                // and keeps MarketTypes from being rebuilt and replaced on each of them.
                View.LayoutUpdated -= Loaded;
            }
        }
        private void InitEvent()
        {
            // ChangeRank runs on the UI thread, as ThreadOption.UIThread requests, so MarketType
            // and BlockCodes change on the thread that owns the view, whichever thread published
            // the message.
            EventAggregator.GetEvent<PubSubEvent<ComprehensiveRankMessage>>().Subscribe(ChangeRank, null, ThreadOption.UIThread);
        }

        public ICommand QuaberixQuoteRankingDoubleClickedCommand
        {
            // Each read of this property builds a new DelegateCommand; the command holds no state
            // of its own, so every instance acts the same.
            get { return new DelegateCommand<ExCommandParameter>(QuaberixQuoteRankingDoubleClicked); }
        }

        /// <summary>
        /// Forwards a double-clicked product to the chart area. The parameter, its EventArgs as
        /// QuaberixQuoteEventArgs, and the Product must all be non-null; any missing link ends the
        /// method with nothing published.
        /// </summary>
        private void QuaberixQuoteRankingDoubleClicked(ExCommandParameter param)
        {
            if (param!=null)
            {
                // The as cast yields null when the event arguments are of another type, which is
                // handled like a missing argument.
                var arg = param.EventArgs as QuaberixQuoteEventArgs;
                if (arg != null)
                {
                    var pp = arg.Product;
                    if (pp != null)
                    {
                        // Requests a K-line chart for the product, with SelectChanged as the event
                        // type, IsSpecifyChart false, and MarketChart recorded as the last menu
                        // type.
                        EventAggregator.GetEvent<PubSubEvent<MarketChartMessage>>().Publish(new MarketChartMessage
                            {
                                QuoteCode = pp,
                                EventType = EventType.SelectChanged,
                                MarketMenuType = MarketMenuType.KLine,
                                IsSpecifyChart = false,
                                LastMarketMenuType = MarketMenuType.MarketChart
                            });
                    }
                }
            }
        }

        private void InitMarketTypes()
        {
            // Eleven entries, most from Rank-prefixed keys, while three reuse plain quote-code
            // keys.
            MarketTypes = new List<string>
                              {
                                  ResourceKeys.QuoteCodeRankHSJY,
                                  ResourceKeys.QuoteCodeRankSHJY,
                                  ResourceKeys.QuoteCodeRankSZJY,
                                  ResourceKeys.QuoteCodeRankZXB1,
                                  ResourceKeys.QuoteCodeRankZXB2,
                                  ResourceKeys.QuoteCodeRankCYB,
                                  ResourceKeys.QuoteCodeRankKCB,
                                  ResourceKeys.QuoteCodeSZJYJR,
                                  ResourceKeys.QuoteCodeHSFSFYZHY2,
                                  ResourceKeys.QuoteCodeSZJYSanWuGuiHua,
                                  ResourceKeys.QuoteCodeRankZxbfhfwz
                              };
        }

        /// <summary>
        /// Reacts to a published rank code by choosing the matching market type, which in turn
        /// replaces BlockCodes through the MarketType setter.
        /// </summary>
        private void ChangeRank(ComprehensiveRankMessage rankMessage)
        {
            // Only codes whose integer value lies in the inclusive range 80 to 88 are handled, so
            // "85" passes while "79" and "89" are ignored, and "080" counts as 80. int.Parse
            // throws FormatException for a non-numeric code and ArgumentNullException for null, so
            // such a message raises an exception in this handler rather than being skipped.
            if (int.Parse(rankMessage.ComprehensiveRankCode) >= 80 && int.Parse(rankMessage.ComprehensiveRankCode) <=88)
            {
                // The raw string, not the parsed number, is passed on, so "080" and "80" pass the
                // range test alike but reach the lookup as different strings.
                var mtype = QuoteInitializer.GetMarketBlockNameByCode(rankMessage.ComprehensiveRankCode);
                // A null or empty result leaves MarketType, and with it BlockCodes, unchanged.
                if (!string.IsNullOrEmpty(mtype))
                {
                    // The name must equal one of the setter's switch labels for BlockCodes to
                    // change; any other name is stored but reaches the default case.
                    MarketType = mtype;
                } 
            } 
        }
    }


}
