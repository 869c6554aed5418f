// Members of QuantizationFinanceAnalysisStrategyViewModel from another version of the program (moved here from the .2
// and .4 pieces): its commands use types that no file holds (SelectedStrategy, StockDataLogic, CollectDataLogic, XmlLabel,
// MyWebClient, WrapWindow) and repeat the .3 piece's method names; its quarter query reads a reply layout that the
// API's FinanceAnalysisInfoQuery does not return. Left out of the build.
namespace Bribebex.PTrade.Quantization.ViewModels
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Quantization.Models;
    using Bribebex.WPF.Core;

    public partial class QuantizationFinanceAnalysisStrategyViewModel : Plugin
    {
        #region Command

        /// <summary>
        /// 刷新股票数据命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // Each read of the property creates a new command instance.
                return new DelegateCommand(() =>
                {
                    // With no strategy, or one without CollectData, the command does nothing.
                    FinanceStockCollectData selectDate = SelectedStrategy != null ? SelectedStrategy.CollectData : null;
                    if (selectDate == null)
                        return;
                    var period = selectDate.Period;
                    // Period values must match these strings exactly. Any other value, including
                    // null, refreshes nothing.
                    if (period == "近3月")
                        StockDataLogic.RefreshFinanceCurrent3MonthsStock((data) => { SelectedStrategy.StockDataRecords = data; });
                    else if (period == "近6月")
                        StockDataLogic.RefreshFinanceCurrent6MonthStock((data) => { SelectedStrategy.StockDataRecords = data; });
                    else if (period == "近1年")
                        StockDataLogic.RefreshFinanceCurrent1YearStock((data) => { SelectedStrategy.StockDataRecords = data; });
                    else if (period == "近2年")
                        StockDataLogic.RefreshFinanceCurrent2YearStock((data) => { SelectedStrategy.StockDataRecords = data; });
                    else if (period == "近3年")
                        StockDataLogic.RefreshFinanceCurrent3YearStock((data) => { SelectedStrategy.StockDataRecords = data; });
                });
            }
        }

        public ICommand MonitorCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (SelectedStrategy == null) return;

                    // The monitor list is cleared before the empty check, so a strategy with no
                    // records ends up with an empty monitor list.
                    SelectedStrategy.StockMonitis.Clear();
                    if (SelectedStrategy.StockDataRecords == null ||
                        SelectedStrategy.StockDataRecords.Count == 0) return;
                    List<MonitorStocks> stocks = new List<MonitorStocks>();

                    foreach (var stock in SelectedStrategy.StockDataRecords)
                    {
                        MonitorStocks monitor = new MonitorStocks();
                        monitor.StockData = stock;
                        // Each record starts with an empty monitor text.
                        monitor.Monitor = string.Empty;
                        stocks.Add(monitor);
                    }
                    // The list is replaced as a whole instead of being filled in place.
                    SelectedStrategy.StockMonitis = stocks;
                });
            }
        }

        public ICommand DisclosureCommand {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The command needs a selected strategy with CollectData and at least one
                    // queried stock. Otherwise it stops before any network call.
                    FinanceStockCollectData selectDate = SelectedStrategy != null ? SelectedStrategy.CollectData : null;
                    if (selectDate == null || 
                        selectDate.QueryStock==null  ||
                        selectDate.QueryStock.Count==0) return;

                    var cur = selectDate.QueryStock[0];
                    // The request code reverses the stock code around its dot and lower-cases the
                    // suffix, so "600000.SH" becomes "sh600000". STOCK_CODE must contain a dot, or
                    // Split('.')[1] throws IndexOutOfRangeException. Only the first queried stock
                    // is looked up.
                    var xurl = string.Concat(
                        "http://f10.eastmoney.com/ShareholderResearch/ShareholderResearchAjax?code=", 
                        string.Concat(cur.STOCK_CODE.ToLower().Split('.')[1],cur.STOCK_CODE.Split('.')[0])
                        );
                    // The download runs on the command's thread, so the screen waits until the
                    // response arrives.
                    var myweb = MyWebClient.DownWebSiteWithEncoding(xurl, "utf-8");

                    // If the download returns null, the existing disclosures stay as they were.
                    if (myweb == null) return;
                        List<DisclosureModle> modles =new List<DisclosureModle>();

                        XmlLabel lable = new XmlLabel(myweb);
                        // The start index of the "sdltgd" tag is the marker. Only INFO entries
                        // whose text contains that index, written as a string, become disclosure
                        // rows.
                        var sdltgdkey = lable.GetTagByAction("sdltgd").StartTagIndex;
                        var info = lable.GetTagByAction("INFO");
                        var infoStart = info.StartTagIndex;
                        var infoEnd = info.EndTagIndex;



                        // The loop walks indexes from the INFO start tag up to, but not including,
                        // its end tag. If the end index is not greater than the start, no rows are
                        // produced.
                        for (int i = infoStart; i < infoEnd; i++)
                        {
                            // The INFO tag is looked up again on every pass, so each pass parses
                            // the same label.
                            var aa = lable.GetTagByAction("INFO").GetCotentByIndex(i);

                            if (aa.Contains(sdltgdkey.ToString()))
                            {
                                XmlLabel lable2 = new XmlLabel(aa.ToString());

                                DisclosureModle model =new DisclosureModle();

                                model.ReportDate=lable2.GetTagByAction("RDATE").GetCotent();
                                // This counts the pieces between '|' separators, not the non-blank
                                // names. "A|B|" counts 3, and an empty value still counts 1.
                                model.SumShareholderName = lable2.GetTagByAction("SUMSHAREHOLDERNAME").GetCotent().Split('|').Length;
                                model.TotalShares = lable2.GetTagByAction("TOTALSHARES").GetCotent();
                                model.SharePercent=lable2.GetTagByAction("SHAREPERCENT").GetCotent();

                            var aavalue=    lable2.GetTagByAction("SHAREHOLDERNAME").GetCotent().Split('|');
                            StringBuilder sb=new StringBuilder();


                            // Numbers come from the position in the split, and blank pieces are
                            // skipped, so gaps stay. "A||B" gives "1.A" and "3.B".
                            for (int j = 0; j < aavalue.Length; j++)
                            {

                                if (!string.IsNullOrWhiteSpace(aavalue[j]))
                                {
                                    sb.Append(Convert.ToString(j + 1) + "." + aavalue[j]);


                                    sb.AppendLine();
                                }
                            }

                           var aav= lable2.GetTagByAction("SHARECHGDESC").GetCotent().Split('|');
                           StringBuilder sb2=new StringBuilder();
                            // The change descriptions are numbered the same way as the holder
                            // names, so a blank piece leaves a gap in the numbers.
                            for (int j = 0; j < aav.Length; j++)
                            {

                                if (!string.IsNullOrWhiteSpace(aav[j]))
                                {
                                    sb2.Append(Convert.ToString(j + 1) + "." + aav[j]);


                                    sb2.AppendLine();
                                }
                            }

                                model.Shareholdername =sb.ToString();

                                model.Sharechgdesc =sb2.ToString();


                                modles.Add(model);
                            }


                        }




                        // The list is cleared and then refilled, so it always holds only the
                        // latest parse. An empty parse leaves it empty.
                        if (SelectedStrategy != null)
                        {
                            SelectedStrategy.Disclosures.Clear();
                            SelectedStrategy.Disclosures.AddRange(modles);
                        }
                    
                });
            }
        }

        /// <summary>
        /// 进行自定义选股命令
        /// </summary>
        public ICommand ScreenCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Without a value, a message is shown and nothing is screened. This makes the
                    // later GetValueOrDefault return the typed value.
                    if (!CurScreenValue.HasValue)
                    {
                        WrapWindow.ShowDialog(WrapMessageBox.Show(null, "请输入筛选的数值", false), false);
                        return;
                    }

                    // Screening uses the strategy from CollectDataLogic, not SelectedStrategy. The
                    // two can refer to different strategies.
                    FinanceStrategyInfo selectedStrategy = CollectDataLogic.GetSelectFinanceStrategy();

                    if (selectedStrategy == null)
                    {
                        return;
                    }

                    // Screen receives the records list. Nothing is assigned back here, so any
                    // result must come from changes to that list.
                    StockDataLogic.Screen(CurScreenValue.GetValueOrDefault(), CurScreenType, selectedStrategy.StockDataRecords);
                });
            }
        }

        /// <summary>
        /// 清除筛选值命令
        /// </summary>
        public ICommand NaNScreenCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    FinanceStrategyInfo selectedStrategy = CollectDataLogic.GetSelectFinanceStrategy();
                    if (selectedStrategy == null)
                    {
                        WrapWindow.ShowDialog(
                            WrapMessageBox.Show(null, "当前没有选中对应的数据表格数据，请先进行下载数据或者选择对应的策略进行查询", false), false);
                        return;
                    }

                    // NaNScreen's result replaces the records, so the grid shows the returned
                    // list.
                    selectedStrategy.StockDataRecords =
                        StockDataLogic.NaNScreen(selectedStrategy.StockDataRecords);
                });
            }
        }

        /// <summary>
        /// 切换筛选条件命令
        /// </summary>
        public ICommand QueryCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    FinanceStockCollectData selectDate = SelectedStrategy != null ? SelectedStrategy.CollectData : null;
                    if (selectDate == null)
                        return;

                    // IsQuery is set before the disclosure download and the period match. It stays
                    // true even when no period matches.
                    selectDate.IsQuery = true;
                    var period = selectDate.Period;
                    // Disclosures load before the period query, and only when at least one stock
                    // is being queried. With no queried stock, only the period query runs.
                    if (selectDate.QueryStock != null && selectDate.QueryStock.Count > 0)
                    {

                        // This builds the same code as in DisclosureCommand: "600000.SH" becomes
                        // "sh600000". The stock code must contain a dot.
                        var xurl = string.Concat(
                            "http://f10.eastmoney.com/ShareholderResearch/ShareholderResearchAjax?code=",
                            string.Concat(selectDate.QueryStock[0].STOCK_CODE.ToLower().Split('.')[1], selectDate.QueryStock[0].STOCK_CODE.Split('.')[0])
                            );
                        var myweb = MyWebClient.DownWebSiteWithEncoding(xurl, "utf-8");

                        if (myweb != null)
                        {
                            List<DisclosureModle> modles = new List<DisclosureModle>();

                            XmlLabel lable = new XmlLabel(myweb);
                            var sdltgdkey = lable.GetTagByAction("sdltgd").StartTagIndex;
                            var info = lable.GetTagByAction("INFO");
                            var infoStart = info.StartTagIndex;
                            var infoEnd = info.EndTagIndex;



                            // The parsing matches DisclosureCommand. A change to the rules in one
                            // place needs the same change in the other.
                            for (int i = infoStart; i < infoEnd; i++)
                            {
                                var aa = lable.GetTagByAction("INFO").GetCotentByIndex(i);

                                if (aa.Contains(sdltgdkey.ToString()))
                                {
                                    XmlLabel lable2 = new XmlLabel(aa.ToString());

                                    DisclosureModle model = new DisclosureModle();

                                    model.ReportDate = lable2.GetTagByAction("RDATE").GetCotent();
                                    model.SumShareholderName = lable2.GetTagByAction("SUMSHAREHOLDERNAME").GetCotent().Split('|').Length;
                                    model.TotalShares = lable2.GetTagByAction("TOTALSHARES").GetCotent();
                                    model.SharePercent = lable2.GetTagByAction("SHAREPERCENT").GetCotent();

                                    var aavalue = lable2.GetTagByAction("SHAREHOLDERNAME").GetCotent().Split('|');
                                    StringBuilder sb = new StringBuilder();


                                    for (int j = 0; j < aavalue.Length; j++)
                                    {

                                        if (!string.IsNullOrWhiteSpace(aavalue[j]))
                                        {
                                            sb.Append(Convert.ToString(j + 1) + "." + aavalue[j]);


                                            sb.AppendLine();
                                        }
                                    }

                                    var aav = lable2.GetTagByAction("SHARECHGDESC").GetCotent().Split('|');
                                    StringBuilder sb2 = new StringBuilder();
                                    for (int j = 0; j < aav.Length; j++)
                                    {

                                        if (!string.IsNullOrWhiteSpace(aav[j]))
                                        {
                                            sb2.Append(Convert.ToString(j + 1) + "." + aav[j]);


                                            sb2.AppendLine();
                                        }
                                    }

                                    model.Shareholdername = sb.ToString();

                                    model.Sharechgdesc = sb2.ToString();


                                    modles.Add(model);
                                }


                            }




                            if (SelectedStrategy != null)
                            {
                                SelectedStrategy.Disclosures.Clear();
                                SelectedStrategy.Disclosures.AddRange(modles);
                            }
                        }

                    }

                    // Only these five period strings start a query. The callback stores its data
                    // on the strategy selected when it runs.
                    if (period == "近3月")
                        StockDataLogic.Query3Month((data) => { SelectedStrategy.StockDataRecords = data; });
                    else if (period == "近6月")
                        StockDataLogic.Query6Month((data) => { SelectedStrategy.StockDataRecords = data; });
                    else if (period == "近1年")
                        StockDataLogic.Query1Year((data) => { SelectedStrategy.StockDataRecords = data; });
                    else if (period == "近2年")
                        StockDataLogic.Query2Year((data) => { SelectedStrategy.StockDataRecords = data; });
                    else if (period == "近3年")
                        StockDataLogic.Query3Year((data) => { SelectedStrategy.StockDataRecords = data; });
                });
            }
        }

        /// <summary>
        /// 导出命令
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    List<StockDataRecord> strategyItemSource = null;
                    FinanceStrategyInfo selectedStrategy = CollectDataLogic.GetSelectFinanceStrategy();
                    // A missing strategy or a null record list shows a message and stops before
                    // the save dialog opens. An empty list still goes on to export.
                    if (selectedStrategy == null || selectedStrategy.StockDataRecords == null)
                    {
                        WrapWindow.ShowDialog(
                            WrapMessageBox.Show(null, "当前没有选中对应的数据表格数据，请先下载数据或者选择对应的策略进行查询", false), false);
                        return;
                    }
                    strategyItemSource = selectedStrategy.StockDataRecords;

                    if (strategyItemSource == null)
                    {
                        WrapWindow.ShowDialog(
                            WrapMessageBox.Show(null, "当前没有选中对应的数据表格数据，请先下载数据或者选择对应的策略进行查询", false), false);
                        return;
                    }

                    // The dialog allows both .xls and .xlsx. The chosen path goes unchanged to
                    // Export.
                    SaveFileDialog sfd = new SaveFileDialog
                    {
                        Filter = "Excel文件|*.xls;*.xlsx",
                        FileName = "2020TOP122基金",
                        Title = "导出Excel"
                    };

                    // ShowDialog returns bool?, so both Cancel and null end the command without
                    // exporting.
                    if (sfd.ShowDialog() != true)
                    {
                        return;
                    }

                    CollectDataLogic.Export(strategyItemSource, sfd.FileName);
                });
            }
        }


        public ICommand PercentExportCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    List<StockDataRecord> strategyItemSource = null;
                    FinanceStrategyInfo selectedStrategy = CollectDataLogic.GetSelectFinanceStrategy();
                    // Unlike ExportCommand, a missing strategy or missing records ends this
                    // command silently.
                    if (selectedStrategy == null || selectedStrategy.StockDataRecords == null)
                    {
                        return;
                    }
                    strategyItemSource = selectedStrategy.StockDataRecords;

                    if (strategyItemSource == null)
                    {
                        return;
                    }

                    SaveFileDialog sfd = new SaveFileDialog
                    {
                        Filter = "Excel文件|*.xls;*.xlsx",
                        FileName = "Ranking",
                        Title = "导出Excel"
                    };

                    if (sfd.ShowDialog() != true)
                    {
                        return;
                    }

                    // This path writes through ExportPercent, not Export, and the default file
                    // name is "Ranking".
                    CollectDataLogic.ExportPercent(strategyItemSource, sfd.FileName);
                });
            }
        }

        /// <summary>
        /// 导入命令
        /// </summary>
        public ICommand ImportCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Only .xlsx files can be picked for import.
                    OpenFileDialog ord = new OpenFileDialog
                    {
                        Filter = "Excel文件|*.xlsx",
                        Title = "导入Excel"
                    };

                    if (ord.ShowDialog() != true)
                    {
                        return;
                    }

                    // Import receives only the file path. No strategy is selected or passed here.
                    CollectDataLogic.Import(ord.FileName);
                });
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                // A null result means no strategy was added, and nothing else changes.
                FinanceStrategyInfo strategy = CollectDataLogic.AddProccessStrategy();
                if (strategy == null)
                    return;

                // The new strategy starts at stock index 0.
                strategy.StockIndex = 0;
                });
            }
        }

        /// <summary>
        /// 下载命令
        /// </summary>
        public ICommand UpdataCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    FinanceStockCollectData collectData = SelectedStrategy != null
                        ? SelectedStrategy.CollectData
                        : null;

                    if (collectData == null)
                    {
                        return;
                    }

                    // Download uses the CollectData of SelectedStrategy. If no strategy is
                    // selected, nothing is downloaded.
                    CollectDataLogic.UpdateCollecData(collectData);
                });
            }
        }

        public DelegateCommand StockCodeChangedCommand
        {
            get
            {
                // Every read returns a fresh command that wraps OnStockCodeChanged.
                return new DelegateCommand(OnStockCodeChanged);
            }
        }

        public DelegateCommand ChooseStockCodeChangedCommand
        {
            get
            {
                return new DelegateCommand(OnChooseStockCodeChanged);
            }
        }

        public DelegateCommand AddScreenCommand
        {
            get
            {
                return new DelegateCommand(OnAddScreen);
            }
        }

        public DelegateCommand DeleteScreenCommand
        {
            get
            {
                return new DelegateCommand(OnDeleteScreen);
            }
        }

        public DelegateCommand SaveScreenCommand
        {
            get
            {
                return new DelegateCommand(OnSaveScreen);
            }
        }

        /// <summary>
        /// 累计筛选置顶命令
        /// </summary>
        public DelegateCommand<ScreenConditionData> TopScreenCommand
        {
            get
            {
                // The command parameter is the screen condition row to act on.
                return new DelegateCommand<ScreenConditionData>(OnTopScreen);
            }
        }

        public DelegateCommand<ScreenConditionData> UpdataScreenCommand
        {
            get
            {
                return new DelegateCommand<ScreenConditionData>(OnUpdataScreen);
            }
        }

        /// <summary>
        /// 累计筛选全选
        /// </summary>
        public DelegateCommand<bool> IsAllCheckedCommand
        {
            get
            {
                // The bool parameter carries the new checked state.
                return new DelegateCommand<bool>(OnIsAllChecked);
            }
        }

        /// <summary>
        /// 累计筛选股票选中状态
        /// </summary>
        public DelegateCommand<bool> IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(OnIsChecked);
            }
        }

        /// <summary>
        /// 策略清单选中
        /// </summary>
        public DelegateCommand<FinanceStrategyInfo> StrategySelectCommand
        {
            get
            {
                // The parameter is the strategy clicked in the list. It is not read from
                // SelectedStrategy.
                return new DelegateCommand<FinanceStrategyInfo>(OnStrategySelect);
            }
        }

        public DelegateCommand<FinanceStrategyInfo> StrategyTopCommand
        {
            get
            {
                return new DelegateCommand<FinanceStrategyInfo>(OnStrategyTop);
            }
        }

        public DelegateCommand<FinanceStrategyInfo> StrategyDeleteCommand
        {
            get
            {
                return new DelegateCommand<FinanceStrategyInfo>(OnStrategyDelete);
            }
        }
        #endregion

        // Moved from the .4 piece: reads the quarter list as a raw reply (error_no, data[].publ_date, stk, …), while the
        // class's DisclosureQuarterInfo and the API's FinanceAnalysisInfoQuery carry the publ_info layout (Y, Q, stocks).
        void QueryFinanceAnalysisDateData(bool query = true)
        {
            // Quarters are fetched only once; after the list is filled, later calls return before
            // making any request.
            if (DisclosureQuarterInfos.Count > 0) return;
            var data = QuantizationStatic.GetApi().FinanceAnalysisInfoQuery("", null, null, null);
            // The request runs on the calling thread, and only the updates to the bound collection
            // and selection are sent to the UI thread.
            Execute.OnUIThread(() => {
                DisclosureQuarterInfos.Clear();
                if (data != null && data["error_no"] != null && data["error_no"].ToString() == "0")
                {
                    var list = data["data"];
                    for(int i = 0; i< list.Count(); i++)
                    {
                        var item = list[i];
                        var info = new DisclosureQuarterInfo();
                        info.PublDate = item["publ_date"].ToString();
                        info.CntrPublDate = item["cntr_publ_date"].ToString();
                        info.UnPublDate = item["unpubl_date"].ToString();
                        var finanReportQuarter = item["finan_report_qutr"];
                        info.UnpublStocks = QuantizationStatic.ParseStockList(item["unpubl_stk"]);
                        info.Stocks = QuantizationStatic.ParseStockList(item["stk"]);
                        // int.Parse throws when the field is missing or not numeric, and that ends
                        // the loop partway through the list.
                        info.StkQuantity = int.Parse(item["stk_quantity"].ToString());
                        info.PublQuantity = int.Parse(item["publ_quantity"].ToString());
                        info.UnPublQuantity = int.Parse(item["unpubl_quantity"].ToString());
                        // A quarter with stk_quantity of 0 gives NaN here rather than an
                        // exception, because the division is done in double.
                        info.PublRate = (1.0 * info.PublQuantity / info.StkQuantity).ToString("0.00%");
                        
                        info.FinanReportQutrKey = finanReportQuarter["key"].ToString();
                        info.FinanReportQutrValue = finanReportQuarter["value"].ToString();        
                        // The first quarter the server returns becomes the current selection, so
                        // the order of the response decides the default quarter.
                        if (i == 0)
                        {
                            CurDisclosureQuarterInfo = info;
                        }
                        DisclosureQuarterInfos.Add(info);
                    }                    
                }
            });                        
        }
    }
}
