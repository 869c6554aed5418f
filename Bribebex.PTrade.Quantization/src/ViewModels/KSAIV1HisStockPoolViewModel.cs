/*
 * Loads a dated stock pool for the strategy template "KSAIV1" into a bindable list, keeps its
 * prices live, and hands rows to other panels. OnOpened fetches trading dates, picks the latest
 * trading weekday and assigns it to QueryDate, whose setter flags non-trading days and asks for a
 * reload. UpdateData lets only one load run at a time, on a worker task. The load rebuilds
 * StockPoolSource, sorts it and then calls SubscribeQuote, which fills open prices and either
 * subscribes live snapshots or takes a single batch of them. Row clicks turn "code.SZ/SH" strings
 * into quote codes and publish them as events, and export writes the codes to a CSV file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.TradeApi;
using QUABERIX.Adapter.Quote;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("KSAIV1HisStockPoolViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1HisStockPoolViewModel: Plugin
    {
        /// <summary>
        /// Trading dates as yyyyMMdd integers, from the exchange-date query. Null when that query
        /// failed, and in that case every weekday counts as a trading day.
        /// </summary>
        private List<int> allTradeDate;
        /// <summary>
        /// Codes currently subscribed through SubscribeSnapshot. They are kept so the next
        /// SubscribeQuote can cancel them before it subscribes the new pool.
        /// </summary>
        private List<QuoteCode> subscribeList;

        /// <summary>
        /// The collection is created here so the export command and the quote handler see an empty
        /// list, not null, before the first load.
        /// </summary>
        public KSAIV1HisStockPoolViewModel()
        {
            this.subscribeList = new List<QuoteCode>();
            StockPoolSource = new ObservableCollection<StockPoolData>();
        }

        public override async void OnOpened()
        {
            ExchangeDateQryRequest getDatesRequest;
            Reply<ExchangeDateQryResponse> getDatesReply;
            //获取交易日
            getDatesRequest = new ExchangeDateQryRequest(SecuUser);
            // The start date uses the same yyyyMMdd integer form as the lookups against
            // allTradeDate below.
            getDatesRequest.BeginExchDate = 20210101;

            getDatesReply = await SecuUser.Api.QueryExchangeDate(getDatesRequest);
            if (!getDatesReply.HasError)
            {
                // InitDate values feed the Contains checks in the loop below and in the QueryDate
                // setter.
                allTradeDate = getDatesReply.Result.Select(e => e.InitDate).ToList();
            }
            else
            {
                allTradeDate = null;
                InfoPrompt = "获取交易日失败,无法检测交易日规则。";
            }

            // Starts from yesterday and steps back up to 9 days to land on the latest weekday that
            // is also a known trading date; if none is found the last tried date is kept. Only the
            // chosen date is assigned, which triggers the QueryDate setter and may start a refresh.
            DateTime queryDate = DateTime.Now;
            for (int i = 1; i < 10; i++)
            {
                // Example: on a Monday, i=1 gives Sunday and i=2 gives Saturday, both rejected, so
                // i=3 picks Friday if it is in the list.
                queryDate = DateTime.Now.AddDays(-i);
                int date;
                // Formats the date to match InitDate, for example 5 March 2021 becomes 20210305.
                int.TryParse(queryDate.ToString("yyyyMMdd"), out date);
                if ((allTradeDate == null || allTradeDate.Contains(date)) && queryDate.DayOfWeek != DayOfWeek.Saturday && queryDate.DayOfWeek != DayOfWeek.Sunday)
                {
                    break;
                }
            }
            QueryDate = queryDate;

            //订阅实时行情
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            // The handler is removed before it is added, so opening the plugin more than once
            // never attaches it twice.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;

            // If the load started by the QueryDate setter is still running, IsIdle is false and
            // this call returns without doing anything.
            UpdateData();
        }

        public string InfoPrompt
        {
            get
            {
                return base.GetValue(() => InfoPrompt);
            }
            set
            {
                base.SetValue(() => InfoPrompt, value);
            }
        }

        public ObservableCollection<StockPoolData> StockPoolSource
        {
            get
            {
                return base.GetValue(() => StockPoolSource);
            }
            set
            {
                base.SetValue(() => StockPoolSource, value);
            }
        }

        public DateTime QueryDate
        {
            get
            {
                return base.GetValue(() => QueryDate);
            }
            set
            {
                // The callback repeats the weekday and trading-date test. It reloads even for a
                // non-trading day, and the prompt only warns about it.
                base.SetValue(() => QueryDate, value, () =>
                {
                    int date;
                    int.TryParse(QueryDate.ToString("yyyyMMdd"), out date);
                    if ((allTradeDate == null || allTradeDate.Contains(date)) && QueryDate.DayOfWeek != DayOfWeek.Saturday && QueryDate.DayOfWeek != DayOfWeek.Sunday)
                    {
                        InfoPrompt = "";
                    }
                    else
                    {
                        InfoPrompt = "该日期为非交易日";
                    }
                    UpdateData();
                });
            }
        }

        public ICommand QueryCommand
        {
            get
            {
                // Each read of the property builds a new command object that wraps the same
                // method.
                return new DelegateCommand(Query);
            }
        }

        public ICommand RowLeftButtonClickCommand
        {
            get
            {
                return new DelegateCommand<StockPoolData>(RowLeftButtonClick);
            }
        }

        public ICommand RowDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<StockPoolData>(RowDoubleClick);
            }
        }

        public ICommand ExportDataCommand
        {
            get
            {
                return new DelegateCommand(ExportData);
            }
        }

        /// <summary>
        /// Clears any non-trading-day warning before it reloads for the current QueryDate.
        /// </summary>
        private void Query()
        {
            InfoPrompt = "";
            UpdateData();
        }

        private void RowLeftButtonClick(StockPoolData data)
        {
            if (data == null)
            {
                return;
            }
            // A code such as "000001.SZ" splits into the number and the exchange suffix. Codes
            // without exactly one dot are ignored with no message.
            var stockCode = data.StockCode.Split('.');
            if (stockCode.Length == 2)
            {
                // Suffixes other than SZ or SH leave the prefix empty in the parameter passed to
                // the wizard lookup.
                string tokenPrefix = "";
                if (stockCode[1] == "SZ")
                {
                    tokenPrefix = "SZSE.";
                }
                else if (stockCode[1] == "SH")
                {
                    tokenPrefix = "SHSE.";
                }

                List<string> Parameters = new List<string>();
                Parameters.Add(tokenPrefix);
                // Only the first match is used, and its product and market codes become the
                // published QuoteCode.
                var hq = QuaberixContext.QuoteAdapter.GetKeyboradWizard(stockCode[0], 20, Parameters).FirstOrDefault();

                if (hq == null)
                {
                    MessageBox.Error($"未找到{stockCode[0]}的行情标识", "提示");
                    return;
                }
                // The message carries this plugin's GroupId and asks only for a market refresh.
                var args = new H5QuoteCodeMessage()
                {
                    QuoteCode = new QuoteCode(hq.ProdCode, hq.MarketCode),
                    IsOnlyRefreshMarket = true
                };
                args.GroupId = this.GroupId;
                EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(args);
            }
        }

        private void RowDoubleClick(StockPoolData data)
        {
            if (data == null)
            {
                return;
            }
            // Resolves the code the same way as a single click, but publishes a
            // PositionDoubleClickMessage with EntrustBS set to '1'.
            var stockCode = data.StockCode.Split('.');
            if (stockCode.Length == 2)
            {
                string tokenPrefix = "";
                if (stockCode[1] == "SZ")
                {
                    tokenPrefix = "SZSE.";
                }
                else if (stockCode[1] == "SH")
                {
                    tokenPrefix = "SHSE.";
                }
                List<string> Parameters = new List<string>();
                Parameters.Add(tokenPrefix);
                var hq = QuaberixContext.QuoteAdapter.GetKeyboradWizard(stockCode[0], 20, Parameters).FirstOrDefault();
                if (hq == null)
                {
                    MessageBox.Error($"未找到{stockCode[0]}的行情标识", "提示");
                    return;
                }

                var args = new Bribebex.PTrade.Core.PositionDoubleClickMessage() { QuoteCode = new QuoteCode(hq.ProdCode, hq.MarketCode), EntrustBS = '1' };
                args.GroupId = this.GroupId;
                EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(args);
            }
        }

        private void ExportData()
        {
            // The export holds only the StockCode column, one code per line, with no header row.
            var exportList = StockPoolSource;
            if (exportList.Count <= 0)
            {
                MessageBox.Error("暂无数据可导出", "提示");
                return;
            }
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Title = "Export Data To CSV";
            //文件名扩展名  
            saveFileDialog.Filter = "csv files(*.csv)|*.csv|All files(*.*)|*.*";
            //默认文件名  
            saveFileDialog.FileName = string.Format("{0}_strategy_{1}.csv", QueryDate.ToString("yyyyMMdd"), "invest");
            //保持对话框中最近访问的目录  
            saveFileDialog.RestoreDirectory = true;
            bool? result = saveFileDialog.ShowDialog();
            if (result == true && result.HasValue)
            {
                // FileMode.Create overwrites an existing file. The text is written in the GBK
                // encoding.
                using (StreamWriter sw = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create), Encoding.GetEncoding("GBK")))
                {
                string value = "";
                foreach (var column in exportList)
                {
                    value = column.StockCode;
                    sw.WriteLine(value);
                }
                sw.Close();
                }
                MessageBox.Info("已成功导出为csv文件", "成功");
            }
        }

        /// <summary>
        /// Rows are matched on ProdCode alone, so the first row with that code gets the update.
        /// Snapshots for codes that are not in the pool are ignored.
        /// </summary>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            var stock = StockPoolSource.FirstOrDefault(s => s.Code == snapshot.ProdCode);
            if (stock != null)
            {
                stock.LastPrice = snapshot.LastPrice;
                if (stock.OpenPrice > 0m && stock.LastPrice > 0m)
                {
                    // Example: open 10.00 and last 10.50 give (0.50 / 10.00) * 100 = 5. The check
                    // is skipped when the open is 0, which is what GetTodayOpen returns on
                    // failure.
                    stock.ChangePct = (stock.LastPrice - stock.OpenPrice) / stock.OpenPrice * 100;
                }
                // The name starts empty from the load and is filled once, from the first snapshot
                // that has it.
                if (stock.StockName == "")
                {
                    stock.StockName = snapshot.Name;
                }
            }
        }

        private void UpdateData()
        {
            // IsIdle acts as a guard that lets only one load run. Requests that arrive while a
            // load is running are dropped, not queued.
            if (!IsIdle)
            { return; }
            IsIdle = false;
            // The load and the quote setup run on a thread-pool task. IsIdle is reset at the end
            // of GetHisStockPoolData.
            System.Threading.Tasks.Task.Run(() => { GetHisStockPoolData(); });
        }

        private void SubscribeQuote()
        {
            //取消历史订阅
            if (this.subscribeList.Count != 0)
            {
                QuoteHelper.CancelSubscribeSnapshot(this.subscribeList, this);
                this.subscribeList.Clear();
            }

            // For pools of up to 200 rows it subscribes live snapshots. Larger pools get a single
            // snapshot batch and no subscription.
            if (StockPoolSource.Count <= 200)
            {
                var tempDate = QueryDate;
                long tempDate2 = long.Parse(tempDate.ToString("yyyyMMdd"));
                foreach (var each in StockPoolSource)
                {
                    // The open is taken from the day bar for QueryDate, not from the current day,
                    // so the change is measured against that date's open.
                    each.OpenPrice = GetTodayOpen(each.Code, each.Mic, tempDate2);
                    QuoteCode qcode = new QuoteCode
                    {
                        ProdCode = each.Code,
                        MarketCode = each.Mic
                    };
                    this.subscribeList.Add(qcode);
                }

                if (this.subscribeList.Count != 0)
                {
                    QuoteHelper.SubscribeSnapshot(this.subscribeList, this);
                }
            }
            else
            {
                var tempList = new List<QuoteCode>();
                var tempDate = QueryDate;
                long tempDate2 = long.Parse(tempDate.ToString("yyyyMMdd"));
                foreach (var each in StockPoolSource)
                {
                    each.OpenPrice = GetTodayOpen(each.Code, each.Mic, tempDate2);
                    QuoteCode qcode = new QuoteCode
                    {
                        ProdCode = each.Code,
                        MarketCode = each.Mic
                    };
                    tempList.Add(qcode);
                }
                List<QuoteSnapshot> Snapshots = null;

                // The callback copies the returned snapshots into the local list that the loop
                // below reads.
                QuoteHelper.GetSnapshotList(tempList, (snapshotList) =>
                {
                    Snapshots = new List<QuoteSnapshot>(snapshotList);
                });

                // In this branch each matched row ends with the snapshot's own ChangePct and
                // LastPrice, and its name is filled if it is still empty.
                if (Snapshots != null)
                {
                    foreach (var snapshot in Snapshots)
                    {
                        var stock = StockPoolSource.FirstOrDefault(s => s.Code == snapshot.ProdCode);
                        if (stock != null)
                        {
                            if (stock.OpenPrice > 0m && stock.LastPrice > 0m)
                            {
                                stock.ChangePct = (stock.LastPrice - stock.OpenPrice) / stock.OpenPrice * 100;
                            }
                            stock.ChangePct = snapshot.ChangePct;
                            stock.LastPrice = snapshot.LastPrice;

                            if (stock.StockName == "")
                            {
                                stock.StockName = snapshot.Name;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requests a single forward-adjusted daily bar whose start and end are both the given
        /// yyyyMMdd date.
        /// </summary>
        private decimal GetTodayOpen(string prodCode, string marketCode, long date)
        {
            try
            {
                var list = QuoteHelper.GetKlineByRange(prodCode, marketCode, date, date, period: KLinePeriod.Period1Day, mode: RightRecoveryMode.ForwardAdjusted);
                if (list != null && list.Count == 1)
                {
                    // The value returned as the "open" is the day bar's OpenPrice; any result other
                    // than exactly one bar for the date, or any exception, yields 0, which callers
                    // treat as "no open" and skip the percentage.
                    return list[0].OpenPrice;
                }
                return 0m;
            }
            catch
            {
                return 0m;
            }
        }

        private void GetHisStockPoolData()
        {
            // Clearing the collection first means the view shows an empty list while the query
            // runs, or after it throws.
            StockPoolSource = new ObservableCollection<StockPoolData>();
            try
            {
                // The template query takes the date as a "date" parameter in yyyyMMdd text.
                IList<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string,string>("date", this.QueryDate.ToString("yyyyMMdd"))
                };
                var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery("KSAIV1", "to_calculate", "stock_pool", list);
                List<StockPoolData> datasource = new List<StockPoolData>();
                if (result.ErrorNo == 0 && result.Result.zalbelix_trade_stock_list != null)
                {
                    foreach (var each in result.Result.zalbelix_trade_stock_list)
                    {
                        if (each.code != null)
                        {
                            StockPoolData item = new StockPoolData();
                            // Suffix SZ maps to market "SZSE" and SH maps to "SSE". Other suffixes
                            // leave Mic unset, and codes without one dot leave Code unset, yet the
                            // row is still added.
                            var code = each.code.Split('.');
                            if (code.Length == 2)
                            {
                                item.Code = code[0];
                                if (code[1] == "SZ")
                                {
                                    item.Mic = "SZSE";
                                }
                                else if (code[1] == "SH")
                                {
                                    item.Mic = "SSE";
                                }
                            }
                            // Rows start with no price, name or change, and the quote updates fill
                            // these fields in later.
                            item.LastPrice = 0m;
                            item.StockName = "";
                            item.ChangePct = 0m;
                            item.Industry = each.HY;
                            item.IsChecked = false;
                            item.Region = each.DY;
                            item.StockCode = each.code;
                            item.StrategyCombo = each.model;
                            datasource.Add(item);
                        }
                    }
                    // Length is weighted by 2, so a longer StrategyCombo sorts first and equal
                    // lengths fall back to string order. Example: "AB" against "A" gives 1 + (-1 *
                    // 2) = -1, so "AB" comes first.
                    datasource.Sort((a,b)=> a.StrategyCombo.CompareTo(b.StrategyCombo) + b.StrategyCombo.Length.CompareTo(a.StrategyCombo.Length)*2);
                }
                else
                {
                    // On an error the prompt shows the server's ErrorInfo, and the empty list
                    // below still replaces the pool and cancels the old subscriptions.
                    InfoPrompt = result.ErrorInfo;
                }
                StockPoolSource = new ObservableCollection<StockPoolData>(datasource);
                // Runs after the new collection is set, because SubscribeQuote reads
                // StockPoolSource for codes and open prices.
                SubscribeQuote();
                IsIdle = true;
            }
            catch (Exception ex)
            {
                InfoPrompt = ex.Message;
                // IsIdle is restored here as well, so a failed load never blocks later refreshes.
                IsIdle = true;
            }
        }
    }
}
