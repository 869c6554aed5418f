/*
 * Runs the dialog that edits one smart-algo basket component: a stock, a buy or sell direction and
 * a quantity. OnOpened fills the direction list and picks a default. Save checks the input in a
 * fixed order, builds a SmartAlgoBasketComponentInfo from the chosen stock, direction and
 * quantity, sets DialogResult to true and closes. Cancel sets DialogResult to false and closes.
 * The opener should read smartAlgoBasketComponentInfo only when DialogResult is true.
 */
using System.Collections.ObjectModel;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class SmartAlgoStockEditViewModel : Plugin
    {
        /// <summary>
        /// Save assigns this only after every check passes, so it holds the last accepted
        /// component; Cancel leaves it unchanged.
        /// </summary>
        public SmartAlgoBasketComponentInfo smartAlgoBasketComponentInfo;

        /// <summary>
        /// Save sets this to true and Cancel sets it to false, in each case just before closing; it
        /// stays null until one of them runs.
        /// </summary>
        public bool? DialogResult
        {
            get => GetValue(() => DialogResult);
            set => SetValue(() => DialogResult, value);
        }

        public bool IsEnableEntrustBS
        {
            get => GetValue(() => IsEnableEntrustBS);
            set => SetValue(() => IsEnableEntrustBS, value);
        }

        public string Text
        {
            get => GetValue(() => Text);
            set => SetValue(() => Text, value);
        }

        public QuoteCode SelectedStock
        {
            get => GetValue(() => SelectedStock);
            set => SetValue(() => SelectedStock, value);
        }
        public int EntrustAmount
        {
            get => GetValue(() => EntrustAmount);
            set => SetValue(() => EntrustAmount, value);
        }
        public ObservableCollection<SmartAlgoEntrustBs> EntrustBSInfos
        {
            get => GetValue(() => EntrustBSInfos);
            set => SetValue(() => EntrustBSInfos, value);
        }

        public SmartAlgoEntrustBs SelectedEntrustBS
        {
            get => GetValue(() => SelectedEntrustBS);
            set => SetValue(() => SelectedEntrustBS, value);
        }

        public override void OnOpened()
        {
            // The list is rebuilt on every opening, replacing any earlier list; '1' is the buy
            // entry and '2' the sell entry.
            EntrustBSInfos = new ObservableCollection<SmartAlgoEntrustBs>
            {
                new SmartAlgoEntrustBs{ EntrustBS='1',Description="买入" },
                new SmartAlgoEntrustBs{ EntrustBS='2',Description="卖出" }
            };
            // Buy is preselected, so SelectedEntrustBS is already set when Save copies it into the
            // component.
            this.SelectedEntrustBS = this.EntrustBSInfos[0];
        }

        public SmartAlgoStockEditViewModel()
        {
        }

        /// <summary>
        /// Each read of these properties builds a new DelegateCommand around the same private
        /// method.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand => new DelegateCommand(this.Save);

        public System.Windows.Input.ICommand CancelCommand => new DelegateCommand(this.Cancel);

        public System.Windows.Input.ICommand StockCodeTextChangedCommand => new DelegateCommand(this.StockCodeTextChanged);

        public System.Windows.Input.ICommand StockCodeSelectedCommand => new DelegateCommand(this.StockCodeSelected);

        #region private

        private void Save()
        {
            // The checks run in this order, and the first failure shows its message, moves focus
            // and stops. So an empty code is reported before an unmatched one, and both are
            // reported before the quantity.
            if (string.IsNullOrEmpty(this.Text))
            {
                MessageBox.Info("请输入标的代码！", "提示");
                base.FocusedElement = FocusedElement.StockCode;
                return;
            }
            // Text can be non-empty while no stock has been resolved, for example when the typed
            // code matches nothing.
            if (this.SelectedStock==null)
            {
                MessageBox.Info("选中标的代码不存在！", "提示");
                base.FocusedElement = FocusedElement.StockCode;
                return;
            }
            // Worked values: 0 fails, 150 fails because 150 % 100 is 50, and 300 passes. -200 also
            // passes, because -200 % 100 is 0 in C#.
            if (EntrustAmount == 0 || EntrustAmount % 100 != 0)
            {
                MessageBox.Info("委托数量必须为100的整数倍！", "提示");
                base.FocusedElement = FocusedElement.Amount;
                return;
            }
            
            this.smartAlgoBasketComponentInfo = new SmartAlgoBasketComponentInfo
            {
                ComponentCode = this.SelectedStock.ProdCode,
                ComponentName = this.SelectedStock.Name,
                EntrustAmount = this.EntrustAmount,
                BasketEntrustBsInfo=this.SelectedEntrustBS,
                ComponentMarket=MarketExchangeTypeHelper.MarketCodeToExchangeType(this.SelectedStock.MarketCode)
            };
            // DialogResult is set before TryClose, so the outcome is already in place when the
            // dialog closes.
            this.DialogResult = true;
            base.TryClose();
        }

        private void Cancel()
        {
            this.DialogResult = false;
            base.TryClose();
        }

        private void StockCodeTextChanged()
        {
            if (this.SelectedStock != null && this.Text!=this.SelectedStock.ProdCode)
            {
                
            }
        }

        private void StockCodeSelected()
        {
          
        }
        #endregion
    }
}
