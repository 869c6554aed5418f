/*
 * A dialog view model that edits the bury-buy parameter template: fall ratio, price type, price
 * offset and entrust amount. OK validates the same inputs with the same rules as the add dialog,
 * and only then sets DialogResult to true and closes. Cancel sets it to false and closes without
 * any validation.
 */
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class BuryBuyEntrustParaTempViewModel : Plugin
    {
        /// <summary>
        /// Stays null until OK succeeds or Cancel runs.
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue<bool?>(() => DialogResult); }
            set { SetValue<bool?>(() => DialogResult, value); }
        }

        public bool IsModify
        {
            get { return GetValue<bool>(() => IsModify); }
            set { SetValue<bool>(() => IsModify, value); }
        }

        public double? FallRatio
        {
            get { return GetValue<double?>(() => FallRatio); }
            set { SetValue<double?>(() => FallRatio, value); }
        }

        public GearPriceType PriceProp
        {
            get { return GetValue<GearPriceType>(() => PriceProp); }
            set { SetValue<GearPriceType>(() => PriceProp, value); }
        }

        public int? PriceOffset
        {
            get { return GetValue<int?>(() => PriceOffset); }
            set { SetValue<int?>(() => PriceOffset, value); }
        }

        public int? EntrustAmount
        {
            get { return GetValue<int?>(() => EntrustAmount); }
            set { SetValue<int?>(() => EntrustAmount, value); }
        }

        public ICommand OkCommand { get { return new DelegateCommand(OnOk); } }

        public ICommand CancelCommand { get { return new DelegateCommand(OnCancel); } }
        private void OnOk()
        {
            // Matches the add dialog's rule: null or zero is rejected, and a negative ratio
            // passes.
            if (FallRatio == 0 || FallRatio == null)
            {
                MessageBox.Info("请输入涨跌幅", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.FallRatio;
                return;
            }

            // Only null is rejected; it is reset to 0 so that the next OK click passes with a zero
            // offset.
            if (!PriceOffset.HasValue)
            {
                MessageBox.Info("请输入个股距离", "提示");
                PriceOffset = 0;
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.PriceOffset;
                return;
            }

            // Null or zero amounts stop OK here, while negative values are not checked.
            if ((EntrustAmount??0) == 0)
            {
                MessageBox.Info("请输入委托数量", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.EntrustAmount;
                return;
            }
            // DialogResult is set before TryClose, so the result is already in place when the
            // dialog closes.
            DialogResult = true;
            TryClose();
        }

        /// <summary>
        /// Cancel skips validation, so invalid inputs can remain in the properties.
        /// </summary>
        private void OnCancel()
        {
            DialogResult = false;
            TryClose();
        }

        public BuryBuyEntrustParaTempViewModel() { }
    }
}
