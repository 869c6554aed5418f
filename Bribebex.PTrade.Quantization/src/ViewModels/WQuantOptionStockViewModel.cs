/*
 * A WPF view model that lets the user build and save a pool of stocks, each held as a row of code,
 * exchange code, name and check state. Rows come from a manual code entry, from current trade
 * positions or from a watch-list group picked in a row context menu, and duplicates are skipped.
 * The header "select all" flag and the row check boxes are kept in step by two commands, and new
 * rows take the flag's current state. SaveInterface turns the pool into a JSON array of "code.SH"
 * or "code.SZ" strings and sends it with the date given through UpdateParam.
 */
using DevExpress.Xpf.Grid;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Engine.QFormula;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Controls;
using Bribebex.TradeApi;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("WQuantOptionStockViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class WQuantOptionStockViewModel : Plugin
    {   
        #region Constructor

        /// <summary>
        /// Both collections are created here so bindings and the add methods never meet a null
        /// collection.
        /// </summary>
        public WQuantOptionStockViewModel()
        {
            this.StockPool = new ObservableCollection<WQuantOptionStockData>();
            this.ConfigItemSource = new ObservableCollection<MenuItem>();
        }

        #endregion

        #region Override

        public override void OnOpened()
        {
        }

        /// <summary>
        /// The date used by SaveInterface is taken only when the parameter is a string array with
        /// exactly one element; any other count leaves the previous date unchanged.
        /// </summary>
        public override void UpdateParam(object param)
        {
            string[] arrayParams = param as string[];
            if (arrayParams.Count() == 1)
            {
                _strDate = arrayParams[0];
            }
        }
        #endregion
        #region Properties
        public QuoteCode QuoteCode
        {
            get { return this.GetValue(() => QuoteCode); }
            set { this.SetValue(() => QuoteCode, value); }
        }
        public String StockCode
        {
            get { return this.GetValue(() => StockCode); }
            set { this.SetValue(() => StockCode, value); }
        }
        public String StockMic
        {
            get { return this.GetValue(() => StockMic); }
            set { this.SetValue(() => StockMic, value); }
        }
        public String StockName
        {
            get { return this.GetValue(() => StockName); }
            set { this.SetValue(() => StockName, value); }
        }
        public ObservableCollection<WQuantOptionStockData> StockPool
        {
            get { return this.GetValue(() => StockPool); }
            set { this.SetValue(() => StockPool, value); }
        }
        public bool IsSelectedAll
        {
            get { return this.GetValue(() => IsSelectedAll); }
            set { this.SetValue(() => IsSelectedAll, value); }
        }
        public ObservableCollection<MenuItem> ConfigItemSource
        {
            get { return this.GetValue(() => ConfigItemSource); }
            set { this.SetValue(() => ConfigItemSource, value); }
        }
        #endregion
        #region Command

        /// <summary>
        /// Each get of these command properties builds a new DelegateCommand around the handler.
        /// </summary>
        public ICommand AddCommand
        {
            get { return new DelegateCommand(this.AddProcess); }
        }
        public ICommand DeleteCommand
        {
            get { return new DelegateCommand(this.DeleteProcess); }
        }
        public ICommand IsCheckedCommand
        {
            get { return new DelegateCommand<bool>(this.IsCheckedProcess); }
        }
        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(this.IsAllCheckedProcess); }
        }
        public ICommand RowRightButtonClickCommand
        {
            get { return new DelegateCommand(this.RowRightButtonClickProcess); }
        }
        public DelegateCommand StockCodeSelectedCommand
        {
            get { return new DelegateCommand(this.StockCodeSelected); }
        }
        public DelegateCommand StockCodeChangedCommand
        {
            get { return new DelegateCommand(this.StockCodeChanged); }
        }

        #endregion
        #region Method
        /// <summary>
        /// Routes every context-menu click; the fixed first header loads positions, and any other
        /// header is treated as a watch-list group.
        /// </summary>
        private void MenuItemClickProcess(object sender, RoutedEventArgs e)
        {
            string strHeader = (string)((MenuItem)sender).Header;
            if (strHeader == "从导出持仓")
            {
                FromExportProcess();
                return;
            }
            // Group headers are built as a three-character prefix plus the group name, so dropping
            // those three characters gives the name back; the prefix length here must match the
            // header format.
            string strGroupName = strHeader.Substring(3, strHeader.Length - 3);
            FromGroupProcess(strGroupName);
        }

        /// <summary>
        /// Adds the typed stock. It returns early only when both the code and the exchange code are
        /// empty. Its duplicate check compares the code alone. No row is added when no snapshot
        /// comes back, and the name is taken from that snapshot.
        /// </summary>
        private void AddProcess()
        {
            if (string.IsNullOrEmpty(this.StockCode) && string.IsNullOrEmpty(this.StockMic)) return;

            var thisData = StockPool.FirstOrDefault(s => s.StockCode == this.StockCode);
            if (thisData != null) return;

            //获取股票名称
            QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(this.StockCode, this.StockMic);
            if (snapshot == null) return;

            //添加数据
            StockPool.Add(new WQuantOptionStockData()
            {
                IsChecked = this.IsSelectedAll,
                StockCode = this.StockCode,
                StockMic = this.StockMic,
                StockName = snapshot.Name
            });
        }

        /// <summary>
        /// Walks backwards so removing a row does not shift the rows still to be visited.
        /// </summary>
        private void DeleteProcess()
        {
            for (int i = StockPool.Count - 1; i >= 0; i--)
            {
                var thisData = StockPool[i];
                if (thisData.IsChecked)
                {
                    StockPool.Remove(thisData);
                }
            }
        }
        /// <summary>
        /// Keeps the header flag in step with the rows. Unchecking any row clears it. Checking a
        /// row sets it only when every row is now checked, so with three rows and one still
        /// unchecked it stays false.
        /// </summary>
        private void IsCheckedProcess(bool bStatus)
        {
            if(bStatus==false && this.IsSelectedAll!=bStatus)
            {
                this.IsSelectedAll = bStatus;
            }
            else if(bStatus==true && this.IsSelectedAll!= bStatus)
            {
                foreach (WQuantOptionStockData s in StockPool)
                    if (s.IsChecked == false) return;
                this.IsSelectedAll = bStatus;
            }
        }
        /// <summary>
        /// Pushes the header state onto every row; the rows' own check commands then compare
        /// against the updated flag.
        /// </summary>
        private void IsAllCheckedProcess(bool bStatus)
        {
            foreach (WQuantOptionStockData s in StockPool)
                s.IsChecked = bStatus;
        }
        /// <summary>
        /// Rebuilds the context menu on each right click: the fixed export entry first, then at
        /// most the first ten watch-list groups. With twelve groups, the menu holds eleven items.
        /// </summary>
        private void RowRightButtonClickProcess()
        {
            ObservableCollection<MenuItem> liMenuItems = new ObservableCollection<MenuItem>();

            MenuItem menuItemFromExport = new MenuItem();
            menuItemFromExport.Header = "从导出持仓";
            menuItemFromExport.Click += MenuItemClickProcess;
            liMenuItems.Add(menuItemFromExport);

            List<String> liNames = QUABERIX.Component.Quote.UserContext.IndividualManager.GetIndividualGroup();
            if (liNames != null && liNames.Count > 0)
            {
                foreach(string strName in liNames.Take(10))
                {
                    MenuItem menuItemFromGroup = new MenuItem();
                    // The header is the three-character prefix plus the group name, which
                    // MenuItemClickProcess strips off again.
                    menuItemFromGroup.Header = "从自选" + strName;
                    menuItemFromGroup.Click += MenuItemClickProcess;
                    liMenuItems.Add(menuItemFromGroup);
                }
            }
            this.ConfigItemSource = liMenuItems;
        }
        /// <summary>
        /// Positions whose exchange type is "2" or "4" are filtered out. Any exception is shown in
        /// an error box and ends the import.
        /// </summary>
        private void FromExportProcess()
        {
            try
            {
                ObservableCollection<PositionQryResponse> liPositionQryResponses = this.SecuUser.TradeData.GetPositionInfos((p) => { return p.ExchangeType != "2" && p.ExchangeType != "4"; });
                if (liPositionQryResponses == null || liPositionQryResponses.Count <= 0)
                {
                    MessageBox.Info("无数据", "提示");
                    return;
                }

                foreach (PositionQryResponse info in liPositionQryResponses)
                {
                    // Exchange type "1" maps to XSHG, and every other remaining type maps to XSHE.
                    String strStockMic = info.ExchangeType == "1" ? "XSHG" : "XSHE";
                    // Duplicates are matched on both code and exchange code, so the same code on
                    // two exchanges gives two rows.
                    if (StockPool.FirstOrDefault(s => s.StockCode == info.StockCode && s.StockMic == strStockMic) != null) continue;
                    StockPool.Add(new WQuantOptionStockData()
                    {
                        IsChecked = this.IsSelectedAll,
                        StockCode = info.StockCode,
                        StockMic = strStockMic,
                        StockName = info.StockName
                    });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "错误");
            }
        }
        /// <summary>
        /// Adds the group's stocks that are not already present, then refreshes names for the whole
        /// pool from quote snapshots.
        /// </summary>
        private void FromGroupProcess(string strGroupName)
        {
            try
            {
                List<QuoteCode> liCodes = QUABERIX.Component.Quote.UserContext.IndividualManager.GetIndividualStock(strGroupName);
                if (liCodes == null || liCodes.Count <= 0)
                {
                    MessageBox.Info("无数据", "提示");
                    return;
                }

                foreach (QuoteCode info in liCodes)
                {
                    if(StockPool.FirstOrDefault(s => s.StockCode == info.ProdCode && s.StockMic == info.Mic) != null) continue;
                    StockPool.Add(new WQuantOptionStockData()
                    {
                        IsChecked = this.IsSelectedAll,
                        StockCode = info.ProdCode,
                        StockMic = info.Mic,
                        StockName = info.Name
                    });
                }
                
                List<QuoteCode> quoteCodeList = new List<QuoteCode>();
                foreach (var item in StockPool)
                {
                    // The pool's exchange code goes into MarketCode here, while the snapshots are
                    // matched back on their Mic.
                    QuoteCode code = new QuoteCode()
                    {
                        ProdCode = item.StockCode,
                        MarketCode = item.StockMic
                    };
                    quoteCodeList.Add(code);
                }
                // Snapshots stays null unless the callback has run before GetSnapshotList returns.
                // In that case the name refresh is skipped and the group's own names remain.
                List<QuoteSnapshot> Snapshots = null;
                QuoteHelper.GetSnapshotList(quoteCodeList, (snapshotList) =>
                {
                    Snapshots = new List<QuoteSnapshot>(snapshotList);
                });
                if (Snapshots != null)
                {
                    foreach (QuoteSnapshot snapshot in Snapshots)
                    {
                        var thisData = StockPool.FirstOrDefault(s => s.StockCode == snapshot.ProdCode && s.StockMic == snapshot.Mic);
                        if (thisData != null)
                        {
                            thisData.StockName = snapshot.Name;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "错误");
            }
        }
        /// <summary>
        /// Copies code, exchange and name from the chosen quote, or blanks all three when nothing
        /// is chosen.
        /// </summary>
        private void StockCodeSelected()
        {
            if (this.QuoteCode != null)
            {
                this.StockCode = this.QuoteCode.ProdCode;
                this.StockMic = this.QuoteCode.Mic;
                this.StockName = this.QuoteCode.Name;
            }
            else
            {
                this.StockCode = "";
                this.StockMic = "";
                this.StockName = "";
            }
        }
        /// <summary>
        /// Keeps the exchange and name only while the typed code still equals the chosen quote's
        /// code. Otherwise they are cleared, and the typed code is left as is.
        /// </summary>
        private void StockCodeChanged()
        {
            if (this.QuoteCode != null && this.QuoteCode.ProdCode == this.StockCode)
            {
                this.StockMic = this.QuoteCode.Mic;
                this.StockName = this.QuoteCode.Name;
            }
            else
            {
                this.StockMic = "";
                this.StockName = "";
            }
        }
        #endregion
        #region Method

        /// <summary>
        /// The id and type are stored before GetProcess runs; type defaults to "notebook".
        /// </summary>
        public void InitInterface(String id=null,String type="notebook")
        {
            this._strID = id;
            this._strType = type;
            this.GetProcess();
        }

        /// <summary>
        /// Returns an empty string on success, or the error text when the API reports a nonzero
        /// error number.
        /// </summary>
        public String SaveInterface()
        {
            String sValue = "";
            foreach (WQuantOptionStockData s in this.StockPool)
            {
                // XSHG becomes SH and any other exchange code becomes SZ, so 600000/XSHG and
                // 000001/XSHE give "600000.SH;000001.SZ;".
                string v = String.Format("{0}.{1};", s.StockCode, s.StockMic == "XSHG" ? "SH" : "SZ");
                sValue += v;
            }
            if (sValue != "")
            {
                // The trailing separator is dropped before splitting. Without this, Split would
                // yield an empty last element, so the example becomes the JSON array
                // ["600000.SH","000001.SZ"].
                sValue = sValue.Substring(0, sValue.Length - 1);
                String sData = JsonConvert.SerializeObject(sValue.Split(';'));

                QuantizationApiResult result = QuantizationStatic.GetApi().WQuantModify(this._strDate, sData);
                if (result.ErrorNo != 0)
                {
                    return string.Format("修改股票池保存发生错误:{0}", result.ErrorInfo);
                }
            }
            else
            {
                // An empty pool is sent as the literal "{}" rather than an empty array.
                QuantizationApiResult result = QuantizationStatic.GetApi().WQuantModify(this._strDate, "{}");
                if (result.ErrorNo!=0)
                {
                    return string.Format("修改股票池保存发生错误:{0}", result.ErrorInfo);
                }
            }
            return "";
        }
        #endregion
    }
}
