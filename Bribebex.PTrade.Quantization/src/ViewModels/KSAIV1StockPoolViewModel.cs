/*
 * Shows a stock pool in a grid that combines two server-side trade-template lists: the KSAISTOCK
 * list and the KD0901 list, whose rows are labelled "v1h". A one-second timer updates the clock
 * text, and every sixtieth tick it reloads both lists on a background task. Group messages and the
 * refresh, import and delete commands also trigger that reload. When the loaded codes change, the
 * pool is replaced and quotes are re-subscribed, so pushed snapshots update price and change
 * percentage in place. The remaining commands handle row checking, export and import of
 * code-per-line CSV files, and publishing the clicked stock to other panes in the same group.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// KSAIV1Stock股票池
    /// </summary>
    [Export("KSAIV1StockPoolViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1StockPoolViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// Size limit for the pool. Up to 200 rows are subscribed for live snapshots, while larger
        /// pools get a one-time snapshot query instead. The same number limits how many new rows
        /// the change check compares against the current pool.
        /// </summary>
        private const int effectantProduct = 200;

        /// <summary>
        /// Fires every second while the pane is open. Each tick updates TimeNow and counts toward
        /// the next reload.
        /// </summary>
        private Timer timerXTNow; // 系统时间计算定时器
        /// <summary>
        /// Counts ticks since the last reload; a reload runs when it reaches 60.
        /// </summary>
        private int timerXTNowCount;
        /// <summary>
        /// Holds the quote codes currently subscribed for live snapshots, so the next resubscribe
        /// can cancel exactly those. It stays empty when the pool exceeds the 200-row limit.
        /// </summary>
        private List<QuoteCode> currentQuoteList;
        /// <summary>
        /// Set by the refresh command so the next reload rebuilds the pool even if the codes are
        /// unchanged. The reload that uses it clears it.
        /// </summary>
        private bool isUpdateStockList;

        public KSAIV1StockPoolViewModel()
        {
            // Starting at 60 makes the first tick increment to 61, which meets the threshold, so
            // the pool loads about one second after opening.
            timerXTNowCount = 60; // 60秒，即1分钟处理一次时间业务
            currentQuoteList = new List<QuoteCode>();
            StockPool = new ObservableCollection<StockPoolData>();
        }

        public override void OnOpened()
        {
            // Removing the handlers before adding them keeps a second OnOpened call from attaching
            // them twice, which would double every update.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteSubscriber_OnPublished;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteSubscriber_OnPublished;
            // 订阅消息
            EventAggregator.GetEvent<PubSubEvent<ZALBELIXStockMessage>>().Unsubscribe(ZALBELIXPositionCodeMsgReceived);
            // The filter passes only messages whose GroupId matches this pane's GroupId.
            EventAggregator.GetEvent<PubSubEvent<ZALBELIXStockMessage>>().Subscribe(ZALBELIXPositionCodeMsgReceived, ZALBELIXPositionCodeMsgFilter);

            // 系统时间实时变化
            this.timerXTNow?.Dispose();
            // Any earlier timer is disposed above, so repeated opens do not leave several timers
            // driving reloads.
            this.timerXTNow = new Timer(1000);
            timerXTNow.AutoReset = true;
            timerXTNow.Elapsed += TimerXTNow_Elapsed;
            this.timerXTNow.Start();
        }

        /// <summary>
        /// 系统时间
        /// </summary>
        public string TimeNow
        {
            // Set by the timer each second in "yyyy-MM-dd HH:mm:ss" form.
            get { return GetValue(() => TimeNow); }
            set { SetValue(() => TimeNow, value); }
        }

        /// <summary>
        /// 信息提示
        /// </summary>
        public string InfoPrompt
        {
            // Cleared at the start of each reload. It then shows the error text of a failed list
            // query or the message of an exception from the reload.
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }

        /// <summary>
        /// 股票池
        /// </summary>
        public ObservableCollection<StockPoolData> StockPool
        {
            // Replaced as a whole when the loaded codes change, not edited item by item. Bindings
            // therefore receive a new collection, and every row's check state resets.
            get { return GetValue(() => StockPool); }
            set { SetValue(() => StockPool, value); }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectedAll
        {
            // Cleared on every pool rebuild. It is set again by row checks only once every row is
            // checked.
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            // Each read of the property builds a new command wrapping the same action.
            get { return new DelegateCommand(RefreshAction); }
        }
        private void RefreshAction()
        {
            // Forces the next reload to rebuild the pool. If the reload is refused because another
            // one is still running, the flag stays set and the next reload that runs uses it.
            isUpdateStockList = true;
            TimerStockPool();
        }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return new DelegateCommand(DeleteAction); }
        }
        /// <summary>
        /// Deletion is split by strategy because the two kinds of rows live in different templates.
        /// Checked rows with combo "v1h" are removed from KD0901, and all other checked rows from
        /// KSAISTOCK. Each template gets one request with the codes comma-joined. For example,
        /// checked rows A (v1), B (v1h) and C (v1) produce "A,C" for KSAISTOCK and "B" for KD0901.
        /// </summary>
        private void DeleteAction()
        {
            string strSelectStockCodeValue = ""; // 先选择指定应用的股票代码的值
            string strSelectStockCodeV1H = ""; // 先选择指定应用的股票代码的值

            foreach (var item in StockPool)
            {
                if (item.IsChecked)
                {
                    if (item.StrategyCombo == "v1h")
                    {
                        if (strSelectStockCodeV1H == "")
                        {
                            strSelectStockCodeV1H = item.StockCode;
                        }
                        else
                        {
                            strSelectStockCodeV1H = strSelectStockCodeV1H + "," + item.StockCode;
                        }
                    }
                    else
                    {
                        if (strSelectStockCodeValue == "")
                        {
                            strSelectStockCodeValue = item.StockCode;
                        }
                        else
                        {
                            strSelectStockCodeValue = strSelectStockCodeValue + "," + item.StockCode;
                        }
                    }
                }
            }

            // The confirmation appears only when at least one checked row exists. Otherwise the
            // "nothing selected" notice is shown.
            if (strSelectStockCodeV1H != "" || strSelectStockCodeValue != "")
            {
                var msgResult = MessageBox.Confirm("确定删除选择的数据吗？，请谨慎操作", "确认提示");
                if (msgResult == MessageBoxResult.No)
                    return;

                // 删除选中的内容
                var errMsg = "";

                // Both deletes send today's date with the codes. When both fail, the later error
                // text replaces the earlier one, so only one message is shown.
                if (strSelectStockCodeV1H != "")
                {
                    var mArraryPara = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string,string>("Date", DateTime.Today.ToString("yyyy-MM-dd")),
                            new KeyValuePair<string,string>("Stock", strSelectStockCodeV1H)
                        };

                    var retResult = QuantizationStatic.GetApi().TradeTemplateParamsDel("zalbelix-stock", "KD0901", mArraryPara);
                    if (retResult.ErrorNo != 0)
                    {
                        errMsg = retResult.ErrorInfo;
                    }
                }

                // This request runs even if the KD0901 delete failed.
                if (strSelectStockCodeValue != "")
                {
                    var mArraryPara = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string,string>("Date", DateTime.Today.ToString("yyyy-MM-dd")),
                            new KeyValuePair<string,string>("Stock", strSelectStockCodeValue)
                        };

                    var retResult = QuantizationStatic.GetApi().TradeTemplateParamsDel("zalbelix-stock", "KSAISTOCK", mArraryPara);
                    if (retResult.ErrorNo != 0)
                    {
                        errMsg = retResult.ErrorInfo;
                    }
                }

                // 显示返回值
                if (errMsg != "")
                {
                    MessageBox.Error(errMsg, "提示");
                }

                // 获取数据
                TimerStockPool();
            }
            else
            {
                MessageBox.Info("当前没有选择要删除的数据", "提示");
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get { return new DelegateCommand<bool>(IsCheckedAction); }
        }
        /// <summary>
        /// Runs when a single row's check box changes and keeps the select-all box consistent.
        /// Unchecking any row clears select-all. Checking a row sets select-all only if every row
        /// is now checked; one unchecked row leaves it as it is.
        /// </summary>
        private void IsCheckedAction(bool IsSelected)
        {
            if (IsSelected == false && IsSelectedAll != IsSelected)
            {
                IsSelectedAll = IsSelected;
            }
            else if (IsSelected == true && IsSelectedAll != IsSelected)
            {
                // 先查看列表中是否都选中，有一个没选的，则返回
                foreach (var item in StockPool)
                {
                    if (item.IsChecked == false)
                        return;
                }

                IsSelectedAll = IsSelected;
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(IsAllCheckedAction); }
        }
        /// <summary>
        /// Pushes the select-all box state onto every row of the current pool.
        /// </summary>
        private void IsAllCheckedAction(bool IsSelected)
        {
            foreach (var item in StockPool)
            {
                item.IsChecked = IsSelected;
            }
        }

        /// <summary>
        /// 鼠标左键单击
        /// </summary>
        public ICommand RowLeftButtonClickCommand
        {
            get { return new DelegateCommand<Models.StockPoolData>(RowLeftButtonClickAction); }
        }
        /// <summary>
        /// Single click looks up the row's stock and publishes it to panes in the same group. A
        /// null row, or a StockCode that does not split into exactly two parts at '.', does
        /// nothing.
        /// </summary>
        private void RowLeftButtonClickAction(Models.StockPoolData stockView)
        {
            if (stockView == null)
                return;

            var strArray = stockView.StockCode.Split('.');
            if (strArray.Length == 2) // 2表示正确
            {
                var mic = "";
                // Only the SH and SZ suffixes map to a market code. Any other suffix leaves an
                // empty market string in the lookup filter.
                if (strArray[1] == "SH")
                {
                    mic = MarketCode.SH.ToString();
                }
                else if (strArray[1] == "SZ")
                {
                    mic = MarketCode.SZ.ToString();
                }

                List<string> micArray = new List<string>();
                micArray.Add(mic);

                // The lookup uses the bare code, the value 20 and the single-market list. Only the
                // first result is used, and no result produces the "snapshot empty, not
                // subscribed" error.
                var retSnapshot = QuaberixContext.QuoteAdapter.GetKeyboradWizard(strArray[0], 20, micArray).FirstOrDefault();
                if (retSnapshot == null)
                {
                    MessageBox.Error("快照值为空," + strArray[0] + "没有订阅", "提示");
                    return;
                }
                // IsOnlyRefreshMarket is set to true, and GroupId limits the message to panes of
                // the same group.
                var msgBase = new H5QuoteCodeMessage
                {
                    QuoteCode = new QuoteCode(retSnapshot.ProdCode, retSnapshot.MarketCode),
                    IsOnlyRefreshMarket = true,
                    GroupId = GroupId
                };
                EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(msgBase);
            }
        }
        /// <summary>
        /// 鼠标左键双击
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get { return new DelegateCommand<Models.StockPoolData>(RowDoubleClickAction); }
        }
        /// <summary>
        /// Double click runs the same code split and snapshot lookup as a single click. It
        /// publishes a PositionDoubleClickMessage with EntrustBS '1' for the same group instead of
        /// the quote-code message.
        /// </summary>
        private void RowDoubleClickAction(Models.StockPoolData stockView)
        {
            if (stockView == null)
                return;

            var strArray = stockView.StockCode.Split('.');
            if (strArray.Length == 2) // 2表示正确
            {
                var mic = "";
                if (strArray[1] == "SH")
                {
                    mic = MarketCode.SH.ToString();
                }
                else if (strArray[1] == "SZ")
                {
                    mic = MarketCode.SZ.ToString();
                }

                List<string> micArray = new List<string>();
                micArray.Add(mic);
                var retSnapshot = QuaberixContext.QuoteAdapter.GetKeyboradWizard(strArray[0], 20, micArray).FirstOrDefault();
                if (retSnapshot == null)
                {
                    MessageBox.Error("快照值为空," + strArray[0] + "没有订阅", "提示");
                    return;
                }
                var msgBase = new Bribebex.PTrade.Core.PositionDoubleClickMessage
                {
                    QuoteCode = new QuoteCode(retSnapshot.ProdCode, retSnapshot.MarketCode),
                    EntrustBS = '1',
                    GroupId = GroupId
                };
                EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(msgBase);
            }
        }

        /// <summary>
        /// 导出CSV股票池
        /// </summary>
        public ICommand ExportDataCommand
        {
            get { return new DelegateCommand(ExportDataAction); }
        }
        /// <summary>
        /// Writes one StockCode per line, such as "xxxxxx.SH", in GB2312 with no header row. This
        /// matches the format the import accepts.
        /// </summary>
        private void ExportDataAction()
        {
            if (StockPool.Count <= 0)
            {
                MessageBox.Error("当前没有数据可导出", "提示");
                return;
            }

            var retStockPool = StockPool;
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Title = "股票池导出";
            dialog.Filter = "Excel文件(*.csv)|*.csv"; //设置要选择的文件的类型
            // The suggested file name carries a timestamp to the second.
            dialog.FileName = string.Format("KSAIV1股票池配置_{0}.csv", DateTime.Now.ToString("yyyyMMddHHmmss")); //默认文件名
            dialog.RestoreDirectory = true; //记忆上次操作目录
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    // FileMode.Create overwrites an existing file. Any I/O or encoding error is
                    // caught below and shown in a message box.
                    using (StreamWriter sw = new StreamWriter(new FileStream(dialog.FileName, FileMode.Create), Encoding.GetEncoding("gb2312")))
                    {
                        String outStr = "";
                        foreach (var item in retStockPool)
                        {
                            outStr = item.StockCode;

                            sw.WriteLine(outStr);
                        }

                        sw.Close();
                    }
                    MessageBox.Info("股票池导出已经完成", "提示");
                }
                catch (Exception exp)
                {
                    MessageBox.Error(exp.Message, "提示");
                }
            }
        }

        /// <summary>
        /// 导入CSV股票池
        /// </summary>
        public ICommand ImportDataCommand
        {
            get { return new DelegateCommand(ImportDataAction); }
        }
        /// <summary>
        /// Each line that contains ".SH" or ".SZ" and no comma is sent whole as a stock code to
        /// KSAISTOCK with strategy combo "v1". Lines with more than one column, or with other
        /// suffixes, are skipped without notice. Each accepted line is a separate add request.
        /// </summary>
        private void ImportDataAction()
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Multiselect = false;
                dialog.Title = "股票池导入";
                dialog.Filter = "Excel文件(*.csv)|*.csv"; //设置要选择的文件的类型
                if (dialog.ShowDialog() == true)
                {
                    var errMsg = "";
                    using (FileStream fs = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read))
                    //将文件以文件流的方式打开
                    using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("gb2312")))
                    {
                        string oneLine = "";
                        while ((oneLine = sr.ReadLine()) != null)
                        {
                            if (oneLine.IndexOf(".SH") != -1 || oneLine.IndexOf(".SZ") != -1)
                            {
                                if (!(oneLine.IndexOf(',') != -1))
                                {
                                    IList<KeyValuePair<string, string>> mArraryPara = new List<KeyValuePair<string, string>>();
                                    mArraryPara.Add(new KeyValuePair<string, string>("StrategyCombo", "v1"));
                                    mArraryPara.Add(new KeyValuePair<string, string>("Stock", oneLine));
                                    // Every code is added as strategy v1 to the KSAISTOCK template.
                                    // A failed add is shown after the import in place of the
                                    // completion message.
                                    var retResult = QuantizationStatic.GetApi().TradeTemplateParamsAdd("zalbelix-stock", "KSAISTOCK", mArraryPara);
                                    if (retResult.ErrorNo != 0)
                                    {
                                        // A later failure overwrites an earlier error, so only the
                                        // last failure's text is reported.
                                        errMsg = retResult.ErrorInfo;
                                    }
                                }
                            }
                        }

                        // The pool reload starts before the result message appears. It runs in the
                        // background and does not wait for the dialog.
                        TimerStockPool();
                        fs.Close();
                        sr.Close();
                    }
                    if (errMsg != "")
                    {
                        MessageBox.Error(errMsg, "提示");
                    }
                    else
                    {
                        MessageBox.Info("全部数据导入完成", "提示");
                    }
                }
            }
            catch (Exception exp)
            {
                MessageBox.Error(exp.Message, "提示");
            }
        }

        /// <summary>
        /// 动态刷新行情订阅推送行情快照
        /// </summary>
        /// <param name="snapshot"></param>
        private void QuoteSubscriber_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            var retStockList = StockPool.Where(s => s.Code == snapshot.ProdCode);
            if (retStockList != null)
            {
                foreach (var item in retStockList)
                {
                    item.ChangePct = snapshot.ChangePct;
                    item.LastPrice = snapshot.LastPrice;
                    if (item.StockName == "")
                    {
                        item.StockName = snapshot.Name;
                    }
                }
            }
        }

        /// <summary>
        /// 取消当前之前股票池数据的行情的订阅
        /// </summary>
        private void CancelSubscribeQuoteList()
        {
            if (currentQuoteList.Count != 0)
            {
                // 取消快照订阅
                QuoteHelper.CancelSubscribeSnapshot(currentQuoteList, this);
                currentQuoteList.Clear();
            }
        }

        /// <summary>
        /// 更变订阅股票池
        /// pane启动时，先订阅股票池的数据
        /// </summary>
        private void ChangeSubscribeQuote()
        {
            CancelSubscribeQuoteList();

            // 如果大于200，只查询快照
            if (StockPool.Count <= effectantProduct)
            {
                foreach (var item in StockPool)
                {
                    var retQuoteCode = new QuoteCode()
                    {
                        ProdCode = item.Code,
                        MarketCode = item.Mic
                    };
                    currentQuoteList.Add(retQuoteCode);
                }

                if (currentQuoteList.Count != 0)
                {
                    // Subscribes only when there is at least one code; an empty pool leaves
                    // nothing subscribed.
                    QuoteHelper.SubscribeSnapshot(currentQuoteList, this, SubscribeType.TYPE_ONLY); // 行情订阅
                }
            }
            else
            {
                // 查询股票池的行情快照
                var listCode = new List<QuoteCode>();
                foreach (var item in StockPool)
                {
                    var retQuoteCode = new QuoteCode()
                    {
                        ProdCode = item.Code,
                        MarketCode = item.Mic
                    };
                    listCode.Add(retQuoteCode);
                }

                // Snapshots are applied only if the callback has filled the list by the time
                // GetSnapshotList returns. Otherwise this pass leaves prices at zero.
                List<QuoteSnapshot> Snapshots = null;
                QuoteHelper.GetSnapshotList(listCode, snapshotList =>
                {
                    Snapshots = new List<QuoteSnapshot>(snapshotList);
                });
                if (Snapshots != null)
                {
                    foreach (var snapshot in Snapshots)
                    {
                        // Uses the same bare-code matching and name-filling rule as the push
                        // handler.
                        var retStockList = StockPool.Where(s => s.Code == snapshot.ProdCode);
                        if (retStockList != null)
                        {
                            foreach (var item in retStockList)
                            {
                                item.ChangePct = snapshot.ChangePct;
                                item.LastPrice = snapshot.LastPrice;
                                if (item.StockName == "")
                                {
                                    item.StockName = snapshot.Name;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the pool from both templates. TryEnterBusy gates entry, and the continuation
        /// sets IsIdle back to true.
        /// </summary>
        private void TimerStockPool()
        {
            if (!TryEnterBusy())
            {
                // When another reload is running, the tick count is set to 57. The timer then
                // reaches 60 and retries after three more ticks, about three seconds.
                this.timerXTNowCount = 57;
            }
            else
            {
                // The busy flag is cleared by a continuation once the background task ends,
                // whether it completes or throws.
                try
                {
                    Task.Run(() =>
                    {
                        List<KeyValuePair<string, string>> mArraryPara = new List<KeyValuePair<string, string>>();
                        mArraryPara.Add(new KeyValuePair<string, string>("Date", DateTime.Today.ToString("yyyy-MM-dd")));
                        IList<KeyValuePair<string, string>> mArraryParaV = mArraryPara;

                        // KSAISTOCK is queried with today's date, KD0901 with no parameters. Both
                        // calls run on the task's thread.
                        var ret = QuantizationStatic.GetApi().TradeTemplateParamsQuery("zalbelix-stock", "KSAISTOCK", "KSAISTOCK", mArraryParaV, null);
                        var retV1H01 = QuantizationStatic.GetApi().TradeTemplateParamsQuery("zalbelix-stock", "KSAISTOCK", "KD0901", null, null);

                        var retListData = new List<Models.StockPoolData>();
                        // Cleared before the results are checked. A failure in either query sets
                        // it again, and if both fail the KD0901 error text wins.
                        InfoPrompt = "";

                        if (ret.ErrorNo == 0 && ret.Result != null && ret.Result.zalbelix_trade_stock_list != null)
                        {
                            foreach (var item in ret.Result.zalbelix_trade_stock_list)
                            {
                                if (item.code != null)
                                {
                                    var stock = new Models.StockPoolData();

                                    var strArray = item.code.Split('.');
                                    // Code and Mic are set only when the code splits into exactly
                                    // two parts. The full StockCode is kept either way and is used
                                    // for display, delete and export.
                                    if (strArray.Length == 2) // 2表示正确
                                    {
                                        stock.Code = strArray[0];
                                        if (strArray[1] == "SH")
                                        {
                                            stock.Mic = MarketCode.SH.ToString();
                                        }
                                        else if (strArray[1] == "SZ")
                                        {
                                            stock.Mic = MarketCode.SZ.ToString();
                                        }
                                    }

                                    stock.ChangePct = 0;
                                    stock.LastPrice = 0;
                                    stock.StockName = "";
                                    stock.Industry = item.HY; // 行业
                                    stock.IsChecked = false; // 是否选中
                                    stock.Region = item.DY; // 地域
                                    stock.StockCode = item.code;
                                    stock.StrategyCombo = item.model; // 策略组合
                                    retListData.Add(stock);
                                }
                            }

                            // 排序
                            retListData.Sort((left, right) =>
                            {
                                // Within the KSAISTOCK rows, the length term is weighted by 2.
                                // When the string comparison gives -1, 0 or 1, longer combo names
                                // therefore sort first, and equal lengths fall back to string
                                // order. For example, "v1" against "v1h" gives -1 + 1×2 = 1, so
                                // "v1h" comes before "v1". KD0901 rows are appended after this
                                // sort.
                                return (left.StrategyCombo.CompareTo(right.StrategyCombo) + right.StrategyCombo.Length.CompareTo(left.StrategyCombo.Length) * 2);
                            });
                        }
                        else
                        {
                            InfoPrompt = ret.ErrorInfo;
                        }

                        // These rows have no industry or region and are always labelled "v1h".
                        // That label is what the delete command uses to route them back to KD0901.
                        if (retV1H01.ErrorNo == 0 && retV1H01.Result != null && retV1H01.Result.zalbelix_trade_stock_list != null)
                        {
                            foreach (var item in retV1H01.Result.zalbelix_trade_stock_list)
                            {
                                if (item.code != null)
                                {
                                    var stock = new Models.StockPoolData();

                                    var strArray = item.code.Split('.');
                                    if (strArray.Length == 2) // 2表示正确
                                    {
                                        stock.Code = strArray[0];
                                        if (strArray[1] == "SH")
                                        {
                                            stock.Mic = MarketCode.SH.ToString();
                                        }
                                        else if (strArray[1] == "SZ")
                                        {
                                            stock.Mic = MarketCode.SZ.ToString();
                                        }
                                    }

                                    stock.ChangePct = 0;
                                    stock.LastPrice = 0;
                                    stock.StockName = "";
                                    stock.Industry = ""; // 行业
                                    stock.IsChecked = false; // 是否选中
                                    stock.Region = ""; // 地域
                                    stock.StockCode = item.code;
                                    stock.StrategyCombo = "v1h";
                                    retListData.Add(stock);
                                }
                            }
                        }
                        else
                        {
                            InfoPrompt = retV1H01.ErrorInfo;
                        }

                        var isUpdate = false;

                        // 判断新的数据是否和旧的数据一致
                        if (StockPool.Count != retListData.Count || isUpdateStockList)
                        {
                            isUpdateStockList = false;
                            IsSelectedAll = false;
                            isUpdate = true;
                        }
                        else
                        {
                            // With equal counts, the pool rebuilds only if one of the first 200
                            // loaded rows has a StockCode missing from the current pool. For
                            // example, one code swapped for another at the same count triggers a
                            // rebuild. A change in order only, or in other fields, does not.
                            var retNow = retListData.Take(effectantProduct).Where(x => !StockPool.Any(a => a.StockCode == x.StockCode)).ToList();

                            if (retNow != null && retNow.Count > 0)
                            {
                                IsSelectedAll = false;
                                isUpdate = true;
                            }
                        }

                        // 当更新股票池数据时，重新计算股票池订阅关系
                        if (isUpdate)
                        {
                            // A rebuild creates fresh row objects with zero prices and empty
                            // names. The subscription or snapshot query in ChangeSubscribeQuote
                            // fills them again.
                            StockPool = new ObservableCollection<Models.StockPoolData>(retListData);
                            ChangeSubscribeQuote();
                        }
                    }).ContinueWith(t =>
                    {
                        // An exception inside the task surfaces here, and its innermost message is
                        // shown in InfoPrompt.
                        if (t.IsFaulted)
                        {
                            InfoPrompt = t.Exception.GetBaseException().Message;
                        }
                        IsIdle = true;
                    });
                }
                catch (Exception ex)
                {
                    // This handler only sees exceptions thrown while starting the task. Errors
                    // inside the task go to the continuation above.
                    InfoPrompt = ex.Message;
                    IsIdle = true;
                }
            }
        }

        /// <summary>
        /// 订阅股票池中消息
        /// </summary>
        /// <param name="message"></param>
        private void ZALBELIXPositionCodeMsgReceived(ZALBELIXStockMessage message)
        {
            // A stock message for this pane's group triggers an immediate reload. This reload
            // follows the same busy rules as the timer.
            TimerStockPool();
        }

        private bool ZALBELIXPositionCodeMsgFilter(ZALBELIXStockMessage arg)
        {
            return arg.GroupId == this.GroupId;
        }

        /// <summary>
        /// 计算系统时间和计时器时间
        /// </summary>
        private void TimerXTNow_Elapsed(object sender, ElapsedEventArgs e)
        {
            // With the one-second interval, the count reaches 60 about once a minute and triggers
            // a reload. Each reload resets the count to 0.
            var now = DateTime.Now;

            TimeNow = now.ToString("yyyy-MM-dd HH:mm:ss");

            timerXTNowCount++;
            if (timerXTNowCount >= 60)
            {
                timerXTNowCount = 0;
                TimerStockPool();
            }
        }
    }
}
