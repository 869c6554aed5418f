/*
 * Backs an add-or-modify dialog for detail-hit stocks. The user types a code, and losing focus
 * looks it up through the quote adapter into a pending PerDetailHitSet. Confirming then moves that
 * pending entry into DetailStockList. LostFocus must run before Confirm, because Confirm accepts
 * an entry only once StockName has been filled by a successful lookup. After a confirm, the
 * pending entry is replaced with a new instance and the inputs are cleared, and the optional
 * confirmHandler lets the owner react to the list change.
 */
namespace SELLAFEN.FutureSpotArbitrage
{
    using TORREBEX.WPF.Core;
    using QUABERIX.Adapter.Quote;
    using QUABERIX.Common.Models;
    using QUABERIX.Core;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;

    public class DetailHitStockAddModify : ViewModelBase
    {
        public delegate void ConfirmHandler();

        /// <summary>
        /// Invoked by Confirm after DetailStockList has been updated and before the pending entry
        /// is reset; when it is null, nobody is notified.
        /// </summary>
        public DetailHitStockAddModify.ConfirmHandler confirmHandler;
        /// <summary>
        /// Pending entry that LostFocus fills and Confirm adds to DetailStockList; Confirm swaps in
        /// a new instance afterwards, so an added object is not overwritten by later lookups.
        /// </summary>
        private PerDetailHitSet perDetailHit;
        private FutureSpotArbitrage _FA;

        public ObservableCollection<PerDetailHitSet> DetailStockList
        {
            get;
            set;
        }

        /// <summary>
        /// Replaces the pending entry, so the next lookup writes into target and the next Confirm
        /// adds it to the list; after that Confirm the view model works on a fresh instance again.
        /// </summary>
        public void SetTarget(PerDetailHitSet target)
        {
            this.perDetailHit = target;
        }

        public DetailHitStockAddModify()
        {
            this.perDetailHit = new PerDetailHitSet();
            this.DetailStockList = new ObservableCollection<PerDetailHitSet>();
            this.LostFocusCommand = new RelayCommand(new Action(this.LostFocus));
            this.ComfirmCommand = new RelayCommand(new Action(this.Confirm));
            this.CancelCommand = new RelayCommand(new Action(this.Cancel));
        }

        public string StockCode
        {
            get
            {
                return base.GetValue<string>(() => this.StockCode);
            }
            set
            {
                base.SetValue<string>(() => this.StockCode, value);
            }
        }

        public string StockName
        {
            get
            {
                return base.GetValue<string>(() => this.StockName);
            }
            set
            {
                base.SetValue<string>(() => this.StockName, value);
            }
        }

        public ICommand LostFocusCommand
        {
            get
            {
                return base.GetValue<ICommand>(() => this.LostFocusCommand);
            }
            set
            {
                base.SetValue<ICommand>(() => this.LostFocusCommand, value);
            }
        }

        public ICommand ComfirmCommand
        {
            get
            {
                return base.GetValue<ICommand>(() => this.ComfirmCommand);
            }
            set
            {
                base.SetValue<ICommand>(() => this.ComfirmCommand, value);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return base.GetValue<ICommand>(() => this.CancelCommand);
            }
            set
            {
                base.SetValue<ICommand>(() => this.CancelCommand, value);
            }
        }

        /// <summary>
        /// Looks up the typed code. Blank input is ignored, up to 20 matches are requested and only
        /// the first is used, so a partial code matching several stocks takes whichever the adapter
        /// lists first.
        /// </summary>
        private void LostFocus()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.StockCode))
                    return;
                var stocks = QuaberixContext.QuoteAdapter.GetKeyboradWizard(this.StockCode, 20, null, null);
                // With no match, StockName is cleared so that a name resolved for an earlier code
                // cannot be confirmed against the new one.
                if (stocks.Count == 0)
                {
                    this.StockName = "";
                    this._FA.MessageBox.Show("找不到此股票，请确认输入信息是否正确!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;

                }
                this.perDetailHit.StockCode = stocks[0].ProdCode;
                this.perDetailHit.Market = stocks[0].MarketCode;
                this.perDetailHit.StockName = stocks[0].Name;
                // StockName is copied only after a successful lookup; a failed lookup clears it,
                // so Confirm rejects the entry.
                this.StockName = this.perDetailHit.StockName;
            }
            catch (Exception ex)
            {
                // Any failure in the lookup is shown in full as the message text instead of
                // escaping the command.
                this._FA.MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Adds the pending entry and replaces any existing item with the same StockName and
        /// Market; the code is not compared. The replacement goes to the end, not the old position:
        /// a list holding A then B becomes A then new B.
        /// </summary>
        private void Confirm()
        {
            if (string.IsNullOrWhiteSpace(this.StockName))
            {
                this._FA.MessageBox.Show("找不到此股票，请确认输入信息是否正确!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            var foundItem = this.DetailStockList.FirstOrDefault((a) => a.StockName == this.perDetailHit.StockName && a.Market == this.perDetailHit.Market);
            if (foundItem != null)
                this.DetailStockList.Remove(foundItem);
            this.DetailStockList.Add(this.perDetailHit);
            if (this.confirmHandler != null)
                this.confirmHandler();
            //清空暂存
            this.perDetailHit = new PerDetailHitSet();
            this.StockCode = "";
            this.StockName = "";
        }

        /// <summary>
        /// Clears only the inputs; the pending entry keeps its last lookup values, but with
        /// StockName empty Confirm refuses it until a new lookup succeeds.
        /// </summary>
        private void Cancel()
        {
            this.StockName = "";
            this.StockCode = "";
        }
    }
}
