/*
 * Backs a stock pool panel: it loads the pool's codes from the quantization platform API, fills in
 * quote snapshot fields, and keeps prices current through a snapshot subscription and the
 * QuoteAdapter.OnPublished event. Deleting rows, importing from CSV, positions or individual
 * groups, and adding through ZALBELIXStockMessage events all work the same way: they build a
 * comma-joined code list, call the platform, then call InitData to reload. InitData runs
 * ExecuteRefreshStockPool on a thread-pool task, which replaces StockPool with a new collection
 * and then calls UpdateQuoteCode to move the subscription to the new rows. Row clicks turn a code
 * such as "000001.XSHE" into a quote code through the keyboard wizard and publish a message tagged
 * with this panel's GroupId. OnOpened must run first, since it hooks the quote event, does the
 * first load and subscribes to stock messages.
 */
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// KSAI股票池  ViewModel
    /// </summary>
    [Export("ZALBELIXStockPoolViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXStockPoolViewModel : Plugin
    {
        #region 变量

        /// <summary>
        /// Holds the codes currently subscribed for snapshots, so UpdateQuoteCode can cancel
        /// exactly that set before it subscribes the next one.
        /// </summary>
        List<QuoteCode> _QuoteCodeList = new List<QuoteCode>();

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ZALBELIXStockPoolViewModel()
        {
            _QuoteCodeList = new List<QuoteCode>();
            this.StockPool = new System.Collections.ObjectModel.ObservableCollection<StockPoolData>();
            this.ZALBELIXConfigItemSource = new System.Collections.ObjectModel.ObservableCollection<MenuItem>();
        }

        #endregion

        #region 重载函数

        /// <summary>
        /// Runs when the panel opens and does three things in order: it hooks live quotes, starts
        /// the first load through InitData, and re-subscribes to stock messages, with Unsubscribe
        /// first so that a second open leaves one handler.
        /// </summary>
        public override void OnOpened()
        {
            // The quote handler is detached before it is attached, so opening the panel twice
            // does not attach it twice.
            QuaberixContext.QuoteAdapter.OnPublished -= Api_OnPublished;
            QuaberixContext.QuoteAdapter.OnPublished += Api_OnPublished;
            InitData();
            //订阅导入子应用股票消息
            this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXStockMessage>>().Unsubscribe(OnStockMessage);
            // OnStockMessageCondition filters the subscription, so OnStockMessage only receives
            // messages whose GroupId matches this panel's GroupId.
            this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXStockMessage>>().Subscribe(OnStockMessage, OnStockMessageCondition);
        }

        #endregion

        #region 属性

        /// <summary>
        /// Status text for the panel: ExecuteRefreshStockPool clears it, then sets it to the
        /// empty-pool notice or the API error text, and InitData's catch blocks set it to an
        /// exception message.
        /// </summary>
        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }

        /// <summary>
        /// Replaced with a new collection on every refresh rather than changed in place, so
        /// anything holding the old collection keeps the old rows; the commands and Api_OnPublished
        /// always read the current value.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<StockPoolData> StockPool
        {
            get { return GetValue(() => StockPool); }
            set { SetValue(() => StockPool, value); }
        }

        /// <summary>
        /// Bound to the select-all box; IsCheckedCommand keeps it in step with the rows, and every
        /// refresh resets it to false because the new rows all start unchecked.
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        /// <summary>
        /// Items for the row context menu; RowRightButtonClickCommand builds a fresh list on each
        /// right click and assigns it here.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.MenuItem> ZALBELIXConfigItemSource
        {
            get { return GetValue(() => ZALBELIXConfigItemSource); }
            set { SetValue(() => ZALBELIXConfigItemSource, value); }
        }

        /// <summary>
        /// Reload only; if a refresh is already running, InitData drops this request.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(() => 
                {
                    this.InitData();
                });
            }
        }

        /// <summary>
        /// 删除股票池股票
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Joins the StockCode of each checked row with commas, for example checked
                    // rows "000001.XSHE" and "600000.XSHG" give "000001.XSHE,600000.XSHG"; an
                    // empty result means nothing was checked.
                    string strDelCodes = "";
                    foreach (var itemStockPool in this.StockPool)
                    {
                        if (itemStockPool.IsChecked)
                        {
                            if (strDelCodes == "")
                            {
                                strDelCodes = itemStockPool.StockCode;
                            }
                            else
                            {
                                strDelCodes = strDelCodes + "," + itemStockPool.StockCode;
                            }
                        }
                    }
                    // The confirm box only appears when at least one row is checked; choosing No
                    // leaves the pool untouched and skips the reload.
                    if (strDelCodes != "")
                    {
                        if (MessageBox.Confirm("确定要从股票池中删除吗？", "提示") == WPF.Core.MessageBoxResult.No)
                        {
                            return;
                        }
                        if (strDelCodes != "")
                        {
                            //调用接口，从量化平台删除股票池股票
                            System.Collections.Generic.IList<KeyValuePair<string,string>> lstParamList = new System.Collections.Generic.List<KeyValuePair<string, string>>()
                            {
                                new KeyValuePair<string, string>("stock_code",strDelCodes)
                            };
                            // Deletes through the same table name and template number that
                            // ExecuteRefreshStockPool queries, while the add paths use
                            // KSAITRADE_TDGG_GLOBAL_SAVE_TEMPLATE_NO; a nonzero ErrorNo shows
                            // ErrorInfo.
                            var apiRt = QuantizationStatic.GetApi().TradeTemplateParamsDel(
                                Constants.KSAITRADE_TDGG_ALL_TABLENAME, Constants.KSAITRADE_TEMPLATE_NO, lstParamList);
                            if (apiRt.ErrorNo != 0)
                            {
                                MessageBox.Error(apiRt.ErrorInfo, Constants.MSG_BOX_ERR_TITLE);
                            }
                        }
                        // Reloads whether or not the delete succeeded, so after a failure the
                        // panel shows what the platform still holds.
                        this.InitData();
                    }
                    else
                    {
                        MessageBox.Info("请选择要删除的股票", Constants.MSG_BOX_INFO_TITLE);
                    }

                });
            }
        }

        /// <summary>
        /// Keeps IsSelectedAll in step after one row's box changes; the result depends on that
        /// row's IsChecked already holding the new value when the command runs.
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(isCheck =>
                {
                    // Unchecking any row clears select-all at once, with no scan of the rows.
                    if (isCheck == false)
                    {
                        if (this.IsSelectedAll != isCheck)
                        {
                            this.IsSelectedAll = isCheck;
                        }
                    }
                    else
                    {
                        // Checking a row sets select-all only when every row is checked, for
                        // example the last unchecked one out of five; the scan stops at the first
                        // unchecked row and leaves IsSelectedAll false.
                        if (this.IsSelectedAll != isCheck)
                        {
                            bool isAllCheck = true;
                            foreach (var itemStockPool in this.StockPool)
                            {
                                if (itemStockPool.IsChecked == false)
                                {
                                    //没有全选中
                                    isAllCheck = false;
                                    return;
                                }
                            }

                            if (isAllCheck == true)
                            {
                                this.IsSelectedAll = isCheck;
                            }

                        }
                    }
                });
            }
        }

        /// <summary>
        /// 设置全选
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            // Writes the box's value to every row; IsSelectedAll itself is set by the binding, not
            // by this command.
            get
            {
                return new DelegateCommand<bool>(isCheck =>
                {
                    foreach (var itemStockPool in this.StockPool)
                    {
                        itemStockPool.IsChecked = isCheck;
                    }
                });
            }
        }

        /// <summary>
        /// 选中行左键事件
        /// </summary>
        public ICommand RowLeftButtonClickCommand
        {
            get
            {
                // Single click: shows the row's stock in other quote panels of the same group; a
                // null row, or a code without exactly one dot, does nothing.
                return new DelegateCommand<StockPoolData>((s) =>
                {
                    if (s == null)
                    {
                        return;
                    }
                    // StockCode has the form code.suffix, for example "000001.XSHE" splits into
                    // "000001" and "XSHE"; XSHE maps to Constants.MIC_SZ, XSHG to
                    // Constants.MIC_SH, and any other suffix leaves the market filter as an empty
                    // string.
                    string[] strCode = s.StockCode.Split('.');
                    if (strCode.Length == 2)
                    {
                        string strMic = "";
                        if (strCode[1] == "XSHE")
                        {
                            strMic = Constants.MIC_SZ;
                        }
                        else if (strCode[1] == "XSHG")
                        {
                            strMic = Constants.MIC_SH;
                        }

                        // A one-entry market list that limits the wizard lookup to the market
                        // found from the suffix.
                        List<string> HqFrange = new List<string>();
                        HqFrange.Add(strMic);

                        // Takes the first match only; with no match an error names the bare code
                        // and no message is sent.
                        var firstCode = QuaberixContext.QuoteAdapter.GetKeyboradWizard(
                             strCode[0], EComponentType.Quote | EComponentType.BaseData, HqFrange, null).FirstOrDefault();

                        if (firstCode == null)
                        {
                            MessageBox.Error("未找到 " + strCode[0] + " 对应的交易所", Constants.MSG_BOX_ERR_TITLE);
                            return;
                        }

                        // Uses the wizard's ProdCode and MarketCode, not the parsed text, and sets
                        // GroupId so only panels of this group react; IsOnlyRefreshMarket is set
                        // before publishing.
                        H5QuoteCodeMessage message = new H5QuoteCodeMessage { QuoteCode = new QuoteCode { ProdCode = firstCode.ProdCode, MarketCode = firstCode.MarketCode } };
                        message.GroupId = GroupId;
                        //设置区域 刷新大单流向
                        message.IsOnlyRefreshMarket = true;
                        EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
                    }
                });
            }
        }

        /// <summary>
        /// 选中行右键事件
        /// </summary>
        public ICommand RowRightButtonClickCommand
        {
            get
            {
                // Rebuilds the context menu on each right click: three fixed entries, then one
                // entry per individual group; every item calls ContextButtonClick, which tells
                // them apart only by header text.
                return new DelegateCommand(() =>
                {
                    System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.MenuItem> menuList = 
                        new System.Collections.ObjectModel.ObservableCollection<MenuItem>();
                    MenuItem mi0 = new MenuItem();
                    mi0.Header = "导出至csv";
                    mi0.Click += new RoutedEventHandler(ContextButtonClick);
                    menuList.Add(mi0);
                    MenuItem mi1 = new MenuItem();
                    mi1.Header = "从csv中导入";
                    mi1.Click += new RoutedEventHandler(ContextButtonClick);
                    menuList.Add(mi1);
                    MenuItem mi2 = new MenuItem();
                    mi2.Header = "从持仓转入股票池";
                    mi2.Click += new RoutedEventHandler(ContextButtonClick);
                    menuList.Add(mi2);

                    // A null or empty group list adds no group entries, leaving only the three
                    // fixed ones.
                    List<string> individualGroups = UserContext.IndividualManager.GetIndividualGroup();
                    if (individualGroups != null && individualGroups.Count > 0)
                    {
                        // At most the first 10 groups get an entry; each header is "自选" followed
                        // by the group name, and ContextButtonClick strips those two characters
                        // again to get the name back.
                        foreach (var groupName in individualGroups.Take(10))
                        {
                            MenuItem mi_ = new MenuItem();
                            mi_.Header = "自选" + groupName;
                            mi_.Click += new RoutedEventHandler(ContextButtonClick);
                            menuList.Add(mi_);
                        }
                    }

                    // Assigning a new list, rather than changing the old one, is what the binding
                    // sees as the menu changing.
                    this.ZALBELIXConfigItemSource = menuList;
                });
            }
        }

        /// <summary>
        /// 选中行双击事件 
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get
            {
                // Double click: resolves the code the same way as a single click, but publishes a
                // PositionDoubleClickMessage with EntrustBS '1' and this panel's GroupId.
                return new DelegateCommand<StockPoolData>((s) =>
                {
                    //股票池选中行双击事件
                    if (s == null)
                    {
                        return;
                    }
                    string[] strCode = s.StockCode.Split('.');
                    if (strCode.Length == 2)
                    {
                        string strMic = "";
                        if (strCode[1] == "XSHE")
                        {
                            strMic = Constants.MIC_SZ;
                        }
                        else if (strCode[1] == "XSHG")
                        {
                            strMic = Constants.MIC_SH;
                        }

                        List<string> HqFrange = new List<string>();
                        HqFrange.Add(strMic);

                        var firstCode = QuaberixContext.QuoteAdapter.GetKeyboradWizard(
                            strCode[0], EComponentType.Quote | EComponentType.BaseData, HqFrange, null).FirstOrDefault();
                        if (firstCode == null)
                        {
                            MessageBox.Error("未找到 " + strCode[0] + " 对应的交易所", Constants.MSG_BOX_ERR_TITLE);
                            return;
                        }

                        // Only reached when the wizard found a match; otherwise the error box is
                        // shown and nothing is published.
                        var Cmsg = EventAggregator.GetEvent<PubSubEvent<Bribebex.PTrade.Core.PositionDoubleClickMessage>>();
                        Bribebex.PTrade.Core.PositionDoubleClickMessage message = new PositionDoubleClickMessage
                        {
                            QuoteCode = new QuoteCode { ProdCode = firstCode.ProdCode, MarketCode = firstCode.MarketCode },
                            EntrustBS = '1',
                        };
                        message.GroupId = GroupId;
                        Cmsg.Publish(message);
                    }


                });
            }
        }

        /// <summary>
        /// 导出股票池股票至csv
        /// </summary>
        void ExportStockPoolToCSV()
        {
            try
            {
                // An empty pool shows an error and opens no save dialog.
                if (StockPool.Count <= 0)
                {
                    MessageBox.Error("股票池中没有股票信息", Constants.MSG_BOX_ERR_TITLE);
                    return;
                }
                // Keeps a reference to the collection as it is now; a refresh that replaces
                // StockPool during the export does not change what this export writes.
                System.Collections.ObjectModel.ObservableCollection<StockPoolData> StockPoolList = this.StockPool;
                // The suggested file name is "KSAI股票池" plus the current date in yyyyMMdd form, and
                // FileMode.Create overwrites an existing file of that name.
                Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog()
                {
                    Title = "导入至csv文件",
                    Filter = "csv文件(*.csv)|*.csv",
                    FileName = string.Format("KSAI股票池{0}.{1}", DateTime.Now.ToString("yyyyMMdd"), "csv"),
                    RestoreDirectory = true
                };
                if (saveDlg.ShowDialog() == true)
                {
                    // Writes one code per line, with no header, in GB2312. This matches the layout
                    // and encoding the CSV import reads. The writer is closed whether or not an
                    // exception is thrown.
                    using (StreamWriter sw = new StreamWriter(new FileStream(saveDlg.FileName, FileMode.Create), Encoding.GetEncoding("GB2312")))
                    {
                    string strwrite = "";
                    // Each row writes only its StockCode, for example "600000.XSHG", so the other
                    // columns are not exported.
                    foreach (var items in StockPoolList)
                    {
                        strwrite = items.StockCode;
                        sw.WriteLine(strwrite);
                    }
                    sw.Close();
                    }
                    MessageBox.Info("导出成功", Constants.MSG_BOX_INFO_TITLE);
                }
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, Constants.MSG_BOX_ERR_TITLE);
            }
        }

        /// <summary>
        /// 从CSV导入股票池股票
        /// </summary>
        void ImportStockPoolFromCSV()
        {
            // Reads codes from a CSV file, adds the ones the pool does not already hold in one API
            // call, then reloads; a failure anywhere, including opening the file, is shown in an
            // error box.
            try
            {
                //打开文件对话框
                Microsoft.Win32.OpenFileDialog openfile = new Microsoft.Win32.OpenFileDialog();
                openfile.Multiselect = false;
                openfile.Title = "请选择excel文件";
                openfile.Filter = "csv文件(*.csv)|*.csv";
                // Cancelling the dialog does nothing and shows no message.
                if (openfile.ShowDialog() == true)
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(openfile.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(fs, System.Text.Encoding.GetEncoding("GB2312")))
                    {
                    string strLine = "";
                    string strDelCodes = "";
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        // A line is taken only if it holds ".XSHE" or ".XSHG" and has no comma, so
                        // a header line or a multi-column row is skipped; the whole line, with no
                        // trimming, becomes the code.
                        if (strLine.IndexOf(".XSHE") != -1 || strLine.IndexOf(".XSHG") != -1)
                        {
                            if (strLine.IndexOf(',') == -1)
                            {
                                //不存在的代码加入
                                if (this.StockPool.FirstOrDefault(s => s.StockCode == strLine) == null)
                                {
                                    // Codes are kept only once and only if the loaded pool lacks
                                    // them; strDelCodes gathers codes to add, each followed by a
                                    // comma.
                                    if (!(strDelCodes.Contains(strLine)))
                                    {
                                        strDelCodes = strDelCodes + strLine + ",";
                                    }
                                }
                            }
                        }
                    }
                    if (strDelCodes != "")
                    {
                        // Drops the trailing comma, for example "000001.XSHE,600000.XSHG," becomes
                        // "000001.XSHE,600000.XSHG".
                        strDelCodes = strDelCodes.Substring(0, strDelCodes.Length - 1);
                        //调用接口，从量化平台添加股票池股票
                        System.Collections.Generic.IList<KeyValuePair<string, string>> lstParamList = new System.Collections.Generic.List<KeyValuePair<string, string>>()
                        {
                            new KeyValuePair<string, string>("table_name",Constants.KSAITRADE_TDGG_STOCK_POOL_TABLENAME),
                            new KeyValuePair<string, string>("stock_code",strDelCodes)
                        };
                        // The result of this call is checked, so "导入成功" is not shown if the
                        // platform rejected the add.
                        var apiRt = QuantizationStatic.GetApi().TradeTemplateParamsAdd(
                            Constants.KSAITRADE_TDGG_ALL_TABLENAME, Constants.KSAITRADE_TDGG_GLOBAL_SAVE_TEMPLATE_NO, lstParamList);
                        if (apiRt.ErrorNo != 0)
                        {
                            MessageBox.Error(apiRt.ErrorInfo, Constants.MSG_BOX_ERR_TITLE);
                            return;
                        }
                    }
                    // Runs even when the file held no new codes and no API call was made, so the
                    // success message below is also shown in that case.
                    InitData();
                    fs.Close();
                    sr.Close();
                    }
                    MessageBox.Info("导入成功", Constants.MSG_BOX_INFO_TITLE);
                }
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, Constants.MSG_BOX_ERR_TITLE);
            }
        }

        /// <summary>
        /// 从持仓导入股票池股票
        /// </summary>
        void ImportStockPoolFromPositionInfo()
        {
            try
            {
                // Loads positions, leaving out the exchange types Constants.MARK_HGTGG and
                // Constants.MARK_XY; a null or empty result shows an info box and makes no call.
                System.Collections.ObjectModel.ObservableCollection<Bribebex.TradeApi.PositionQryResponse> response = this.SecuUser.TradeData.GetPositionInfos(p => p.ExchangeType != Constants.MARK_HGTGG && p.ExchangeType != Constants.MARK_XY);

                if (response == null || response.Count <= 0)
                {
                    MessageBox.Info("没有查询到持仓股票信息", Constants.MSG_BOX_INFO_TITLE);
                    return;
                }
                string strAddCodes = "";
                foreach (Bribebex.TradeApi.PositionQryResponse p in response)
                {
                    // Builds code.suffix: exchange type Constants.MARK_SZGG gets MIC_SZ_TRADE, and
                    // every other kept type gets MIC_SH_TRADE, for example a non-SZGG position
                    // "600000" gives "600000." plus MIC_SH_TRADE.
                    string strTemp = p.StockCode + ".";
                    if (p.ExchangeType == Constants.MARK_SZGG)
                    {
                        strTemp = strTemp + Constants.MIC_SZ_TRADE;
                    }
                    else
                    {
                        strTemp = strTemp + Constants.MIC_SH_TRADE;
                    }
                    // Only codes missing from the loaded pool are added, so importing the same
                    // positions twice sends nothing the second time.
                    if (this.StockPool.FirstOrDefault(s => s.StockCode == strTemp) == null)
                    {
                        //不存在的添加
                        strAddCodes = strAddCodes + strTemp + ",";
                    }
                }
                if (strAddCodes != "")
                {
                    // Strips the trailing comma left by the loop before the codes are sent.
                    strAddCodes = strAddCodes.Substring(0, strAddCodes.Length - 1);
                    //调用接口，从量化平台添加股票池股票
                    System.Collections.Generic.IList<KeyValuePair<string, string>> lstParamList = new System.Collections.Generic.List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>("table_name",Constants.KSAITRADE_TDGG_STOCK_POOL_TABLENAME),
                        new KeyValuePair<string, string>("stock_code",strAddCodes)
                    };
                    var apiRt = QuantizationStatic.GetApi().TradeTemplateParamsAdd(
                        Constants.KSAITRADE_TDGG_ALL_TABLENAME, Constants.KSAITRADE_TDGG_GLOBAL_SAVE_TEMPLATE_NO, lstParamList);
                    // On success the pool is reloaded before the message is shown; since InitData
                    // only starts a task, the rows may still be refreshing while the box is open.
                    if (apiRt.ErrorNo == 0)
                    {
                        //刷新股票池
                        InitData();
                        MessageBox.Info("导入成功", Constants.MSG_BOX_INFO_TITLE);
                    }
                    else
                    {
                        MessageBox.Error(apiRt.ErrorInfo, Constants.MSG_BOX_ERR_TITLE);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, Constants.MSG_BOX_ERR_TITLE);
            }
        }

        /// <summary>
        /// 从我的自选股导入股票池股票
        /// </summary>
        void ImportStockPoolFromIndividual(string strGroupName)
        {
            try
            {
                // Takes the group name as given by ContextButtonClick; a null or empty list shows
                // an info box and makes no call.
                List<QuoteCode> lstQuoteCode = UserContext.IndividualManager.GetIndividualStock(strGroupName);
                if (lstQuoteCode == null || lstQuoteCode.Count <= 0)
                {
                    MessageBox.Info("没有查询到自选股股票信息", Constants.MSG_BOX_INFO_TITLE);
                    return;
                }
                string strAddCodes = "";
                foreach (QuoteCode p in lstQuoteCode)
                {
                    string strTemp = p.ProdCode + ".";
                    // Only Shenzhen and Shanghai codes are given a suffix; a code from another
                    // market is skipped.
                    if (p.Mic == Constants.MIC_SZ)
                    {
                        strTemp = strTemp + Constants.MIC_SZ_TRADE;
                    }
                    else if (p.Mic == Constants.MIC_SH)
                    {
                        strTemp = strTemp + Constants.MIC_SH_TRADE;
                    }
                    else
                    {
                        continue;
                    }
                    // The same duplicate check as the position import: a code already in the pool
                    // is left out, and if every code is present no call is made and no message is
                    // shown.
                    if (this.StockPool.FirstOrDefault(s => s.StockCode == strTemp) == null)
                    {
                        //不存在的添加
                        strAddCodes = strAddCodes + strTemp + ",";
                    }
                }
                // Joins, trims the trailing comma and sends the codes the same way as the position
                // import, with the same success and error handling.
                if (strAddCodes != "")
                {
                    strAddCodes = strAddCodes.Substring(0, strAddCodes.Length - 1);
                    //调用接口，从量化平台添加股票池股票
                    System.Collections.Generic.IList<KeyValuePair<string, string>> lstParamList = new System.Collections.Generic.List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>("table_name",Constants.KSAITRADE_TDGG_STOCK_POOL_TABLENAME),
                        new KeyValuePair<string, string>("stock_code",strAddCodes)
                    };
                    var apiRt = QuantizationStatic.GetApi().TradeTemplateParamsAdd(
                        Constants.KSAITRADE_TDGG_ALL_TABLENAME, Constants.KSAITRADE_TDGG_GLOBAL_SAVE_TEMPLATE_NO, lstParamList);
                    if (apiRt.ErrorNo == 0)
                    {
                        //刷新股票池
                        InitData();
                        MessageBox.Info("导入成功", Constants.MSG_BOX_INFO_TITLE);
                    }
                    else
                    {
                        MessageBox.Error(apiRt.ErrorInfo, Constants.MSG_BOX_ERR_TITLE);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, Constants.MSG_BOX_ERR_TITLE);
            }
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 参数菜单点击时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ContextButtonClick(object sender, RoutedEventArgs e)
        {
            string strHeader = (string)((MenuItem)sender).Header;
            // Tells the menu entries apart by exact header text, so a fixed header here and in
            // RowRightButtonClickCommand must change together; any other header is a group entry,
            // for example "自选Tech" becomes group name "Tech" after the first two characters are
            // removed.
            if (strHeader == "导出至csv")
            {
                //导出股票池股票
                ExportStockPoolToCSV();
            }
            else if (strHeader == "从csv中导入")
            {
                //添加股票池股票
                ImportStockPoolFromCSV();
            }
            else if (strHeader == "从持仓转入股票池")
            {
                //添加股票池股票
                ImportStockPoolFromPositionInfo();
            }
            else
            {
                //从自选股分组导入
                string strGroupName = strHeader.Substring(2, strHeader.Length - 2);
                ImportStockPoolFromIndividual(strGroupName);
            }
        }
        #region 初始化股票池
        private void InitData()
        {
            // IsIdle acts as a one-at-a-time gate for refreshes. A refresh asked for while one is
            // running is dropped, not queued. ExecuteRefreshStockPool sets it back to true at its
            // last line, or the task resets it when the refresh fails, so the next refresh can run
            // only once the running one has ended.
            if (this.IsIdle == false)
                return;
            this.IsIdle = false;
            try
            {
                // Hands the refresh to a thread-pool task, so this method returns before the pool
                // is reloaded. The catch only sees a failure to start the task. A failure inside
                // ExecuteRefreshStockPool is caught in the task, which shows it and resets IsIdle.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        ExecuteRefreshStockPool();
                    }
                    catch (Exception ex)
                    {
                        this.InfoPrompt = ex.Message;
                        this.IsIdle = true;
                    }
                });
            }
            catch (Exception e)
            {
                this.InfoPrompt = e.Message;
                this.IsIdle = true;
            }
        }
        #endregion

        #region 添加股票池股票
        /// <summary>
        /// Adds one stock from a matching ZALBELIXStockMessage: a code already in the loaded pool
        /// is refused with an error and no API call; otherwise it is sent alone, and on success the
        /// box is shown before the reload starts.
        /// </summary>
        private void OnStockMessage(ZALBELIXStockMessage msg)
        {
            if (this.StockPool.FirstOrDefault(s => s.StockCode == msg.StockCode) != null)
            {
                MessageBox.Error("股票池中已经存在相应的股票", Constants.MSG_BOX_ERR_TITLE);
                return;
            }
            //调用接口，从量化平台添加股票池股票
            IList<KeyValuePair<string, string>> lstParamList = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("table_name",Constants.KSAITRADE_TDGG_STOCK_POOL_TABLENAME),
                new KeyValuePair<string, string>("stock_code",msg.StockCode)
            };
            var apiRt = QuantizationStatic.GetApi().TradeTemplateParamsAdd(
                Constants.KSAITRADE_TDGG_ALL_TABLENAME, Constants.KSAITRADE_TDGG_GLOBAL_SAVE_TEMPLATE_NO, lstParamList);
            if (apiRt.ErrorNo == 0)
            {
                MessageBox.Info("股票池添加股票成功！", Constants.MSG_BOX_INFO_TITLE);
                //刷新股票池
                InitData();
            }
            else
            {
                MessageBox.Error(apiRt.ErrorInfo, Constants.MSG_BOX_ERR_TITLE);
            }
        }

        /// <summary>
        /// The subscription filter from OnOpened: only messages from this panel's group get
        /// through.
        /// </summary>
        private bool OnStockMessageCondition(ZALBELIXStockMessage msg)
        {
            //如果消息组ID相同
            return msg.GroupId == GroupId;
        }
        #endregion

        /// <summary>
        /// Does the actual reload on a thread-pool task: queries the pool codes, builds rows with
        /// default values, fills them from one snapshot request, swaps StockPool, moves the
        /// snapshot subscription, and only then sets IsIdle back to true.
        /// </summary>
        private void ExecuteRefreshStockPool()
        {
            // Cleared first so an earlier error or empty-pool notice does not stay once the new
            // result is in.
            InfoPrompt = "";
            var apiRt = QuantizationStatic.GetApi().TradeTemplateParamsQuery(
                Constants.KSAITRADE_TDGG_ALL_TABLENAME, Constants.KSAITRADE_STOCK_COLUMN_NAME, Constants.KSAITRADE_TEMPLATE_NO, null, null);
            List<StockPoolData> StockPoolList = new List<StockPoolData>();
            
            // A nonzero ErrorNo, a null Result or a null list all lead to the else branch, which
            // shows ErrorInfo and still goes on to set an empty pool below.
            if (apiRt.ErrorNo == 0 && (apiRt.Result != null) && (apiRt.Result.zalbelix_trade_stock_list != null))
            {
                // An empty list sets the notice but still runs the rest, so the panel ends with
                // zero rows.
                if (apiRt.Result.zalbelix_trade_stock_list.Count <= 0)
                {
                    InfoPrompt = "股票池无股票";
                }
                //获取的股票参数列表
                foreach (var items in apiRt.Result.zalbelix_trade_stock_list)
                {
                    // Entries with a null code get no row at all.
                    if (items.code != null)
                    {
                        //填充股票池股票信息
                        StockPoolData data = new StockPoolData();
                        string[] strCode = items.code.Split('.');
                        // Only a code with exactly one dot fills Code and Mic; any other shape
                        // keeps the row with its StockCode but leaves Code and Mic unset, and a
                        // suffix other than XSHE or XSHG leaves Mic unset.
                        if (strCode.Length == 2)
                        {
                            data.Code = strCode[0];
                            if (strCode[1] == "XSHE")
                            {
                                data.Mic = Constants.MIC_SZ;
                            }
                            else if (strCode[1] == "XSHG")
                            {
                                data.Mic = Constants.MIC_SH;
                            }
                        }
                        data.ChangePct = 0;
                        data.ChangePct5 = 0;
                        data.TurnoverRatio = 0;
                        data.LastPrice = 0;
                        data.StockName = "";
                        data.Industry = "";
                        data.Concept = "";
                        data.IsChecked = false;
                        data.Region = "";
                        data.StockCode = items.code;
                        // Every row gets the same fixed StrategyCombo text; nothing in this class
                        // changes it afterwards.
                        data.StrategyCombo = "未被策略引用";
                        StockPoolList.Add(data);
                    }
                }
            }
            else
            {
                // Shows the API's error text; the rows list is still empty at this point.
                this.InfoPrompt = apiRt.ErrorInfo;
            }
            //刷新股票池
            List<QuoteCode> lstQuoteCode = new List<QuoteCode>();
            // Builds one quote code per row from the parsed Code and Mic, so a snapshot can only
            // be matched to rows whose code parsed.
            foreach (StockPoolData stockCode in StockPoolList)
            {
                QuoteCode item = new QuoteCode();
                item.ProdCode = stockCode.Code;
                item.MarketCode = stockCode.Mic;
                lstQuoteCode.Add(item);
            }
            // Stays null unless the callback has run by the time GetSnapshotList returns; in that
            // case the rows keep their zero prices and empty names until live quotes arrive.
            List<QuoteSnapshot> Snapshots = null;
            
            QuoteHelper.GetSnapshotList(lstQuoteCode, (List<QuoteSnapshot> snapshotList) =>
            {
                Snapshots = new List<QuoteSnapshot>(snapshotList);
            });

            // Each snapshot is matched to a row by ProdCode and Mic; a snapshot with no matching
            // row is ignored.
            if (Snapshots != null)
            {
                foreach (QuoteSnapshot snapshot in Snapshots)
                {
                    //更新历史数据的行情信息
                    StockPoolData data = StockPoolList.FirstOrDefault(s => s.Code == snapshot.ProdCode && s.Mic == snapshot.Mic);
                    if (data != null)
                    {
                        data.ChangePct = snapshot.ChangePct;
                        data.ChangePct5 = snapshot.ChangePctMin5;
                        data.TurnoverRatio = snapshot.TurnoverRatio;
                        data.LastPrice = snapshot.LastPrice;
                        data.StockName = snapshot.Name;
                    }
                }
            }
            // Cleared because every new row starts unchecked.
            this.IsSelectedAll = false;
            // Publishes the new rows as one new collection, replacing the old one in a single
            // assignment.
            this.StockPool = new System.Collections.ObjectModel.ObservableCollection<StockPoolData>(StockPoolList);
            //订阅行情快照
            UpdateQuoteCode();
            this.IsIdle = true;
        }

        /// <summary>
        /// Moves the snapshot subscription to the new pool: it cancels the codes from the previous
        /// call, then subscribes the current rows only if there are at most 200, for example 250
        /// rows get no live updates and keep the values from the one-time snapshot.
        /// </summary>
        private void UpdateQuoteCode()
        {
            // Skipped on the first load, when nothing has been subscribed yet.
            if (_QuoteCodeList.Count > 0)
            {
                QuoteHelper.CancelSubscribeSnapshot(_QuoteCodeList, this);
                //清空用于订阅
                _QuoteCodeList.Clear();
            }
            //股票池股票数量小于200
            if (StockPool.Count <= 200)
            {
                foreach (var item in StockPool)
                {
                    var quoteCode = new QuoteCode()
                    {
                        ProdCode = item.Code,
                        MarketCode = item.Mic
                    };
                    _QuoteCodeList.Add(quoteCode);
                }
                // An empty pool leaves nothing subscribed.
                if (_QuoteCodeList.Count > 0)
                {                    
                    //数量不等于0的情况的情况下订阅行情
                    QuoteHelper.SubscribeSnapshot(_QuoteCodeList, this, SubscribeType.LocalTable);
                }
            }
        }

        /// <summary>
        /// 更新行情信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snapshot"></param>
        private void Api_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // Receives every published snapshot from the shared QuoteAdapter and updates only a
            // row in the current StockPool whose Code and Mic match; the stock name is set only by
            // ExecuteRefreshStockPool.
            StockPoolData msgData = StockPool.FirstOrDefault(s => s.Code == snapshot.ProdCode && s.Mic == snapshot.Mic);
            if (msgData != null)
            {
                msgData.ChangePct = snapshot.ChangePct;
                msgData.ChangePct5 = snapshot.ChangePctMin5;
                msgData.TurnoverRatio = snapshot.TurnoverRatio;
                msgData.LastPrice = snapshot.LastPrice;
            }
        }

        #endregion
    }
}
