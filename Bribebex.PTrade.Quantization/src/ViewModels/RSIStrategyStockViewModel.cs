/*
 * Shows the stocks picked by an RSI screen in a grid. A strategy message carrying a
 * comma-separated code list replaces the rows, and quote snapshots then fill in each row's price,
 * change, circulation value and turnover. OnOpened connects both inputs, the quote adapter's push
 * event and the RSIStrategyMessage channel, so it must run before any list can arrive. After each
 * new list, SubscribeQuote either subscribes to pushed snapshots, which OnQuotePublished applies,
 * or requests one batch when there are more than 100 codes. The other handlers turn checkbox, row
 * and button clicks into published messages or into the shared static copy list.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Linq.Expressions;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported under a string contract as an IPlugin. The NonShared policy gives each import its
    /// own instance, so each instance keeps its own rows and subscription list.
    /// </summary>
    [Export("RSIStrategyStockViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RSIStrategyStockViewModel : Plugin
    {
        //需要實時行情的代碼列表
        private List<QUABERIX.Common.Models.QuoteCode> RealtimeQuoteList = new List<QuoteCode>();
        /// <summary>
        /// Starts with an empty collection so that handlers which enumerate the rows find no rows,
        /// rather than null, before the first stock list arrives.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RSIStrategyStockViewModel()
        {
            StrategyStockSource = new ObservableCollection<RSIStockData>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            InfoPrompt = "";
            // Removing the handler before adding it stops a repeated OnOpened from registering it
            // twice, which would handle each pushed snapshot twice.
            QuaberixContext.QuoteAdapter.OnPublished -= OnQuotePublished;
            QuaberixContext.QuoteAdapter.OnPublished += OnQuotePublished;
            // The same remove-then-add order for the strategy channel, so one incoming stock list
            // is handled only once.
            this.EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Unsubscribe(OnRsiStrategyMessage);
            this.EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Subscribe(OnRsiStrategyMessage);
        }    
        /// <summary>
        /// 訊息框提示
        /// </summary>
        public string InfoPrompt
        {
            get { return GetValue<string>(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }
        public ObservableCollection<RSIStockData> StrategyStockSource
        {
            get { return GetValue(() => StrategyStockSource); }
            set { SetValue(() => StrategyStockSource, value); }
        }
         public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }
        /// <summary>
        ///複製標的代碼
        /// </summary>
        public ICommand CopyCommand
        {
            // Each read of a command property builds a new DelegateCommand around the same
            // handler.
            get { return new DelegateCommand(OnClickCopy); }
        }  
        /// <summary>
        /// 一鍵監控
        /// </summary>
        public ICommand MonitorCommand
        {
            get { return new DelegateCommand(OnClickMonitor); }
        }  
        /// <summary>
        ///checkbox(內容區)
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get { return new DelegateCommand<bool>(OnClickIsChecked); }
        }
        /// <summary>
        ///checkbox(表頭)
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(OnClickIsAllChecked); }
        }
         /// <summary>
        /// 行情推送標的
        /// </summary>
        public ICommand RowLeftButtonClickCommand
        {
            get { return new DelegateCommand<RSIStockData>(OnClickRowLeftButton); }
        }
       /// <summary>
        ///雙擊下單標的
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get { return new DelegateCommand<RSIStockData>(OnClickRowDoubleClick); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickCopy()
        {
            // Keeps only the checked rows. If there is no collection, the shared static list is
            // set to null. Any earlier copy is replaced, not added to.
            var checkdata=StrategyStockSource?.Where(s => s.IsChecked).ToList();
            QuantizationStatic.listRSIStockData=checkdata;
        }
        /// <summary>
        /// 一鍵監控
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickMonitor()
        {
            // Any exception, including one from the publish, is swallowed with no prompt.
            try
            {
                // With no rows at all the method does nothing. If rows exist but none is checked,
                // the warning below is shown.
                if (StrategyStockSource != null && StrategyStockSource.Count() > 0)
                {
                    string code = "";
                    // Walking from the last row down lists the checked rows in reverse grid order.
                    // Example: checked rows 600000 on XSHG named A, then 000001 on another market
                    // named B, give 000001.SZ.B,600000.SH.A once the trailing comma is cut.
                    for (var i = StrategyStockSource.Count() - 1; i >= 0; i--)
                    {
                        var data = StrategyStockSource[i];
                        if (data.IsChecked)
                        {
                            // Any market other than XSHG is written as SZ.
                            var mic = "SZ";
                            if (data.StockMic == TPlusMicEnum.XSHG)
                            {
                                mic = "SH";
                            }
                            code = code + data.StockCode + "." + mic + "." + data.StockName + ",";
                        }
                    }
                    if (code != "")
                    {
                        code = code.Substring(0, code.Length - 1);
                        var message = new RSIStrategyMessage { Action = "Monitor", Message=code };
                        // OnRsiStrategyMessage also receives this message, but it acts only on
                        // Stockcode, so the grid stays as it is.
                        this.EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(message);
                    }
                    else
                    {
                        MessageBox.Warn("請先勾選！", "温馨提示");
                    }
                }
            }
            catch { }
        }
        /// <summary>
        ///checkbox(內容區)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickIsChecked(Boolean b)
        {
            try
            {
                // b is the state the row checkbox was just set to. Unchecking any row clears the
                // header box. Checking a row sets the header only if every row is checked, and the
                // loop returns at the first unchecked row. Only the header property changes here;
                // no row is touched.
                if (!b && IsSelectedAll != b)
                {
                    IsSelectedAll= b;
                }
                else if (b && IsSelectedAll != b)
                {
                    foreach (var data in StrategyStockSource)
                    {
                        if (!data.IsChecked)
                        {
                            return;
                        }
                    }
                    IsSelectedAll =b;
                }

            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, "Error!");
            }
        }
        /// <summary>
        ///checkbox(表頭)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickIsAllChecked(Boolean b)
        {
            try
            {
                // Copies the header state onto every row. A null collection throws, and the catch
                // reports it.
                foreach (var data in StrategyStockSource)
                {
                    data.IsChecked = b;
                }
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, "Error!");
            }
        }
        /// <summary>
        ///行情推送標的
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickRowLeftButton(RSIStockData  instrument)
        {
            if (instrument == null)
            {
                return;
            }
            // Builds the quote code from the row's code and market and tags the message with this
            // plugin's GroupId before publishing.
            var message = new H5QuoteCodeMessage { QuoteCode=new QuoteCode(instrument.StockCode, instrument.StockMic), IsOnlyRefreshMarket = true };
            message.GroupId = this.GroupId;
            this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }
        /// <summary>
        ///双击下单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickRowDoubleClick(RSIStockData  instrument)
        {
            if (instrument == null)
            {
                return;
            }
            var code = "";
            code = instrument.StockCode;
            // Only XSHE maps to .SZ here; every other market becomes .SH. The name follows with no
            // separator, so 000001 on XSHE named B gives 000001.SZB.
            if (instrument.StockMic == TPlusMicEnum.XSHE)
            {
                code = code + ".SZ";
            }
            else
            {
                code = code + ".SH";
            }
            code = code + instrument.StockName;
            //代码 
            var message1 = new PositionDoubleClickMessage { QuoteCode = new QuoteCode(instrument.StockCode, instrument.StockMic) };
            message1.GroupId = this.GroupId;
            this.EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(message1);
            //标的下单
            var message = new RSIStrategyMessage { Action= "OrderCode", Message = code};
            // The OrderCode action travels on the channel this class also listens to, and
            // OnRsiStrategyMessage ignores it because it acts only on Stockcode.
            this.EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubscribeQuote()
        {
            // RealtimeQuoteList holds the codes this instance last subscribed to. They are
            // cancelled and cleared first, so a new list does not leave old codes streaming.
            if (RealtimeQuoteList.Count != 0)
            {
                QuoteHelper.CancelSubscribeSnapshot(RealtimeQuoteList, this);
                RealtimeQuoteList.Clear();
            }
            // Up to 100 rows get a streaming snapshot subscription, handled by OnQuotePublished.
            // More rows get one batch request and no streaming, which also leaves
            // RealtimeQuoteList empty.
            if (StrategyStockSource.Count <= 100)
            {
                foreach (var data in StrategyStockSource)
                {
                    var quote = new QuoteCode();
                    quote.ProdCode = data.StockCode;
                    quote.MarketCode = data.StockMic;
                    RealtimeQuoteList.Add(quote);
                }
                if (RealtimeQuoteList.Count != 0)
                {
                    QuoteHelper.SubscribeSnapshot(RealtimeQuoteList, this, SubscribeType.Snapshot);
                }
            }
            else
            {
                var RealQuoteList = new List<QuoteCode>();
                foreach (var data in StrategyStockSource)
                {
                    var quote = new QuoteCode();
                    quote.ProdCode = data.StockCode;
                    quote.MarketCode = data.StockMic;
                    RealQuoteList.Add(quote);
                }
                List<QuoteSnapshot> Snapshots = null;
                // Snapshots is read right after this call returns. Rows are filled here only if
                // the callback has run by then; otherwise Snapshots stays null and no row changes.
                QuoteHelper.GetSnapshotList(RealQuoteList, snapshotList =>
                {
                    Snapshots = new List<QuoteSnapshot>(snapshotList);
                });
                if (Snapshots !=null)
                {
                    foreach (var snapshot in Snapshots)
                    {
                        // Rows are matched on both code and market, and only the first matching
                        // row is updated.
                        var instrument = StrategyStockSource.FirstOrDefault(s => s.StockCode == snapshot.ProdCode &&s.StockMic ==snapshot.Mic);
                        if (instrument != null)
                        {
                            instrument.ChangePct = snapshot.ChangePct;
                            instrument.LastPrice = snapshot.LastPrice;
                            // The divisors rescale the raw values for display: a circulation value
                            // of 2,500,000,000 becomes 25, and a total balance of 1,230,000
                            // becomes 123.
                            instrument.CirculationValue = snapshot.CirculationValue /100000000;
                            instrument.TotalBalance = snapshot.TotalBalance /10000;
                            // A name that came with the row is never overwritten. Only rows still
                            // holding the empty name set at creation take the snapshot's name.
                            if (instrument.StockName =="")
                            {
                                instrument.StockName = snapshot.Name; 
                            }

                        }
                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQuotePublished(Object sender, QuoteSnapshot quoteSnapshot)
        {
            try
            {
                // Runs for every pushed snapshot. Snapshots for codes not in the grid are ignored,
                // and any exception is swallowed.
                var instrument = StrategyStockSource.FirstOrDefault(s => s.StockCode == quoteSnapshot.ProdCode &&s.StockMic ==quoteSnapshot.Mic);
                if (instrument !=null)
                {
                    // The four fields change together only when the last price differs. A snapshot
                    // with the same price but a new change or turnover leaves those fields as they
                    // were.
                    if(instrument.LastPrice !=quoteSnapshot.LastPrice)
                    {
                        instrument.LastPrice =quoteSnapshot.LastPrice;
                        instrument.ChangePct =quoteSnapshot.ChangePct;
                        instrument.CirculationValue =quoteSnapshot.CirculationValue/100000000;
                        instrument.TotalBalance =quoteSnapshot.TotalBalance/10000;
                    }
                    if (instrument.StockName =="")
                    {
                        instrument.StockName = quoteSnapshot.Name; 
                    }
                }
            }
            catch { }
        }

         /// <summary>
        /// 接收過濾股票池數據
        /// </summary>
        /// <param name="message"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRsiStrategyMessage(RSIStrategyMessage message)
        {
            // Only Stockcode messages rebuild the grid. The Monitor and OrderCode messages this
            // class publishes on the same channel pass through untouched.
            if (message.Action == "Stockcode" && message.Message != null)
            {
                var StockCodelist = new ObservableCollection<RSIStockData>();
                var StockCodeList = message.Message.Split(',');
                foreach (var code in StockCodeList)
                {
                    if (code != null)
                    {
                        var RSIstock = new RSIStockData();
                        // Each entry must split into exactly two parts. 600000.SH gives 600000 on
                        // XSHG, 000001.SZ gives XSHE, and any other suffix is stored as the market
                        // unchanged. Entries such as an empty string, or a code with no suffix,
                        // are skipped.
                        var codes = code.Split('.');
                        if (codes.Length == 2)
                        {
                            RSIstock.StockCode = codes[0];
                            if (codes[1] == "SZ")
                            {
                                RSIstock.StockMic = TPlusMicEnum.XSHE;
                            }
                            else if (codes[1] == "SH")
                            {
                                RSIstock.StockMic = TPlusMicEnum.XSHG;
                            }
                            else
                            {
                                RSIstock.StockMic = codes[1];
                            }
                            // The reset values mark a row as not yet filled. The empty name in
                            // particular is what lets later snapshots supply the name.
                            RSIstock.IsChecked = false;
                            RSIstock.LastPrice = 0;
                            RSIstock.StockName = "";
                            RSIstock.ChangePct = 0;
                            StockCodelist.Add(RSIstock);
                        }
                    }
                }
                // The whole collection is replaced rather than edited, so earlier check marks are
                // gone. The header box is cleared to match before quotes are requested.
                IsSelectedAll = false;
                StrategyStockSource = StockCodelist;
                SubscribeQuote();
            }
        }
    }
}
