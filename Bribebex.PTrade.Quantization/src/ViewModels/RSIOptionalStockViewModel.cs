/*
 * Lists the stocks of the RSI strategy's optional list and keeps that list in step with a user
 * stock group. The list is stored through QuantizationStatic.GetApi() as "code.SH" or "code.SZ"
 * entries under rsi_stock_list of rsi_param_info. Most user actions (add, delete, paste, import,
 * move to top) go through UserContext.IndividualManager for the group "RSI可选股". The add, remove
 * and move handlers bound to that manager's events write the codes to the API as one ";"-joined
 * value and then call LoadOptionalStock. LoadOptionalStock rebuilds OptionalStockSource from the
 * API query, keeps check marks by code, renews quote subscriptions and, once per instance, reseeds
 * the group and binds those handlers. Rows hold the market as "1" for XSHG (.SH) and "2" otherwise
 * (.SZ), and rows are matched against quotes and quote codes through MarketNo.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.IO;
using System.Text;
using Bribebex.WPF.Core;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Core;
using System.Windows.Input;
using QUABERIX.Component.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QuoteCode = QUABERIX.Common.Models.QuoteCode;
using QuoteSnapshot = QUABERIX.Common.Models.QuoteSnapshot;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 自选股
    /// </summary>
    [Export("RSIOptionalStockViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RSIOptionalStockViewModel : Plugin
    {
        /// <summary>
        /// 上次订阅行情的列表
        /// </summary>
        private List<QuoteCode> _listLastSubscribeSnapshots;
        /// <summary>
        /// 上次个股状态发生变化的列表
        /// </summary>
        private List<QuoteCode> _listLastIndividualStockChanged;
        /// <summary>
        /// 个股列表发生变化是否已经绑定过事件
        /// </summary>
        private bool _isBindIndividualStockEvent;
       
        /// <summary>
        /// Initializes a new instance of the RSIOptionalStockViewModel class.
        /// </summary>
        public RSIOptionalStockViewModel()
        {
            // The two QuoteCode lists start empty so SubscribeSnapshots can test Count and
            // BindIndividualStockEvent can Clear without null checks. OptionalStockSource starts
            // as an empty collection because OnIsChecked, OnIsAllChecked and LoadOptionalStock
            // enumerate it before the first load replaces it.
            _listLastSubscribeSnapshots = new List<QuoteCode>();
            _listLastIndividualStockChanged = new List<QuoteCode>();
            OptionalStockSource = new ObservableCollection<RSIStockData>();
        }
       
        /// <summary>
        /// 初始化页面
        /// </summary>
        public override void OnOpened()
        {
            // Clearing the prompt first removes a message left by an earlier failed load;
            // LoadOptionalStock sets it again if the query fails.
            InfoPrompt = "";
            // The quote handler is detached before it is attached, so opening twice does not
            // attach it twice.
            QuaberixContext.QuoteAdapter.OnPublished -= OnQuotePublished;
            QuaberixContext.QuoteAdapter.OnPublished += OnQuotePublished;
            // Loading comes last: it builds the rows, renews quote subscriptions and, on the first
            // load of this instance that gets that far, reseeds the manager group and binds its
            // events.
            LoadOptionalStock();
        }
       

        /// <summary>
        /// 行情
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// 代码扩展
        /// </summary>
        public string StockCodeEx
        {
            get { return GetValue(() => StockCodeEx); }
            set { SetValue(() => StockCodeEx, value); }
        }
        /// <summary>
        /// 代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }

       
        /// <summary>
        /// 可选股数据源
        /// </summary>
        public ObservableCollection<RSIStockData> OptionalStockSource
        {
            get { return GetValue(() => OptionalStockSource); }
            set { SetValue(() => OptionalStockSource, value); }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }
        /// <summary>
        /// 选中可选股的对象
        /// </summary>
        public RSIStockData OptionalInfo
        {
            get { return GetValue(() => OptionalInfo); }
            set { SetValue(() => OptionalInfo, value); }
        }
        /// <summary>
        ///上一次选中的对象
        /// </summary>
        public RSIStockData MyOldSelectInfo
        {
            get { return GetValue(() => MyOldSelectInfo); }
            set { SetValue(() => MyOldSelectInfo, value); }
        }

        /// <summary>
        /// 添加可选股
        /// </summary>
        public ICommand AddCommand
        {
            // Each read of a command property builds a new DelegateCommand around the same private
            // method; no command instance is cached.
            get { return new DelegateCommand(AddOptionalStock); }
        }
        /// <summary>
        /// 删除可选股
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return new DelegateCommand(DeleteOptionalStock); }
        }
        /// <summary>
        /// 置顶可选股
        /// </summary>
        public ICommand TopCommand
        {
            get { return new DelegateCommand(TopOptionalStock); }
        }
        /// <summary>
        /// 复制可选股
        /// </summary>
        public ICommand CopyCommand
        {
            get { return new DelegateCommand(CopyOptionalStock); }
        }
        /// <summary>
        /// 粘贴可选股
        /// </summary>
        public ICommand PasteCommand
        {
            get { return new DelegateCommand(PasteOptionalStock); }
        }
        /// <summary>
        /// 同步自选股到行情看盘监控列表
        /// </summary>
        public ICommand MonitorCommand
        {
            get { return new DelegateCommand(SyncMonitorList); }
        }
        /// <summary>
        /// 刷新可选股列表
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return new DelegateCommand(RefreshOptionalStock); }
        }
        /// <summary>
        /// 代码选中
        /// </summary>
        public DelegateCommand StockCodeSelectedCommand
        {
            get { return new DelegateCommand(OnStockCodeSelected); }
        }
        /// <summary>
        /// 代码更改
        /// </summary>
        public DelegateCommand StockCodeChangedCommand
        {
            get { return new DelegateCommand(OnStockCodeChanged); }
        }
       
        /// <summary>
        /// Takes a bool parameter, which is handed to OnIsChecked.
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get { return new DelegateCommand<bool>(OnIsChecked); }
        }
        /// <summary>
        /// 全选
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(OnIsAllChecked); }
        }
        /// <summary>
        /// Takes the clicked RSIStockData row; OnRowLeftButtonClick ignores a null row.
        /// </summary>
        public ICommand RowLeftButtonClickCommand
        {
            get { return new DelegateCommand<RSIStockData>(OnRowLeftButtonClick); }
        }
        /// <summary>
        /// 双击行事件
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get { return new DelegateCommand<RSIStockData>(OnRowDoubleClick); }
        }
        /// <summary>
        /// 导入可选股
        /// </summary>
        public ICommand ImportCommand
        {
            get { return new DelegateCommand(ImportOptionalStock); }
        }
        /// <summary>
        /// 代码选中
        /// </summary>
        private void OnStockCodeSelected()
        {
            // StockCodeEx is the code with an exchange suffix: ProdCode 600000 with Mic XSHG gives
            // "600000.SH", and any other Mic gives ".SZ". AddOptionalStock takes a non-empty
            // StockCodeEx as the sign that a code was chosen.
            if (QuoteCode != null)
            {
                if (QuoteCode.Mic == "XSHG")
                {
                    StockCodeEx = QuoteCode.ProdCode + ".SH";
                }
                else
                {
                    StockCodeEx = QuoteCode.ProdCode + ".SZ";
                }
                // Selecting a code also publishes a PositionDoubleClickMessage with the code, its
                // Mic, EntrustBS '1' and this plugin's GroupId.
                EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(new PositionDoubleClickMessage() { QuoteCode = new QUABERIX.Common.Models.QuoteCode(QuoteCode.ProdCode, QuoteCode.Mic), EntrustBS = '1', GroupId = this.GroupId });
            }
            else
                StockCodeEx = "";
        }
        /// <summary>
        /// 代码更改
        /// </summary>
        private void OnStockCodeChanged()
        {
            // Typing keeps StockCodeEx only while the typed text equals the selected QuoteCode's
            // ProdCode. Once they differ, StockCodeEx is emptied, so AddOptionalStock refuses a
            // code that no longer matches the text. Unlike selection, nothing is published here.
            if (QuoteCode != null && QuoteCode.ProdCode == StockCode)
            {
                if (QuoteCode.Mic == "XSHG")
                {
                    StockCodeEx = QuoteCode.ProdCode + ".SH";
                }
                else
                {
                    StockCodeEx = QuoteCode.ProdCode + ".SZ";
                }
            }
            else
                StockCodeEx = "";
        }
        /// <summary>
        /// 单个勾选
        /// </summary>
        /// <param name="a"></param>
        private void OnIsChecked(bool a)
        {
            // Unchecking any row turns the select-all flag off. Checking a row turns it on only
            // when every row's IsChecked already reads true; the loop returns at the first
            // unchecked row. For example, with three rows and one still unchecked, the flag stays
            // false.
            if (a == false && IsSelectedAll != a)
            {
                IsSelectedAll = a;
            }
            else if (a == true && IsSelectedAll != a)
            {
                foreach (RSIStockData item in OptionalStockSource)
                {
                    if (item.IsChecked == false)
                        return;
                }
                IsSelectedAll = a;
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="a"></param>
        private void OnIsAllChecked(bool a)
        {
            // Every row's IsChecked is set to the header's value; IsSelectedAll itself is not
            // written here.
            foreach (var item in OptionalStockSource)
            {
                item.IsChecked = a;
            }
        }

        /// <summary>
        /// 单击行
        /// </summary>
        /// <param name="model">单击的对象</param>
        private void OnRowLeftButtonClick(RSIStockData model)
        {
            // A single click only asks for a market refresh: IsOnlyRefreshMarket is true, and the
            // row's StockCode and StockMic go into the quote code, tagged with this GroupId.
            if (model == null)
                return;
            var message = new H5QuoteCodeMessage { QuoteCode = new QUABERIX.Common.Models.QuoteCode(model.StockCode, model.StockMic), IsOnlyRefreshMarket = true,GroupId=this.GroupId };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);//发送行情消息
     
        }
        /// <summary>
        /// 双击行
        /// </summary>
        /// <param name="model">双击的对象</param>
        private void OnRowDoubleClick(RSIStockData model)
        {
            if (model == null)
                return;
            // The message text is code, suffix and name run together with no separator. For
            // example, StockCode 600000, StockMic "1" and name X give "600000.SHX"; any StockMic
            // other than "1" gets .SZ.
            string targetUri8 = "";
            targetUri8 = model.StockCode;
            if (model.StockMic == "1")
            {
                targetUri8 += ".SH";
            }
            else
            {
                targetUri8 += ".SZ";
            }

            targetUri8 += model.StockName;
            // Two messages are published in this order: a PositionDoubleClickMessage for the row's
            // code, then an RSIStrategyMessage with Action "增加可选股" carrying the text built above.
            EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(new PositionDoubleClickMessage { QuoteCode = new QUABERIX.Common.Models.QuoteCode(model.StockCode, model.StockMic) ,GroupId=this.GroupId});
            RSIStrategyMessage message = new RSIStrategyMessage{Action = "增加可选股", Message = targetUri8};
            EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(message);
        }
        /// <summary>
        /// 导入可选股
        /// </summary>
        private void ImportOptionalStock()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Title = "请选择要导入的可选股数据文件";
                openFileDialog.Filter = "text files (*.txt)|*.txt";
                if (openFileDialog.ShowDialog() == true)
                {
                    // The chosen file is read as GB2312. Each line of exactly 7 characters is one
                    // stock: the first character picks the market ("0" becomes "1", anything else
                    // "2") and the next six are the code. So "0600000" gives code 600000 with
                    // market 1, and "1000001" gives 000001 with market 2. Lines of any other
                    // length are skipped without notice.
                    FileStream fs = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
                    StreamReader m_streamReader = new StreamReader(fs, Encoding.GetEncoding("GB2312"));//实例化一个StreamReader类，编码为GB2312  
                    string strLine = "";
                    string strMicStr = "", strProdCode = "";
                    List<QuoteCode> quoteCodeList = new List<QuoteCode>();
                    while ((strLine = m_streamReader.ReadLine()) != null)
                    {
                        if (strLine.Length == 7)
                        {
                            strMicStr = strLine.Substring(0, 1);
                            strProdCode = strLine.Substring(1, 6);
                            if (strMicStr == "0")
                            {
                                strMicStr = "1";
                            }
                            else
                            {
                                strMicStr = "2";
                            }
                            // Inserting at index 0 leaves quoteCodeList in reverse file order when
                            // it is handed to the manager.
                            quoteCodeList.Insert(0, new QuoteCode { ProdCode = strProdCode, MarketCode = strMicStr });
                        }
                    }
                    fs.Close();
                    m_streamReader.Close();
                    // Only the manager group is updated here. Storing to the API happens in
                    // OnAddIndividualStock, bound to the manager's add event, which skips codes
                    // already listed. A result with no usable lines shows an error instead.
                    if (quoteCodeList.Count > 0)
                    {
                       UserContext.IndividualManager.AddIndividualStock(quoteCodeList, "RSI可选股");
                        MessageBox.Info("导入完成", "提示");
                    }
                    else
                    {
                        MessageBox.Error("导入数据为空或格式有误", "错误");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the dialog, the file open or read, or the manager call is shown
                // in a message box.
                MessageBox.Error(ex.Message, "错误");
            }
        }
        /// <summary>
        /// The market number a row holds for an exchange: XSHG is 1 (.SH), any other 2 (.SZ).
        /// </summary>
        private static string MarketNo(string mic)
        {
            // A null mic also maps to "2".
            return mic == "XSHG" ? "1" : "2";
        }
        /// <summary>
        /// 添加可选股
        /// </summary>
        private void AddOptionalStock()
        {
            // The check relies on StockCodeEx, which OnStockCodeSelected and OnStockCodeChanged
            // fill only while QuoteCode is not null and empty otherwise.
            if (string.IsNullOrEmpty(StockCodeEx))
            {
                MessageBox.Error( "请选择要添加的股票代码", "错误");
                return;
            }
            // Duplicates are found by code plus market number. For example, 600000 on XSHG matches
            // a row with StockCode 600000 and StockMic "1"; the same code on another market is
            // allowed.
            if (OptionalStockSource.FirstOrDefault(s => s.StockCode == QuoteCode.ProdCode && s.StockMic == MarketNo(QuoteCode.Mic)) != null)
            {
                MessageBox.Error("该股票已添加，请勿重复添加", "错误");
                return;
            }

            // OptionalStockSource is not touched here. The code goes to the manager group with
            // QuoteCode.MarketCode, and the API write and reload are done in OnAddIndividualStock,
            // bound to the manager's add event.
            UserContext.IndividualManager.AddIndividualStock(QuoteCode.ProdCode, QuoteCode.MarketCode, "RSI可选股");
        }
        /// <summary>
        /// 删除可选股
        /// </summary>
        private void DeleteOptionalStock()
        {
            // Only an explicit No cancels; any other result from the confirm box goes on. Checked
            // rows become QuoteCodes with the row's market number as MarketCode. Removal from the
            // API is done in OnRemoveIndividualStock, bound to the manager's remove event.
            if (MessageBox.Confirm("确定要删除列表中选中的股票么？", "询问") == Bribebex.WPF.Core.MessageBoxResult.No)
                return;
            var listIndividualStock = new List<QuoteCode>();
            foreach (var item in OptionalStockSource)
            {
                if (item.IsChecked)
                {
                    QuoteCode removeItem = new QuoteCode { ProdCode = item.StockCode, MarketCode = item.StockMic };
                    listIndividualStock.Add(removeItem);
                }
            }
            if (listIndividualStock.Count > 0)
            {
                //股票删除
                UserContext.IndividualManager.RemoveIndividualStock(listIndividualStock, "RSI可选股");
            }
        }
        /// <summary>
        /// 置顶
        /// </summary>
        private void TopOptionalStock()
        {
            // Exactly one checked row is required, and sCode ends as that row's "code.SH" or
            // "code.SZ". With several checked rows sCode would hold only the last of them, so the
            // count check below rejects that case with an error.
            int selCount = 0;
            string sCode = "";
            //保存股票数据，传给行情看盘的自选股，否则删掉后无法获取股票数据
            List<QuoteCode> listIndividualStock = new List<QuoteCode>();
            foreach (var item in OptionalStockSource)
            {
                if (item.IsChecked)
                {
                    selCount++;
                    sCode = item.StockCode;
                    if (item.StockMic == "1")
                    {
                        sCode += ".SH";
                    }
                    else
                    {
                        sCode += ".SZ";
                    }
                    //保存股票数据
                    QuoteCode removeItem = new QuoteCode { ProdCode = item.StockCode, MarketCode = item.StockMic };
                    listIndividualStock.Add(removeItem);
                }
            }
            if (selCount == 1)
            {
                var listParams = new List<KeyValuePair<string, string>>();
                listParams.Add(new KeyValuePair<string, string>("stock_code", sCode));
                // The stored entry is deleted and added again, then the list is reloaded. An error
                // from the delete stops the rest, while the add result is not checked. The manager
                // move that follows passes 0, the only direction OnMoveIndividualStock acts on.
                var apiDepResult = QuantizationStatic.GetApi().TradeTemplateParamsDel("rsi_param_info", "rsi_stock_list", listParams);
                if (apiDepResult.ErrorNo == 0)
                {
                    QuantizationStatic.GetApi().TradeTemplateParamsAdd("rsi_param_info", "rsi_stock_list", listParams);
                    LoadOptionalStock();
                    UserContext.IndividualManager.MoveIndividualStock(listIndividualStock, 0, "RSI可选股");
                }
            }
            else
            {
                MessageBox.Error("请选择一个股票代码", "错误");
            }
        }
        /// <summary>
        /// 复制
        /// </summary>
        private void CopyOptionalStock()
        {
            // Copied rows go to the static QuantizationStatic.listRSIStockData, so a paste can use
            // them from another instance of this view; instances are created non-shared. ToList
            // stores references to the row objects. With nothing checked the list is empty and a
            // later paste does nothing.
            QuantizationStatic.listRSIStockData = OptionalStockSource?.Where(s => s.IsChecked).ToList();
        }
        /// <summary>
        /// 粘贴
        /// </summary>
        private void PasteOptionalStock()
        {
            // Paste sends every copied row to the manager group, even rows already listed.
            // OnAddIndividualStock drops those whose code and market already appear in
            // OptionalStockSource before writing to the API.
            if (QuantizationStatic.listRSIStockData != null && QuantizationStatic.listRSIStockData.Count > 0)
            {
                var listIndividualStock = new List<QuoteCode>();
                foreach (var item in QuantizationStatic.listRSIStockData)
                {
                    QuoteCode removeItem = new QuoteCode { ProdCode = item.StockCode, MarketCode = item.StockMic };
                    listIndividualStock.Add(removeItem);
                }
                if (listIndividualStock.Count > 0)
                {
                    //股票添加
                    UserContext.IndividualManager.AddIndividualStock(listIndividualStock, "RSI可选股");
                }
            }
        }
        /// <summary>
        /// 同步行情看盘监控列表
        /// </summary>
        private void SyncMonitorList()
        {
            try
            {
                // Rows are walked from last to first, so checked rows appear in the message in
                // reverse display order. Each adds one "code.SH,name" or "code.SZ,name" line, e.g.
                // "600000.SH,X", followed by Environment.NewLine.
                if (OptionalStockSource == null || OptionalStockSource.Count <= 0)
                    return;
                string targetUri8 = "";
                for (int i = OptionalStockSource.Count - 1; i >= 0; i--)
                {
                    RSIStockData item = OptionalStockSource[i];
                    if (item.IsChecked)
                    {
                        string stockMarket = ".SZ";
                        if (item.StockMic == "1")
                        {
                            stockMarket = ".SH";
                        }
                        targetUri8 += item.StockCode + stockMarket + "," + item.StockName + Environment.NewLine;
                    }
                }
                if (targetUri8 != "")
                {
                    // The last character of the text is dropped, and the text is then published
                    // with Action "RSI自选股加载完成". With no checked rows a warning is shown instead.
                    // Any exception in this method is caught and ignored.
                    targetUri8 = targetUri8.Substring(0, targetUri8.Length - 1);
                    RSIStrategyMessage message = new RSIStrategyMessage{Action = "RSI自选股加载完成", Message = targetUri8 };
                    EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(message);

                }
                else
                {
                    MessageBox.Warn("请选中要同步的股票代码", "警告");
                }

            }
            catch
            {
            }

        }
        /// <summary>
        /// 刷新可选股列表
        /// </summary>
        private void RefreshOptionalStock()
        {
           
            // Refresh is a plain reload; check marks and the select-all state carry over by
            // LoadOptionalStock's own rules.
            LoadOptionalStock();
        }

        /// <summary>
        /// 个股列表删除
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="newAddIndividuals"></param>
        private void OnRemoveIndividualStock(string groupName, List<QuoteCode> newAddIndividuals)
        {
            // Only events for group "RSI可选股" are handled. Each code gets its suffix and a ";", and
            // the final ";" is cut. For example, 600000 on XSHG and 000001 on another exchange
            // give "600000.SH;000001.SZ", sent as one stock_code value to delete.
            if (groupName != "RSI可选股" || newAddIndividuals == null)
                return;
            String targetUri = "";
            foreach (var item in newAddIndividuals)
            {
                targetUri += item.ProdCode;
                if (item.Mic == "XSHG")
                {
                    targetUri += ".SH" + ";";
                }
                else
                {
                    targetUri += ".SZ" + ";";
                }
            }
            if (targetUri != "")
            {
                targetUri = targetUri.Substring(0, targetUri.Length - 1);
                IList<KeyValuePair<string, string>> listParams = new List<KeyValuePair<string, string>>();
                listParams.Add(new KeyValuePair<string, string>("stock_code", targetUri));
                var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsDel("rsi_param_info", "rsi_stock_list", listParams);
                // On an API error the message is shown and the list is not reloaded, so the rows
                // stay as they were.
                if (apiResult.ErrorNo != 0)
                {
                    MessageBox.Error(apiResult.ErrorInfo, "错误");
                }
                else
                {
                    LoadOptionalStock();
                }
            }
        }
        /// <summary>
        /// 增加个股
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="newAddIndividual"></param>
        private void OnAddIndividualStock(string groupName, List<QuoteCode> newAddIndividual)
        {
            try
            {
                // Codes whose code and market number already match a row are skipped, so a listed
                // stock is not written twice. If every code is already listed, nothing is sent to
                // the API and no reload happens.
                if (groupName != "RSI可选股" || newAddIndividual == null)
                    return;
                String targetUri = "";
                foreach (var item in newAddIndividual)
                {
                    if (OptionalStockSource.FirstOrDefault(s => s.StockCode == item.ProdCode && s.StockMic == MarketNo(item.Mic)) == null)
                    {
                        targetUri += item.ProdCode;
                        if (item.Mic == "XSHG")
                        {
                            targetUri += ".SH" + ";";
                        }
                        else
                        {
                            targetUri += ".SZ" + ";";
                        }
                    }
                }
                if (targetUri != "")
                {
                    // The joined entries go to the API in a single add. Success reloads the list,
                    // and failure shows the API's ErrorInfo. Any exception here is caught and
                    // ignored.
                    targetUri = targetUri.Substring(0, targetUri.Length - 1);
                    IList<KeyValuePair<string, string>> listParams = new List<KeyValuePair<string, string>>();
                    listParams.Add(new KeyValuePair<string, string>("stock_code", targetUri));
                    var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsAdd("rsi_param_info", "rsi_stock_list", listParams);
                    if (apiResult.ErrorNo != 0)
                    {
                        MessageBox.Error(apiResult.ErrorInfo, "错误");
                    }
                    else
                    {
                        LoadOptionalStock();
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 个股列表移动
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="direction"></param>
        /// <param name="newAddIndividual"></param>
        private void OnMoveIndividualStock(string groupName, int direction, List<QuoteCode> newAddIndividual)
        {
            // Only direction 0 is acted on. The codes are deleted and added again as one
            // ";"-joined stock_code value and the list is reloaded, with neither API result
            // checked. Other directions do nothing.
            if (direction == 0)
            {
                string targetUri = "";
                foreach (var item in newAddIndividual)
                {
                    targetUri += item.ProdCode;
                    if (item.Mic == "XSHG")
                    {
                        targetUri += ".SH" + ";";
                    }
                    else
                    {
                        targetUri += ".SZ" + ";";
                    }
                }
                if (targetUri != "")
                {
                    targetUri = targetUri.Substring(0, targetUri.Length - 1);
                    IList<KeyValuePair<string, string>> listParams = new List<KeyValuePair<string, string>>();
                    listParams.Add(new KeyValuePair<string, string>("stock_code", targetUri));
                    QuantizationStatic.GetApi().TradeTemplateParamsDel("rsi_param_info", "rsi_stock_list", listParams);
                   QuantizationStatic.GetApi().TradeTemplateParamsAdd("rsi_param_info", "rsi_stock_list", listParams);
                   LoadOptionalStock();
                }
            }
        }

        /// <summary>
        /// 行情推送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snapshot"></param>
        private void OnQuotePublished(object sender, QuoteSnapshot snapshot)
        {
            try
            {
                // Snapshots are matched on both code and market (the exchange read as the row's
                // market number). A code listed under the other market does not update the row.
                var model = OptionalStockSource.FirstOrDefault(s => s.StockCode == snapshot.ProdCode && s.StockMic == MarketNo(snapshot.Mic));
                if (model != null)
                {
                    // Fields update only when the last price has changed; a push with the same
                    // price but new change or balance figures leaves the row as it is.
                    // CirculationValue is divided by 100,000,000 and TotalBalance by 10,000, so
                    // for example 2,500,000,000 becomes 25 and 50,000 becomes 5.
                    if (model.LastPrice != snapshot.LastPrice)
                    {
                        model.LastPrice = snapshot.LastPrice;
                        model.ChangePct = snapshot.ChangePct;
                        model.CirculationValue = snapshot.CirculationValue / 100000000;
                        model.TotalBalance = snapshot.TotalBalance / 10000;
                    }
                    // StockName is empty after every load, so the first push for a row fills it;
                    // later name changes are not applied.
                    if (model.StockName == "")
                    {
                        model.StockName = snapshot.Name; 
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 加载可选股列表
        /// </summary>
        private void LoadOptionalStock()
        {
            try
            {
                // Entries are read from last to first, so rows show the stored list in reverse
                // order. Each entry must split on '.' into exactly two parts: "600000.SH" gives
                // market "1", "000001.SZ" gives "2", and any other suffix is kept as written.
                // Entries with no dot or several dots are dropped.
                var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery("rsi_param_info", "rsi_stock_list");
                ObservableCollection<RSIStockData> temp = new ObservableCollection<RSIStockData>();
                if (apiResult.ErrorNo == 0 && apiResult.Result.rsi_stock_list != null)
                {
                    for (int i = apiResult.Result.rsi_stock_list.Count - 1; i >= 0; i--)
                    {
                        var item = apiResult.Result.rsi_stock_list[i];
                        if (item != null)
                        {
                            RSIStockData model = new RSIStockData();
                            var strList = item.Split('.');
                            if (strList.Length == 2)
                            {
                                model.StockCode = strList[0];
                                if (strList[1] == "SH")
                                {
                                    model.StockMic = "1";
                                }
                                else if (strList[1] == "SZ")
                                {
                                    model.StockMic = "2";
                                }
                                else
                                {
                                    model.StockMic = strList[1];
                                }
                                model.StockName = "";
                                model.IsChecked = false;
                                temp.Add(model);
                            }
                        }
                    }
                    InfoPrompt = "";
                }
                else
                {
                    // A failed query still goes on with an empty list: the error text goes to
                    // InfoPrompt, OptionalStockSource is replaced, and subscriptions are renewed
                    // for no rows.
                    InfoPrompt = apiResult.ErrorInfo;
                }
                // The previous selection is looked up again by StockCode alone among the new rows;
                // if the code is gone, MyOldSelectInfo becomes null.
                MyOldSelectInfo = OptionalInfo;

                if (MyOldSelectInfo != null)
                {
                    MyOldSelectInfo = temp.FirstOrDefault(model => model.StockCode == MyOldSelectInfo.StockCode);
                }
                // Check marks survive a reload. With select-all on, every new row is checked.
                // Otherwise each code checked in the old collection is checked again in the new
                // one, matched by code only, so FirstOrDefault picks the first row with that code.
                if (IsSelectedAll)
                {
                    foreach (var item in temp)
                    {
                        item.IsChecked = true;
                    }
                }
                else
                {
                    var listStockCode = new List<string>();
                    foreach (var item in OptionalStockSource)
                    {
                        if (item.IsChecked)
                            listStockCode.Add(item.StockCode);
                    }
                    if (listStockCode.Count > 0)
                    {
                        foreach (var str in listStockCode)
                        {
                            var item1 = temp.FirstOrDefault(i => i.StockCode == str);
                            if (item1 != null)
                            {
                                item1.IsChecked = true;
                            }
                        }
                    }

                }
                
                // The new collection replaces the old one as a whole before subscribing, because
                // SubscribeSnapshots and the one-time binding both read OptionalStockSource.
                OptionalStockSource = temp;
                SubscribeSnapshots();
                BindIndividualStockEvent();

            }
            catch (Exception ex)
            {
                // On any exception the view is left with an empty list and the message, and
                // subscriptions and the event binding are not renewed on this path.
                OptionalStockSource = new ObservableCollection<RSIStockData>();
                InfoPrompt = ex.Message;
            }
        }
        /// <summary>
        /// 个股行情监听
        /// </summary>
        private void BindIndividualStockEvent()
        {
            try
            {
                // The body runs once per instance. It sets the manager to add new stocks at the
                // bottom of a group, then empties group "RSI可选股". It refills the group from the
                // freshly loaded rows taken last to first, which restores the stored API order,
                // with each row's market number as MarketCode.
                if (_isBindIndividualStockEvent == false)
                {
                    _isBindIndividualStockEvent = true;
                    UserContext.IndividualManager.SetIndividualAddMode(IndividualAddMode.AddToButtomList);//设置添加个股的方式为添加到个股组的最后
                    //自选股清理
                    List<QuoteCode> listIndividualStock = UserContext.IndividualManager.GetIndividualStock("RSI可选股");
                    if (listIndividualStock != null && listIndividualStock.Count > 0)
                        UserContext.IndividualManager.RemoveIndividualStock(listIndividualStock, "RSI可选股");
                    _listLastIndividualStockChanged.Clear();
                    //保存股票数据
                    for (int i = OptionalStockSource.Count - 1; i >= 0; i--)
                    {
                        RSIStockData item = OptionalStockSource[i];
                        QuoteCode removeItem = new QuoteCode { ProdCode = item.StockCode, MarketCode = item.StockMic };
                        _listLastIndividualStockChanged.Add(removeItem);
                    }
                    UserContext.IndividualManager.AddIndividualStock(_listLastIndividualStockChanged, "RSI可选股");
                    //绑定可选股添加、删除、移动事件，联动行情看盘自选股的数据同步用于重新订阅
                    UserContext.IndividualManager.OnAddIndividualStock += OnAddIndividualStock;
                    UserContext.IndividualManager.OnRemoveIndividualStock += OnRemoveIndividualStock;
                    UserContext.IndividualManager.OnMoveIndividualStock += OnMoveIndividualStock;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 订阅行情,因为需要时时刷新价格和涨幅
        /// </summary>
        private void SubscribeSnapshots()
        {
            // The previous subscription, kept in _listLastSubscribeSnapshots, is cancelled and
            // cleared before a new one is made.
            if (_listLastSubscribeSnapshots.Count != 0)
            {
                QuoteHelper.CancelSubscribeSnapshot(_listLastSubscribeSnapshots, this);
                _listLastSubscribeSnapshots.Clear();
            }
            // Up to 100 rows are subscribed for pushes handled by OnQuotePublished; for example,
            // 80 rows give one 80-code subscription. With 101 or more rows nothing is subscribed
            // and _listLastSubscribeSnapshots stays empty, and the rows are filled once from
            // GetSnapshotList instead.
            if(OptionalStockSource.Count<=100)
            {
                foreach (var item in OptionalStockSource)
                {
                    QuoteCode quoteCode = new QuoteCode { ProdCode = item.StockCode, MarketCode = item.StockMic };
                    _listLastSubscribeSnapshots.Add(quoteCode);
                }
                if (_listLastSubscribeSnapshots.Count != 0)
                {
                    QuoteHelper.SubscribeSnapshot(_listLastSubscribeSnapshots, this);
                }
            }
            else
            {
                List<QuoteCode> listQuoteCode = new List<QuoteCode>();
                foreach (var item in OptionalStockSource)
                {
                    QuoteCode quoteCode = new QuoteCode { ProdCode = item.StockCode, MarketCode = item.StockMic };
                    listQuoteCode.Add(quoteCode);
                }
                List<QuoteSnapshot> Snapshots = null;
                // Snapshots is set inside the callback, so rows are updated here only if the
                // callback has run by the time GetSnapshotList returns. The update uses the same
                // scaling and empty-name rule as OnQuotePublished, but without the price-change
                // check.
                QuoteHelper.GetSnapshotList(listQuoteCode, (List<QuoteSnapshot> snapshotList) => { Snapshots = new List<QuoteSnapshot>(snapshotList); });
                if (Snapshots != null)
                {
                    foreach(var item in Snapshots)
                    {
                        var model = OptionalStockSource.FirstOrDefault(s => s.StockCode == item.ProdCode && s.StockMic == MarketNo(item.Mic));
                        if(model!=null)
                        {
                            model.ChangePct = item.ChangePct;
                            model.LastPrice = item.LastPrice;
                            model.CirculationValue = item.CirculationValue / 100000000;
                            model.TotalBalance = item.TotalBalance / 10000;
                            if (model.StockName == "")
                            {
                                model.StockName = item.Name;
                            }
                        }
                    }
                }
            }
        }
    }
}
