/*
 * Shows the stock list of a selected pool and keeps its prices current. Opening the page, choosing
 * a pool, refreshing or a minute-long timer tick all go through Reset, which starts PriceQuery on
 * a worker task. PriceQuery fetches the pool's codes as JSON, fills names and prices from a
 * one-time snapshot, replaces StockPoolSource and then moves the tick subscriptions to the new
 * rows. Published ticks then update matching rows in place. IsIdle blocks a second query while one
 * runs, and _forceRefresh makes the next query rebuild the table even if the codes have not
 * changed.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Text;
using System.IO;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 股票池
    /// </summary>
    [Export("WQuantStockPoolViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WQuantStockPoolViewModel : QueryPlugin
    {
        #region 属性
        public string TradeName
        {
            get { return GetValue(() => TradeName); }
            set { SetValue(() => TradeName, value); }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }
        
        //股票池 ObservableCollection<StockPoolData>
        public ObservableCollection<StockPoolData> StockPoolSource
        {
            get { return GetValue(() => StockPoolSource); }
            set { SetValue(() => StockPoolSource, value); }
        }
        #endregion

        /// <summary>
        /// Codes currently subscribed for tick snapshots. CancelCurrentPriceQuote unsubscribes them
        /// and refills this list from StockPoolSource, so it always matches the last table it
        /// subscribed.
        /// </summary>
        List<QuoteCode> _listCurrentQuote;

        /// <summary>
        /// 当前股票池参数
        /// </summary>
        string _strParam;

        #region 导出股票池数据命令
        public ICommand ExportDataCommand
        {
            // A new DelegateCommand is built each time the property is read, and it always runs
            // Execute.
            get { return new DelegateCommand(this.Execute); }
        }
        #endregion

        #region 命令执行(导出数据)
        private void Execute()
        {
            // With an empty table an error is shown and no save dialog opens.
            if (StockPoolSource.Count <= 0)
            {
                MessageBox.Error("没有要导出的数据。", "系统提示");
                return;
            }
            var itemListSource = StockPoolSource;
            //创建导出文件的存储路径
            var fd = new SaveFileDialog();
            //对话框标题
            fd.Title = "导出ExcelFile文件";
            //文件后缀名
            fd.Filter = "TxtFile文件|*.txt";
            //默认文件名
            fd.FileName = string.Format("TestStockPool");
            //记忆位置
            fd.RestoreDirectory = true;
            if (fd.ShowDialog() == true)
            {
                try
                {
                    // FileMode.Create overwrites an existing file. Each line holds one StockCode
                    // exactly as the query returned it, such as "600000.SH", written in GB2312.
                    using (StreamWriter sw = new StreamWriter(new FileStream(fd.FileName, FileMode.Create), Encoding.GetEncoding("GB2312")))
                    {
                        foreach (var item in itemListSource)
                        {
                            sw.WriteLine(item.StockCode);
                        }
                        sw.Close();
                    }
                    MessageBox.Info("导出数据成功。", "提示");
                }
                catch (Exception ex)
                {
                    MessageBox.Error(ex.Message, "系统提示");
                }
            }
        }
        #endregion


        /// <summary>
        /// 强制刷新标识
        /// </summary>
        bool _forceRefresh;

        /// <summary>
        /// 价格定时器
        /// </summary>
        Timer m_timerPrice;

        /// <summary>
        /// 构造函数
        /// </summary>
        public WQuantStockPoolViewModel()
        {
            this._listCurrentQuote = new List<QuoteCode>();
            StockPoolSource = new ObservableCollection<StockPoolData>();
        }

        /// <summary>
        /// 页面激活时
        /// </summary>
        public override void OnOpened()
        {
            // Removing the handler before adding it means reopening the page leaves one
            // subscription, not two that would each handle every quote.
            QuaberixContext.QuoteAdapter.OnPublished -= m_quote_OnPublished;
            QuaberixContext.QuoteAdapter.OnPublished += m_quote_OnPublished;

            //初始化定时器 60秒
            if (m_timerPrice == null)
            {
                // The timer is created only once. With AutoReset it fires every 60000 ms, on a
                // thread-pool thread, until stopped.
                m_timerPrice = new System.Timers.Timer(60000) { AutoReset = true };
                m_timerPrice.Elapsed += PriceTimer_Elapsed;
            }
            m_timerPrice.Start();

            // Starts the first query for the current pool, if one is selected.
            Reset();
        }

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="param"></param>
        public override void UpdateParam(object param)
        {
            // The parameter must be a string array with at least two items: [0] identifies the
            // pool and [1] is its display name. Choosing the same pool again returns early with no
            // new query.
            string[] strParam = param as string[];
            if (this._strParam == strParam[0])
                return;
            this._strParam = strParam[0];
            TradeName = strParam[1];
            // A new pool forces a table rebuild even when its codes equal the old list's.
            ForceReset();
        }

        /// <summary>
        /// 异步刷新
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // Setting IsIdle first lets Reset's busy check pass, so a refresh starts even while a
            // query is marked as running.
            this.IsIdle = true;
            ForceReset();
            // The returned task finishes after the short delay; it does not wait for the query,
            // which runs on its own task.
            await Task.Delay(1);
        }

        /// <summary>
        /// 股票池查询(查询股票列表及行情快照，并推送Tick价格刷新订阅)
        /// </summary>
        private void PriceQuery()
        {
            try
            {
                List<StockPoolData> quoteList = new List<StockPoolData>();
                // An ErrorNo of 0 means Result holds a JSON array of code strings.
                var result = QuantizationStatic.GetApi().WQuantQuery("stock_pool", "stock_list", this._strParam);
                if (result.ErrorNo == 0)
                {
                    var stockList = JsonConvert.DeserializeObject<List<string>>(result.Result);
                    foreach (var stockCode in stockList)
                    {
                        if (String.IsNullOrEmpty(stockCode))
                            continue;
                        var sp = new StockPoolData();
                        // "000001.SZ" gives Code "000001" and Mic "XSHE", and "600000.SH" gives
                        // "XSHG". Other suffixes, or a code with no single dot, leave Code or Mic
                        // unset, but the row is still added.
                        var arr = stockCode.Split('.');
                        if (arr.Length == 2)
                        {
                            sp.Code = arr[0];
                            if (arr[1] == "SZ")
                            {
                                sp.Mic = "XSHE";
                            }
                            else if (arr[1] == "SH")
                            {
                                sp.Mic = "XSHG";
                            }
                        }

                        sp.IsChecked = false;
                        sp.LastPrice = 0;
                        sp.StockName = "";
                        sp.ChangePct = 0;
                        sp.ChangePct5 = 0;
                        sp.TurnoverRatio = 0;
                        sp.IsChecked = false;
                        sp.StockCode = stockCode;
                        quoteList.Add(sp);
                    }
                }
                else
                {
                    // This error text shows the default empty-pool prompt; any other error is
                    // shown as is. quoteList stays empty, so the branch below clears the table.
                    if (result.ErrorInfo.Contains("没有该策略信息"))
                    {
                        InfoPrompt = "暂无股票池数据";
                    }
                    else
                    {
                        InfoPrompt = result.ErrorInfo;
                    }
                }

                if (quoteList.Count > 0)
                {
                    #region 判断重绘表格
                    // The table is rebuilt only when the pool's codes change or a forced refresh is
                    // pending; a timer tick with the same codes leaves the existing rows to be
                    // updated by live quotes alone.
                    if (_forceRefresh || !StockPoolSource.Select(s => s.StockCode).SequenceEqual(quoteList.Select(s => s.StockCode)))
                    {
                        //行情快照
                        List<QuoteCode> listQuote = new List<QuoteCode>();
                        foreach (var item in quoteList)
                        {
                            var quote = new QuoteCode
                            {
                                ProdCode = item.Code,
                                MarketCode = item.Mic
                            };

                            listQuote.Add(quote);
                        }
                        List<QuoteSnapshot> Snapshots = null;
                        // Snapshots is read right after this call, so the data is used only if the
                        // callback has run by then. Otherwise it stays null and rows keep zero
                        // prices and empty names.
                        QuoteHelper.GetSnapshotList(listQuote, (snapshotList) =>
                        {
                            Snapshots = new List<QuoteSnapshot>(snapshotList);
                        });
                        if (Snapshots != null)
                        {
                            foreach (var snapshot in Snapshots)
                            {
                                // A snapshot is matched to a row by both Code and Mic; snapshots
                                // with no matching row are ignored.
                                var product = quoteList.FirstOrDefault(s => s.Code == snapshot.ProdCode 
                                && s.Mic == snapshot.Mic);
                                if (product != null)
                                {
                                    product.ChangePct = snapshot.ChangePct;
                                    product.ChangePct5 = snapshot.ChangePctMin5;
                                    product.TurnoverRatio = snapshot.TurnoverRatio;
                                    product.LastPrice = snapshot.LastPrice;
                                    product.StockName = snapshot.Name;
                                }
                            }
                        }
                        // The subscription step reads StockPoolSource, so it has to come after the
                        // new collection is assigned.
                        _forceRefresh = false;
                        StockPoolSource = new ObservableCollection<StockPoolData>(quoteList);
                        CancelCurrentPriceQuote();
                    }
                    #endregion
                }
                else
                {
                    // The default prompt is used only when no error text was set above.
                    if (InfoPrompt == "")
                        InfoPrompt = "暂无股票池数据";
                    StockPoolSource = new ObservableCollection<StockPoolData>();
                    CancelCurrentPriceQuote();
                }
                // Opens Reset's busy gate again so the next timer tick or refresh can query.
                this.IsIdle = true;
            }
            catch (Exception ex)
            {
                // Any failure, such as unparsable JSON, clears the table and subscriptions and
                // shows the exception message.
                StockPoolSource = new ObservableCollection<StockPoolData>();
                CancelCurrentPriceQuote();
                InfoPrompt = ex.Message;
                this.IsIdle = true;
            }
        }

        #region 私有方法

        /// <summary>
        /// 强制刷新并重置当前信息
        /// </summary>
        private void ForceReset()
        {
            _forceRefresh = true;
            Reset();
        }

        /// <summary>
        /// 重置当前信息
        /// </summary>
        private void Reset()
        {
            // With no pool selected, only the prompt is set; IsIdle is not touched and no query
            // starts.
            if (string.IsNullOrEmpty(_strParam))
            {
                InfoPrompt = "请选择一个股票池查看列表";
                return;
            }

            #region 判断，防止重复请求
            // Skips the call while a query is still running, so timer ticks never stack up
            // queries.
            if (!IsIdle)
            {
                return;
            }
            this.IsIdle = false;
            #endregion

            InfoPrompt = "";
            // The query runs on a thread-pool task, so the bound properties are set off the
            // calling thread.
            Task.Run(() => this.PriceQuery());
            return;
        }

        /// <summary>
        /// 取消当前行情订阅，并重新订阅股票池行情
        /// </summary>
        private void CancelCurrentPriceQuote()
        {
            // The old set is unsubscribed first, so ticks for codes no longer shown stop arriving.
            if (_listCurrentQuote.Count > 0)
            {
                QuoteHelper.CancelSubscribeSnapshot(_listCurrentQuote, this);
                _listCurrentQuote.Clear();
            }
            // Only pools of 200 rows or fewer get tick subscriptions. Larger pools keep their
            // snapshot values until a rebuild, and an empty pool subscribes nothing.
            if(StockPoolSource.Count <= 200)
            {
                foreach (var item in StockPoolSource)
                {
                    var quote = new QuoteCode
                    {
                        ProdCode = item.Code,
                        MarketCode = item.Mic
                    };

                    _listCurrentQuote.Add(quote);
                }
                if (_listCurrentQuote.Count > 0)
                    QuoteHelper.SubscribeSnapshot(_listCurrentQuote, this, SubscribeType.SubscribeTick);
            }
        }
        #endregion

        #region 事件相应
        /// <summary>
        /// 行情价格更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snapshot"></param>
        void m_quote_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            try
            {
                // Every published quote comes here and is matched by Code and Mic; names are not
                // updated, and any exception is ignored.
                var product = StockPoolSource.FirstOrDefault(s => s.Code == snapshot.ProdCode && s.Mic == snapshot.Mic);
                if (product != null)
                {
                    product.LastPrice = snapshot.LastPrice;
                    product.ChangePct = snapshot.ChangePct;
                    product.ChangePct5 = snapshot.ChangePctMin5;
                    product.TurnoverRatio = snapshot.TurnoverRatio;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 价格查询队列触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PriceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each tick asks Reset for a new query; the table is rebuilt only if the pool's codes
            // have changed.
            Reset();
        }
        #endregion
    }
}
