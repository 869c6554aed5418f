/*
 * Holds one portfolio's settings: either a hand-built list of stock entries (code, market, name,
 * amount) or a set of chosen ETF components with the ETF they came from. UI commands open dialogs
 * or CSV files, edit the lists, and then report the result to the owning setting's
 * PortfolioSetting through UpdateList or PortfolioSetUpdate. Editing the stock list drops the ETF
 * selection, and an ETF import empties the stock list. Dialogs and message boxes are reached by
 * casting Container up the chain FutureSpotSetting, Region, FutureSpotArbitrage, so SetContainer
 * must have run with that chain in place before any command is used.
 */
namespace SELLAFEN.FutureSpotArbitrage
{
    using SELLAFEN.FutureSpotArbitrage.Themes;
    using TORREBEX.WPF.Core;
    using QUABERIX.Adapter.Quote;
    using QUABERIX.Common.Models;
    using QUABERIX.Core;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Dynamic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// 投资组合详细页面信息
    /// </summary>
    public class DetailComInfo:Setting
    {
        /// <summary>
        /// Creates both lists up front, so the delete, clear and import commands can call Clear on
        /// them without a null check.
        /// </summary>
        public DetailComInfo()
        {
            this.ComTemplateList = new ObservableCollection<DetailComTemplateInfoList>();
            this.ETFTemplateList = new List<ETFTemplateSeLect>();
        }
        /// <summary>
        /// Kept in a plain field rather than in the base class's GetValue/SetValue storage that
        /// most other properties here use.
        /// </summary>
        private DateTime _date;
        public DateTime date
        {
            get { return _date; }
            set { _date = value; }
        }
        /// <summary>
        /// Marked JsonIgnore, so Newtonsoft.Json leaves it out when the portfolio is serialized;
        /// the same holds for SelectedItem and every command.
        /// </summary>
        [JsonIgnore]
        public DetailComTemplateInfoList SelectedStock
        {
            get { return GetValue(() => this.SelectedStock); }
            set { SetValue(() => this.SelectedStock, value); }
        }
        public int UnUpdatedCout
        {
            get { return GetValue(() => this.UnUpdatedCout); }
            set { SetValue(() => this.UnUpdatedCout, value); }
        }
        public string Name
        {
            get { return GetValue(() => this.Name); }
            set { SetValue(() => this.Name, value); }
        }
        public string TemplateID
        {
            get { return GetValue(() => this.TemplateID); }
            set { SetValue(() => this.TemplateID, value); }
        }
        public Index Index
        {
            get { return GetValue(() => this.Index); }
            set { SetValue(() => this.Index, value); }
        }
        public double ForecastCash
        {
            get { return GetValue(() => this.ForecastCash); }
            set { SetValue(() => this.ForecastCash, value); }
        }
        public int PerIndexAmount
        {
            get { return GetValue(() => this.PerIndexAmount); }
            set { SetValue(() => this.PerIndexAmount, value); }
        }
        /// <summary>
        /// The stock entries that the add, alter, delete, clear and CSV commands edit. LoadToCSV
        /// replaces the whole collection instead of refilling it.
        /// </summary>
        public ObservableCollection<DetailComTemplateInfoList> ComTemplateList
        {
            get { return GetValue(() => this.ComTemplateList); }
            set { SetValue(() => this.ComTemplateList, value); }
        }
        /// <summary>
        /// Plain backing field with no JsonIgnore, so the chosen ETF components are serialized with
        /// the portfolio.
        /// </summary>
        private List<ETFTemplateSeLect> _etfTemplateList;
        /// <summary>
        /// 当前选中的基金成分资产
        /// </summary>
        public List<ETFTemplateSeLect> ETFTemplateList
        {
            get { return _etfTemplateList; }
            set { _etfTemplateList = value; }
        }

        /// <summary>
        /// Also serialized. After a reload, SetContainer swaps it for the matching instance from
        /// the container's ETF template list.
        /// </summary>
        private EtfDetailTemplateSetting _selectETF;
        /// <summary>
        /// 已选中 ETF
        /// </summary>
        public EtfDetailTemplateSetting SelectETF
        {
            get { return _selectETF; }
            set { _selectETF = value; }
        }

        #region Commands

