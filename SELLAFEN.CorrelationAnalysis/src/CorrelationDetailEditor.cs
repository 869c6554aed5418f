/*
 * Dialog editor that adds one stock entry to the detail list of the assigned Portfolio. Assigning
 * Snapshot refreshes StockName. OnOK then calls Validate, which copies the name and market code
 * from Snapshot and checks the entry, and then Save, which appends a new detail. In modify mode
 * the checks and the save are skipped and the dialog simply closes. With EnableRepeat set, a
 * successful add clears the code and amount and keeps the dialog open for the next entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.ComponentModel;
using QUABERIX.Common.Models;
namespace SELLAFEN.CorrelationAnalysis
{
    public partial class CorrelationDetailEditor : Editor
    {
        public CorrelationPortfolio Portfolio { get; set;}
        public QuoteSnapshot Snapshot 
        { 
            get
            {
                return this.GetValue(() => Snapshot);
            }
            set
            {
                this.SetValue(() => Snapshot, value);
                // StockName follows whichever snapshot was assigned last, so it is current before
                // Validate runs.
                OnTextChanged();
            }
        }

        public List<string> MarketTypeCodes { get { return this.GetValue(() => MarketTypeCodes); } set { this.SetValue(() => MarketTypeCodes, value); } }

        /// <summary>
        /// SetValue is only called when the code actually differs, so assigning the same code again
        /// does nothing.
        /// </summary>
        public string StockCode { get {  return this.GetValue(() => StockCode); }  set { if(StockCode != value) this.SetValue(() => StockCode,value); }}
        public string ModifyStockCode { get { return this.GetValue(() => ModifyStockCode); } set { if (ModifyStockCode != value) this.SetValue(() => ModifyStockCode, value); } }
        public string StockName { get { return this.GetValue(() => StockName); } set { this.SetValue(() => StockName, value); } }
        public string MarketCode { get { return this.GetValue(() => MarketCode); } set { this.SetValue(() => MarketCode, value); } }
        public int? Amount { get { return this.GetValue(() => Amount); } set { this.SetValue(() => Amount, value); } }
        public bool EnableRepeat { get { return this.GetValue(() => EnableRepeat); } set { this.SetValue(() => EnableRepeat, value); } }

        public CorrelationDetailEditor()
        {
            this.InitializeComponent();
            // These are the fixed market code choices exposed to the editor.
            MarketTypeCodes = new List<string> { "TWA", "TAIFEX", "TwSE", "OTC", "TAIDX", "FRGN", "NA" };
        }

        protected override void OnOK()
        {
            try
            {
                // Validate shows its own warning on failure, so OnOK returns without a message and
                // the dialog stays open.
                if (!Validate())
                    return;
                // In modify mode the dialog closes without adding anything, because Save would
                // return early anyway.
                if (IsModify)
                {
                    this.DialogResult = true;
                    return;
                }
                Save();
                if (!EnableRepeat)
                {
                    this.DialogResult = true;
                    return;
                }
                else
                {
                    // The dialog stays open here. Since the detail is already in
                    // Portfolio.Details, entering the same code again fails the duplicate check.
                    StockCode = string.Empty;
                    Amount = null;
                }
            }
            catch (Exception ex)
            {
                QCControl container = (QCControl)Container;
                container.MessageBox.Show(ex.Message, "新增成分股發生未預期例外", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public override bool Validate()
        {
            // Modify mode bypasses every check, including the duplicate check.
            if (this.IsModify)
                return true;
            // Snapshot.Name is read before the empty-StockCode check, so a missing Snapshot
            // or Name leaves StockName blank here and the checks below report it.
            StockName = (Snapshot == null || Snapshot.Name == null) ? string.Empty : Snapshot.Name.Trim();
            // MarketCode is null when there is no snapshot, and that null value is stored by Save.
            MarketCode = Snapshot == null ? null : Snapshot.MarketCode;

            QCControl container = (QCControl)Container;
            if (string.IsNullOrEmpty(StockCode))
            {
                container.MessageBox.Show("請選擇要新增的成分股!", "輸入錯誤", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            else if (string.IsNullOrEmpty(StockName) || StockCode == "000000")
            {
                // A blank name and the code "000000" are both rejected with this same message.
                container.MessageBox.Show("經查無該檔股票，該商品可能已下市......", "輸入錯誤", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            else if (Portfolio.Details.Any(v => v.StockCode == this.StockCode))
            {
                // Codes are compared with exact string equality, so the match is case-sensitive.
                container.MessageBox.Show("已重複輸入該檔股票成分股!", "輸入錯誤", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        public override void Save()
        {
            if (this.IsModify)
                return;

            var detail = new CorrelationPortfolioDetail();
            detail.StockCode = StockCode;
            detail.StockName = StockName;
            detail.MarketCode = MarketCode;            
            // An empty amount is saved as 1, while an entered value such as 500 is stored
            // unchanged.
            detail.Amount = this.Amount ?? 1;
            // The detail is appended to the Portfolio object that the caller assigned, so the
            // caller sees the change once the dialog closes.
            Portfolio.Details.Add(detail);
        }

        private void OnTextChanged()
        {
            try
            {
                // A snapshot whose Name is null or empty blanks StockName, which Validate later
                // reports as an unknown stock.
                if (Snapshot == null || string.IsNullOrEmpty(Snapshot.Name))
                {
                    StockName = string.Empty;
                    return;
                }
                StockName = Snapshot.Name;
            }
            catch (Exception ex)
            {
                // Exceptions here are only logged, and no message box is shown.
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }
    }
}
