/*
 * Keeps a UI-bound list of grid-trade order records and keeps their fill amount, fill price and
 * status current from entrust query responses. AddDealInfo inserts a record on the UI dispatcher,
 * then asks the entrust data source for an existing response and passes it to UpdateResponse.
 * UpdateResponse pushes responses into a bounded queue, which a thread started in SetContainer
 * drains through Update. SetContainer also subscribes this region for the stock, futures hedge and
 * option open accounts and sets the trade date; OnClosed cancels the subscription, completes the
 * queue so that thread ends, and detaches the market event. Export and import commands write or
 * read the list as comma-separated text with one header row.
 */
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.GridTrade
{
    public class GTEntrustHoldMonitorRegion : Region, IUpdateResponse
    {
        /// <summary>
        /// Bounded to 2000 items, so Add blocks the producer while the queue is full until the
        /// consumer thread catches up.
        /// </summary>
        readonly BlockingCollection<Response> _queue = new BlockingCollection<Response>(2000);
        /// <summary>
        /// The single consumer of _queue; SetContainer replaces it only when it is null or has
        /// finished.
        /// </summary>
        private Thread reviewThread = null;
        /// <summary>
        /// Current trading day as an eight-digit yyyyMMdd integer; only option responses are
        /// matched against it, since their lookup uses no date from the response.
        /// </summary>
        private int TradeDate = -1;
        /// <summary>
        /// Static, so one lock is shared by every instance; it guards EntrustHoldMonitors across
        /// the UI thread, the consumer thread and import.
        /// </summary>
        private static object lockThis = new object();

        public ObservableCollection<GTEntrustHoldMonitor> EntrustHoldMonitors
        {
            get => GetValue(() => EntrustHoldMonitors);
            set => SetValue(() => EntrustHoldMonitors, value);
        }

        /// <summary>
        /// JsonIgnore keeps the commands out of serialized state; each read of the property builds
        /// a new RelayCommand.
        /// </summary>
        [JsonIgnore]
        public ICommand ExportCommand => new RelayCommand(() =>
        {
            //打开一个保存文件的对话框，如果用户点击了保存，则将数据保存到文件中
            if (EntrustHoldMonitors.Count > 0)
            {
                // Export does nothing at all when the list is empty.
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "txt files (*.txt)|*.txt";
                if (saveFileDialog.ShowDialog() == true)
                {
                    var filePath = saveFileDialog.FileName;
                    SaveToFile(filePath);
                }
            }
        });

        [JsonIgnore]
        public ICommand ImportCommand => new RelayCommand(() =>
        {
            // The message shows the column order LoadFromFile expects, the same header SaveToFile
            // writes; the loader skips the first line whatever it contains.
            var mString = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
                                                "委托日期", "委托时间", "标的Code", "标的名称", "方向", "期货方向", "委托数量", "委托价格", "委托编号", "成交数量", "成交均价");
            MessageBox.Show("文本内容格式如下：\r\n" + mString);
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "txt files (*.txt)|*.txt";
            if (openFileDialog.ShowDialog() == true)
            {
                var filePath = openFileDialog.FileName;
                LoadFromFile(filePath);
            }
        });

        [JsonIgnore]
        public ICommand ClearCommand => new RelayCommand(() =>
        {
            // Taken so clearing cannot interleave with a lookup on the consumer thread or a row
            // being added.
            lock (lockThis)
            {
                EntrustHoldMonitors.Clear();
            }
        });

        private void SaveToFile(string filePath)
        {
            //本方法用于将EntrustHoldMonitors的数据保存到文本文件中
            //文本文件的格式如下：
            //委托日期，委托时间，标的Code，标的名称，方向，期货方向，委托数量，委托价格，委托编号，成交数量，成交均价
            //每一行代表一个GTEntrustHoldMonitor对象的数据
            var fileInfo = new FileInfo(filePath);
            // Creating the folder first keeps FileMode.Create from failing on a missing directory.
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }
            try
            {
                //将数据保存到文件中
                var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                var streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
                //写入标题行
                var str = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
                                                "委托日期", "委托时间", "标的Code", "标的名称", "方向", "期货方向", "委托数量", "委托价格", "委托编号", "成交数量", "成交均价");
                streamWriter.WriteLine(str);
                foreach (var item in EntrustHoldMonitors)
                {
                    // The date is prefixed with an apostrophe, which LoadFromFile strips again; a
                    // null date is written as a lone apostrophe.
                    var line = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
                                                "'" + item.EntrustDate?.ToString(), item.EntrustTime, item.StockCode, item.StockName, item.Direction,
                                                item.FutureDirection, item.EntrustAmount, item.EntrustPrice,
                                                item.EntrustNo, item.DealAmount, item.DealPrice);
                    streamWriter.WriteLine(line);
                }
                // Closing the writer flushes its buffered text to the stream before the success
                // message.
                streamWriter.Close();
                fileStream.Close();
                MessageBox.Show(string.Format("文件：{0}，{1}", filePath, "成功将数据保存到文件中！"));
            }
            catch
            {
                MessageBox.Show(string.Format("文件：{0}，{1}", filePath, "无法将数据保存到文件中！"));
            }
        }

        private void LoadFromFile(string filePath)
        {
            //本方法用于从文件中读取数据，并将数据加载到EntrustHoldMonitors中
            //每一行代表一个GTEntrustHoldMonitor对象的数据
            var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            var streamReader = new StreamReader(fileStream, Encoding.UTF8);

            try
            {
                string line = "";
                string[] parts;
                // The first line is dropped as the header without being checked.
                bool bHeader = true;
                var seperator = new string[] { "," };
                //从文件中读取数据，将文件中的数据转换成GTEntrustHoldMonitor对象的数据
                while ((line = streamReader.ReadLine()) != null)
                {
                    if (bHeader)
                    {
                        bHeader = false;
                        continue;
                    }
                    line = line.Trim();
                    // StringSplitOptions.None keeps empty fields, so columns stay at fixed
                    // positions and an empty futures direction at index 5 can be seen; a line with
                    // fewer than eleven fields throws and ends the import.
                    parts = line.Split(seperator, StringSplitOptions.None);
                    var entrustHoldMonitor = new GTEntrustHoldMonitor();
                    if (parts[0].Contains("'"))
                    {
                        parts[0] = parts[0].TrimStart('\'');
                    }
                    entrustHoldMonitor.EntrustDate = int.Parse(parts[0]);
                    entrustHoldMonitor.EntrustTime = int.Parse(parts[1]);
                    var Code = parts[2];
                    if (Code.Contains("'"))
                    {
                        Code = Code.TrimStart('\'');
                    }
                    // Short codes are left-padded to six digits, so "2" becomes "000002" before
                    // the quote lookup.
                    if (Code.Length < 6)
                    {
                        Code = Code.PadLeft(6, '0');
                    }
                    entrustHoldMonitor.StockCode = Code;
                    // The name comes from the A-share quote list by code, not from the file's name
                    // column.
                    entrustHoldMonitor.StockName = QuoteHelper.GetQuoteCode(Code, QuoteHelper.AStockFilter, false).Name;
                    // Any value other than "买", including an empty field, becomes Sell.
                    entrustHoldMonitor.Direction = parts[4] == "买" ? EntrustBS.Buy : EntrustBS.Sell;
                    if (parts[5] == "")
                    {
                        entrustHoldMonitor.FutureDirection = null;
                    }
                    else
                    {
                        // A non-empty value other than "买" becomes OffSet.
                        entrustHoldMonitor.FutureDirection = parts[5] == "买" ? FuturesDirection.Open : FuturesDirection.OffSet;
                    }
                    entrustHoldMonitor.EntrustAmount = int.Parse(parts[6]);
                    entrustHoldMonitor.EntrustPrice = double.Parse(parts[7]);
                    entrustHoldMonitor.EntrustNo = parts[8];
                    entrustHoldMonitor.DealAmount = int.Parse(parts[9]);
                    entrustHoldMonitor.DealPrice = double.Parse(parts[10]);
                    // Rows are added one by one, so when a later line fails the rows already
                    // parsed stay in the list.
                    lock (lockThis)
                    {
                        EntrustHoldMonitors.Add(entrustHoldMonitor);
                    }
                }

                MessageBox.Show(string.Format("文件：{0}，{1}", filePath, "导入文件成功！"));
            }
            catch (Exception e)
            {
                // Any parse or lookup error on any line reports the exception text.
                MessageBox.Show(e.Message + "导入测试文本出错！");
            }
            finally
            {
                // Runs on success and failure, closing the reader and the file opened before the
                // try.
                streamReader.Close();
                fileStream.Close();
            }
        }

        public GTEntrustHoldMonitorRegion()
        {
            EntrustHoldMonitors = new ObservableCollection<GTEntrustHoldMonitor>();
        }

        /// <summary>
        /// Starts the queue consumer, subscribes the accounts and sets the trade date.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            //开始复盘
            if (reviewThread == null || reviewThread.IsAlive == false)
            {
                reviewThread = new Thread(() =>
                {
                    // Blocks while the queue is empty and ends once CompleteAdding has been called
                    // and the remaining items are consumed.
                    foreach (var item in _queue.GetConsumingEnumerable())
                    {
                        Update(item);
                    }
                });
                reviewThread.Start();
            }
            //加载多个普通账户资金账号信息
            var account1 = ((QCControl)Container).GetAccount(OptionGroupAccountType.StockAccount);
            SetAccount(account1);

            var account2 = ((QCControl)Container).GetAccount(OptionGroupAccountType.FuturesHedgeAccount);
            SetAccount(account2);

            var account3 = ((QCControl)Container).GetAccount(OptionGroupAccountType.OptionOpenAccount);
            SetAccount(account3);
            //加载即获取当前交易日
            TradeDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            // Removing before adding keeps repeated SetContainer calls from attaching the handler
            // twice.
            QuaberixContext.QuoteAdapter.OnMarketInitialized -= QuoteAdapter_OnMarketInitialized;
            QuaberixContext.QuoteAdapter.OnMarketInitialized += QuoteAdapter_OnMarketInitialized;
        }

        private void QuoteAdapter_OnMarketInitialized(object sender, ServerInfo serverInfo, MarketInfo marketInfo)
        {
            // Refreshes the trade date when the market initializes, so option matching follows a
            // new trading day.
            TradeDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
        }

        public void SetAccount(Account account)
        {
            if (account == null)
            {
                return;
            }
            // Registers this region at high level for this account's entrust data.
            SELLAFENContext.EntrustData.AddSubscriber(account.AccountID, this, SubscriberLevel.Hight);
            SELLAFENUserContext.Logger.LogInfo($">> EntrustHoldMonitorRegion.SubscribeEntrust 设置委托复盘账号{account.AccountID}[{account.AccountType}]监控	{this.GetHashCode()}");

        }
        /// <summary>
        /// Runs on the consumer thread; only the lookup is locked, and the matched record's fill
        /// and status fields are set after the lock is released.
        /// </summary>
        private void Update(Response response)
        {
            GTEntrustHoldMonitor entrustHoldMonitor = null;
            if (response is StockEntrustQueryResponse)
            {
                var key = response as StockEntrustQueryResponse;
                var entrustKey = key.EntrustNo.ToString();
                lock (lockThis)
                {
                    // Stock orders match on the entrust number as text plus the response's own
                    // date; the first match wins and no match is ignored.
                    entrustHoldMonitor = EntrustHoldMonitors.FirstOrDefault(e => e.EntrustNo == entrustKey && e.EntrustDate == key.EntrustDate);
                }
                if (entrustHoldMonitor != null)
                {
                    entrustHoldMonitor.DealAmount = key.BusinessAmount;
                    entrustHoldMonitor.DealPrice = key.BusinessPrice;
                    entrustHoldMonitor.Status = key.EntrustStatus;
                }
            }
            else if (response is FutureEntrustQueryResponse)
            {
                var key = response as FutureEntrustQueryResponse;
                // Futures records are keyed by a value built from the response, not by its raw
                // entrust number.
                var entrustKey = ArbitrageHelper.GetFutureKey(key);

                lock (lockThis)
                {
                    entrustHoldMonitor = EntrustHoldMonitors.FirstOrDefault(e => e.EntrustNo == entrustKey && e.EntrustDate == key.EntrustDate);
                }
                if (entrustHoldMonitor != null)
                {
                    entrustHoldMonitor.DealAmount = key.BusinessAmount;
                    entrustHoldMonitor.DealPrice = key.BusinessPrice;
                    entrustHoldMonitor.Status = key.EntrustStatus;
                }
            }
            else if (response is OptionEntrustItem)
            {
                var key = response as OptionEntrustItem;
                var entrustKey = key.GetEntrustKey();
                lock (lockThis)
                {
                    // Option responses are matched on their entrust key and TradeDate; responses
                    // of any other type fall through all branches unchanged.
                    entrustHoldMonitor = EntrustHoldMonitors.FirstOrDefault(e => e.EntrustNo == entrustKey && e.EntrustDate == TradeDate);
                }
                if (entrustHoldMonitor != null)
                {
                    entrustHoldMonitor.DealAmount = key.BusinessAmount;
                    entrustHoldMonitor.DealPrice = key.BusinessPrice;
                    entrustHoldMonitor.Status = key.EntrustStatus;
                }
            }
        }

        public void AddDealInfo(int EntrsutTime, EntrustBS entrustBS, FuturesDirection? futuresDirection, int EntrustAmount, double EntrustPrice, string key, int BusinessAmount, double BusinessPrice, string UnderlyingCode, string Market, GridTradeOrderType Describer, Account account, GTMonitorItem orderItem)
        {
            // Invoke runs synchronously on the UI thread, so the caller waits until the record is
            // inserted and the response lookup is done.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    lock (lockThis)
                    {
                        // The record goes into the list of the region held by the GridTrade
                        // container, reached through that cast; after OnClosed the container is
                        // null and the exception is logged below.
                        var entrustHoldMonitors = ((GridTrade)Container).EntrustHoldMonitorRegion.EntrustHoldMonitors;
                        var index = 0;
                        // The date comes from the clock, not TradeDate; Status starts as Cancel
                        // until a response overwrites it. Option is tested before futures for
                        // TriggerType, and any other item counts as stock.
                        var entrustHoldMonitor = new GTEntrustHoldMonitor
                        {
                            EntrustDate = int.Parse(DateTime.Now.ToString("yyyyMMdd")),
                            EntrustTime = EntrsutTime,
                            StockCode = UnderlyingCode,
                            StockName = QuaberixContext.QuoteAdapter.GetSnapshotByCache(UnderlyingCode, Market)?.Name,
                            Direction = entrustBS,
                            FutureDirection = futuresDirection,
                            EntrustAmount = EntrustAmount,
                            EntrustPrice = EntrustPrice,
                            EntrustNo = key,
                            DealAmount = BusinessAmount,
                            DealPrice = BusinessPrice,
                            Describer = Describer,
                            Status = EntrustStatus.Cancel,
                            TriggerType = orderItem is GTOptionMonitorItem ? UnderlyingTypeEnum.Option : orderItem is GTFuturesMonitorItem ? UnderlyingTypeEnum.Future : UnderlyingTypeEnum.Stock,
                            AccountID = account != null ? account.AccountID : default
                        };
                        // Index 0 puts the newest order at the top of the list.
                        entrustHoldMonitors.Insert(index, entrustHoldMonitor);
                    }

                    SELLAFENUserContext.Logger.LogDebug(key + "，委托复盘，插入数据，标的代码" + UnderlyingCode + "数据生成");
                    if (account != null)
                    {
                        // For option open accounts the key is prefixed with the underlying code;
                        // for others the null prefix leaves the key alone. A found response goes
                        // through the queue, so Update applies it after this insert.
                        var response = SELLAFENContext.EntrustData.GetResponse((account.AccountType == OptionGroupAccountType.OptionOpenAccount ? UnderlyingCode : null) + key, account, false);
                        if (response != null)
                        {
                            UpdateResponse(response);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is only logged; the record may already have been inserted.
                    SELLAFENUserContext.Logger.LogException(ex);

                }
            });
        }

        public void UpdateResponse(QueryResponse response)
        {
            // Responses arriving after OnClosed are not queued.
            if (!_queue.IsAddingCompleted)
            {
                try
                {
                    // Can block while 2000 items are waiting; the catch handles the queue being
                    // completed between the check and this call.
                    _queue.Add(response);
                }
                catch (InvalidOperationException)
                {
                    // The queue was completed after the check above; the response is dropped.
                }
            }
        }

        public override void OnClosed()
        {
            // Asks the entrust data source to drop this region as a subscriber.
            SELLAFENContext.EntrustData.CancelSubscriber("", this, SubscriberLevel.Low);
            SELLAFENUserContext.Logger.LogInfo($">> EntrustHoldMonitorRegion.OnClosed 关闭委托复盘监控.	{this.GetHashCode()}");

            // After this the consumer finishes the queued responses and exits, and later
            // UpdateResponse calls are dropped.
            _queue.CompleteAdding();
            Container = null;
            QuaberixContext.QuoteAdapter.OnMarketInitialized -= QuoteAdapter_OnMarketInitialized;

        }
    }
}