        #region StockAddCommand
        /// <summary>
        /// Each read of a command property builds a new RelayCommand. Adding a stock opens the same
        /// dialog as altering one, with no entry passed in.
        /// </summary>
        [JsonIgnore]
        public ICommand StockAddCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StockAddModifyProc(null);
                });
            }
        }
        #endregion

        #region StockAlterCommand
        [JsonIgnore]
        public ICommand StockAlterCommand
        {
            get
            {
                return new RelayCommand<DetailComTemplateInfoList>((a) =>
                {
                    // When the command has no parameter, it falls back to SelectedItem. When
                    // neither is set, it does nothing.
                    if (a == null)
                    {
                        if (this.SelectedItem != null)
                        {
                            a = this.SelectedItem;
                        }
                        else
                        {
                            return;
                        }
                    }
                    this.StockAddModifyProc(a);
                });
            }
        }
        #endregion

        #region StockDeleteCommand
        /// <summary>
        /// Deletes the given entry, or SelectedItem when no parameter is passed. Any change to the
        /// stock list makes the portfolio a hand-built one, so the ETF components and the selected
        /// ETF are dropped.
        /// </summary>
        [JsonIgnore]
        public ICommand StockDeleteCommand
        {
            get
            {
                return new RelayCommand<DetailComTemplateInfoList>((a) =>
                {
                    if (a == null)
                    {
                        if (this.SelectedItem != null)
                            a = this.SelectedItem;
                        else
                            return;
                    }
                    this.ComTemplateList.Remove(a);
                    this.ETFTemplateList.Clear();
                    this.SelectETF = null;
                });
            }
        }
        #endregion

        #region StockFileImportCommand
        /// <summary>
        /// Lets the user pick a CSV file and replaces the stock list with its contents through
        /// LoadToCSV.
        /// </summary>
        [JsonIgnore]
        public ICommand StockFileImportCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    openCSVFile();
                });
            }
        }
        #endregion

        #region StockFileSaveCommand
        /// <summary>
        /// Lets the user pick a target file and writes the stock list to it through SaveListToCsv.
        /// </summary>
        [JsonIgnore]
        public ICommand StockFileSaveCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SaveCsVFile();
                });
            }
        }
        #endregion

        #region StockListClearCommand
        /// <summary>
        /// Empties the stock list and clears the ETF selection.
        /// </summary>
        [JsonIgnore]
        public ICommand StockListClearCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    this.ComTemplateList.Clear();
                    this.ETFTemplateList.Clear();
                    this.SelectETF = null;
                });
            }
        }
        #endregion

        #region StockETFImportCommand
        /// <summary>
        /// Opens the ETF component import dialog, which replaces both lists.
        /// </summary>
        [JsonIgnore]
        public ICommand StockETFImportCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ETFStockAddModifyProc();
                });
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// The list row that the alter and delete commands use when they get no parameter.
        /// </summary>
        [JsonIgnore]
        public DetailComTemplateInfoList SelectedItem
        {
            get { return GetValue(() => this.SelectedItem); }
            set { SetValue(() => this.SelectedItem, value); }
        }



        #region private funtion

        #region SaveCsVFile
        private void SaveCsVFile()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = $"投资组合文件|*.csv";
            // ShowDialog returns a nullable bool, so only an explicit true (the user confirmed)
            // goes on to save.
            var br = saveFileDialog.ShowDialog();
            if (br == true)
            {
                string path = saveFileDialog.FileName;
                SaveListToCsv(path);
            }
        }

        private void openCSVFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = $"投资组合文件|*.csv";
            // Cancelling the dialog leaves the current lists untouched. Loading clears them only
            // once a file is chosen.
            var br = openFileDialog.ShowDialog();
            if (br == true)
            {
                string path = openFileDialog.FileName;
                LoadToCSV(path);
            }
        }
        #endregion

        /// <summary>
        /// Writes a header row and then one row per entry, with seven comma-separated columns. The
        /// parent folder is created if it is missing.
        /// </summary>
        public void SaveListToCsv(string path)
        {
            var fileInfo = new FileInfo(path);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }
            // FileMode.Create replaces an existing file of the same name.
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);//处理中文问题
            string title = string.Format("{0},{1},{2},{3},{4},{5},{6}", "市场", "证券代码", "证券名称", "权重", "数量", "现价", "状态");//为避免中文乱码导致的写入问题，后面申明了UTF-8
            sw.WriteLine(title);
            foreach (DetailComTemplateInfoList cpl in ComTemplateList)
            {
                // The header labels column one as market and column two as code, and the data rows
                // write Market first and Code second. LoadToCSV finds the code column by header
                // text, so reloading picks the code column as the code, and a saved file
                // round-trips through LoadToCSV.
                string txt = string.Format("{0},{1},{2},{3},{4},{5},{6}", cpl.Market, cpl.Code, cpl.Name, cpl.WeightPercent, cpl.Amount, cpl.LastPrice, cpl.status);
                sw.WriteLine(txt);
            }
            // Closing the writer flushes it and also closes the file stream beneath it.
            sw.Close();
            fs.Close();
            ((FutureSpotArbitrage)((Region)((FutureSpotSetting)Container).Container).Container).MessageBox.Show("导出成功", "SELLAFEN", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Clears the ETF selection and the stock list, then rebuilds the list from the file. The
        /// header row fixes which columns hold the code and the amount. Each data row is then
        /// checked against the quote adapter for its market and name.
        /// </summary>
        public void LoadToCSV(string path)
        {
            this.SelectETF = null;
            ETFTemplateList.Clear();
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs, Encoding.UTF8);//处理中文问题
            string strLine = "";
            string[] aryLine = null;
            ComTemplateList.Clear();
            ETFTemplateList.Clear();
            int allcount = 0;
            int sucount = 0;
            List<DetailComTemplateInfoList> templatelist = new List<DetailComTemplateInfoList>();
            int? codeIndex = null;
            int? codeAmount = null;
            bool isFirst = true;
            // Every line is split on commas with no handling of quotes.
            while ((strLine = sr.ReadLine()) != null)
            {
                aryLine = strLine.Split(',');
                // The header row is only scanned for columns and never imported. For the header
                // SaveListToCsv writes, codeIndex ends as 1 and codeAmount as 4. When several
                // columns match, the last one wins.
                if (isFirst)
                {
                    for (int i = 0; i < aryLine.Length; i++)
                    {
                        if (aryLine[i].Contains("证券代码"))
                        {
                            codeIndex = i;
                        }
                        if (aryLine[i].Contains("数量"))
                        {
                            codeAmount = i;
                        }
                    }
                    isFirst = false;

                    continue;
                }
                // Every data row counts toward allcount. Only rows that parse and match a quote
                // count toward sucount.
                try
                {
                    allcount++;
                    DetailComTemplateInfoList temp = new DetailComTemplateInfoList();
                    // Tabs are stripped from the code. If the header had no code or amount column,
                    // .Value throws here and the row is logged and skipped.
                    temp.Code = aryLine[codeIndex.Value].Replace("\t", "");
                    // The weight, price, name and status columns are ignored. The amount must
                    // parse as an int, or the row fails.
                    temp.Amount = int.Parse(aryLine[codeAmount.Value]);
                    // The first match from the quote adapter's keyboard lookup (code, 20, null,
                    // null) supplies the market and the name.
                    var list = QUABERIX.Core.QuaberixContext.QuoteAdapter.GetKeyboradWizard(temp.Code, 20, null, null);
                    // An unknown code is skipped quietly, with no log entry. It counts in allcount
                    // but not in sucount.
                    if (list == null || list.Count == 0)
                    {
                        continue;
                    }
                    temp.Market = list[0].MarketCode;
                    temp.Name = list[0].Name;
                    templatelist.Add(temp);
                    sucount++;
                }
                catch (Exception ex)
                {
                    // A short row, a bad number or a missing column is logged and skipped, and the
                    // rest of the file still loads.
                    SELLAFENUserContext.Logger.LogError("投资组合导入出错:" + ex.ToString());
                }
            }
            // Rows are collected first and swapped in as one new collection, so a file with only a
            // header leaves an empty list.
            ComTemplateList = new ObservableCollection<DetailComTemplateInfoList>(templatelist);
            ((FutureSpotSetting)Container).PortfolioSetting.UpdateList(this);
            sr.Close();
            fs.Close();
            ((FutureSpotArbitrage)((Region)((FutureSpotSetting)Container).Container).Container).MessageBox.Show($"共{allcount}只证券,成功{sucount}只证券", "完成", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            // The task is started by hand and runs on the thread pool after the message box
            // closes.
            Task t = new Task(() =>
            {
                LoadETFForTable();
            });
            t.Start();
        }

        /// <summary>
        /// Returns at once while no ETF components are held. Otherwise it resets ForecastCash to
        /// zero.
        /// </summary>
        private void LoadETFForTable()
        {
            if (ETFTemplateList.Count == 0)
                return;
            this.ForecastCash = 0;
        }
        #endregion

        #region Window

        #region StockAddModifyProc
        /// <summary>
        /// With a null argument, a new entry is built from the dialog. Otherwise only the given
        /// entry's amount is changed.
        /// </summary>
        private void StockAddModifyProc(DetailComTemplateInfoList a = null)
        {
            StockAddModify detial = new StockAddModify();
            detial.SetParent(this);
            if (a != null)
            {
                detial.SetModifyObj(a);
            }


            // Window options for WindowHelper.ShowModal go in a dynamic ExpandoObject: fixed
            // 300×300, centered, no resizing.
            dynamic setting = new ExpandoObject();
            setting.ResizeMode = ResizeMode.NoResize;
            setting.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            setting.Height = 300;
            setting.Width = 300;
            setting.Title = "新建";

            // The modal is opened with the window type of the top-level FutureSpotArbitrage. Only
            // a true result changes anything.
            var bcon = WindowHelper.ShowModal(((FutureSpotArbitrage)((Region)((FutureSpotSetting)(Container)).Container).Container).WindowType, detial, FutureSpotThemeKeys.StockAddModifyTemplateKey, setting);
            if (bcon == true)
            {
                if (a == null)
                {
                    DetailComTemplateInfoList temp = new DetailComTemplateInfoList();
                    temp.Amount = detial.WeightAmount.Value;
                    temp.Code = detial.SelectedSnapshot.ProdCode;
                    temp.Name = detial.SelectedSnapshot.Name;
                    temp.Market = detial.SelectedSnapshot.MarketCode;
                    // A duplicate is found by code alone, so the same code on another market
                    // counts as the same entry.
                    var Exs = this.ComTemplateList.FirstOrDefault(e => e.Code == temp.Code);
                    if (Exs != null)
                    {
                        // When the user confirms the overwrite, only the amount of the existing
                        // entry changes. Cancelling keeps it as it was and adds nothing.
                        if (((FutureSpotArbitrage)((Region)((FutureSpotSetting)(Container)).Container).Container).MessageBox.Show("此种类证券已存在,是否覆盖?", "修改", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            Exs.Amount = detial.WeightAmount.Value;
                        }
                    }
                    else
                    {
                        this.ComTemplateList.Add(temp);
                    }
                }
                else
                {
                    a.Amount = detial.WeightAmount.Value;
                }
                // This runs after every confirmed dialog, even when the overwrite was cancelled.
                // The ETF selection is dropped and PortfolioSetting is told of the list.
                this.ETFTemplateList.Clear();
                this.SelectETF = null;
                ((FutureSpotSetting)Container).PortfolioSetting.UpdateList(this);
            }
        }
        #endregion

        #region ETFStockAddModifyProc
        /// <summary>
        /// The dialog gets both the container and this portfolio before it is shown at 600×340.
        /// </summary>
        private void ETFStockAddModifyProc()
        {
            EtfImportSet detial = new EtfImportSet();
            detial.SetContainer(Container);
            detial.SetPortfolioDetail(this);

            dynamic setting = new ExpandoObject();
            setting.ResizeMode = ResizeMode.NoResize;
            setting.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            setting.Height = 340;
            setting.Width = 600;
            setting.Title = "ETF成份股导入";

            var bcon = WindowHelper.ShowModal(((FutureSpotArbitrage)((Region)((FutureSpotSetting)(Container)).Container).Container).WindowType, detial, FutureSpotThemeKeys.ETFImportTemplateKey, setting);
            if (bcon == true)
            {
                // A confirmed ETF import replaces both lists. Only components ticked in the dialog
                // are kept, and the dialog's chosen ETF becomes SelectETF.
                this.ETFTemplateList.Clear();
                this.ComTemplateList.Clear();
                this.SelectETF = detial.SelectETFCom;
                foreach (var item in detial.TempalteList)
                {
                    if (item.IsSelected)
                    {
                        this.ETFTemplateList.Add(item);
                    }
                }
                ((FutureSpotSetting)Container).PortfolioSetting.PortfolioSetUpdate(this);
            }
        }
        #endregion

        #endregion

        #region Override
        /// <summary>
        /// 重新绑定
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // The base call must come first, because the lookup below reads the new Container as a
            // FutureSpotSetting.
            base.SetContainer(container);
            // SelectETF restored from JSON is swapped for the instance with the same TemplateID
            // from EtfTempSetting, so both refer to one object. If no such instance exists, the
            // restored object is kept.
            if (this.SelectETF != null)
            {
                var tempObj = ((FutureSpotSetting)Container).EtfTempSetting.EtfTemplateList;
                var tempObj2 = tempObj.FirstOrDefault(a => this.SelectETF.TemplateID == a.TemplateID);
                if (tempObj2 != null)
                {
                    this.SelectETF = tempObj2;
                }
            }
        }
        #endregion
    }
}
