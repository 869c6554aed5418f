/*
 * Backs a dialog that collects stocks to add to a pool. Each selected quote is looked up as a
 * snapshot and rejected if it is already in this dialog's list or in the buy or sell pool lists
 * given to the constructor. Otherwise it is appended as a new TargetPoolInfo. Entries can be
 * removed again, and OK or Cancel sets DialogResult before closing. The caller reads
 * StockCodeAddInfos afterwards, and the two pool lists are only read here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Properties;
using Bribebex.WPF.Core;
using Enumerable = System.Linq.Enumerable;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MajorShareholderStockCodeAddViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MajorShareholderStockCodeAddViewModel : Plugin
    {
        /// <summary>
        /// Pools supplied by the caller and used only for duplicate checks; they are held by
        /// reference, so changes the caller makes later are seen.
        /// </summary>
        private List<TargetPoolInfo> _buyPoolInfos;
        private List<TargetPoolInfo> _sellPoolInfos;
        /// <summary>
        /// Unlike the other properties, DialogResult is kept in a plain field rather than through
        /// GetValue/SetValue.
        /// </summary>
        private bool? _dialogResult;

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { _dialogResult = value; }
        }

        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        
        public ObservableCollection<TargetPoolInfo> StockCodeAddInfos
        {
            get { return GetValue(() => StockCodeAddInfos); }
            set { SetValue(() => StockCodeAddInfos, value); }
        }

        /// <summary>
        /// buyPoolInfos and sellPoolInfos must be non-null, because the add command calls Any on
        /// both.
        /// </summary>
        public MajorShareholderStockCodeAddViewModel(char entrustBS, List<TargetPoolInfo> buyPoolInfos, List<TargetPoolInfo> sellPoolInfos)
        {
            // Starts as false, so a dialog closed without OK reads as cancelled.
            DialogResult = false;

            EntrustBS = entrustBS;
            _buyPoolInfos = buyPoolInfos;
            _sellPoolInfos = sellPoolInfos;
            StockCodeAddInfos = new ObservableCollection<TargetPoolInfo>();
        }

        public override void OnOpened()
        {
        }

        public ICommand QuoteCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // If no snapshot exists for the code, nothing is added and no message is
                    // shown.
                    var snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
                    if (snapshot == null)
                        return;

                    // Duplicates match on both code and name, so the same code with a different
                    // name passes. The own list is checked first, then the buy pool, then the sell
                    // pool, and the first hit warns and returns.
                    if (StockCodeAddInfos.Any(s => s.StockCode == snapshot.ProdCode && s.StockName == snapshot.Name))
                    {
                        MessageBox.Warn(Properties.Resources.ThisStockInTheList, Properties.Resources.Warmprompt);
                        return;
                    }
                    if (_buyPoolInfos.Any(s => s.StockCode == snapshot.ProdCode && s.StockName == snapshot.Name))
                    {
                        MessageBox.Warn(Properties.Resources.ListIncrease, Properties.Resources.Warmprompt);
                        return;
                    }
                    if (_sellPoolInfos.Any(s => s.StockCode == snapshot.ProdCode && s.StockName == snapshot.Name))
                    {
                        MessageBox.Warn(Properties.Resources.ListReduce, Properties.Resources.Warmprompt);
                        return;
                    }
                    
                    // Code and name come from the snapshot, and ExchangeType is derived from the
                    // selected quote's market code.
                    StockCodeAddInfos.Add(new TargetPoolInfo { StockCode = snapshot.ProdCode, StockName = snapshot.Name, ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode) });
                });
            }
        }

        public ICommand DeleteStockCodeCommand
        {
            get
            {
                // ObservableCollection.Remove returns false and changes nothing when the item is
                // not in the list.
                return new DelegateCommand<TargetPoolInfo>(a => StockCodeAddInfos.Remove(a));
            }
        }

        public ICommand OkCommand
        {
            // DialogResult is set before TryClose so the caller sees the result once the dialog
            // closes.
            get { return new DelegateCommand(() => { DialogResult = true; TryClose(); }); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(() => { DialogResult = false; TryClose(); }); }
        }
    }
}
