/*
 * Backs a dialog that adds or edits one ETF entry made of a code and an amount. The constructor
 * starts in add mode with amount 1, and SetModifyObject switches to edit mode by loading an
 * existing entry. SetContainer supplies the selectable ETF list and the message box used by
 * Validate.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using TORREBEX.WPF.Core;
namespace SELLAFEN.FutureSpotArbitrage
{
    public class EtfCodeAddModify : Setting, IDialogResult
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FutureSpotArbitrage m_container;
        private DetailEtf modifyObject;

        public EtfCodeAddModify()
        {
            this.IsSet = true;
            this.Amount = 1;
        }

        /// <summary>
        /// Call after construction: it overwrites the defaults with the entry's amount and code and
        /// clears IsSet, which marks edit mode.
        /// </summary>
        public void SetModifyObject(DetailEtf detail)
        {
            modifyObject = detail;
            this.Amount = detail.Amount;
            this.Code = detail.Code;
            IsSet = false;
        }

        public ICommand ConfirmCommand
        {
            get { return new RelayCommand(Confirm); }
        }

        public void SetETFList(List<FullCode> list)
        {
            // The list's items are copied into a new collection, so later changes to the source
            // list do not show in the dialog.
            this.ETFCodes = new ObservableCollection<FullCode>(list);
        }

        /// <summary>
        /// ETF集合
        /// </summary>
        public ObservableCollection<FullCode> ETFCodes
        {
            get { return GetValue(() => ETFCodes); }
            set { SetValue(() => ETFCodes, value); }
        }

        public bool IsSet
        {
            get { return GetValue(() => IsSet); }
            set { SetValue(() => IsSet, value); }
        }

        public FullCode Code
        {
            get { return GetValue(() => Code); }
            set { SetValue(() => Code, value); }
        }

        [DefaultValue(1)]
        public int Amount
        {
            get { return GetValue(() => Amount); }
            set { SetValue(() => Amount, value); }
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // A FutureSpotArbitrage supplies its trade adapter's ETF codes. A FutureSpotSetting
            // supplies its own ETF codes, and its container is cast to FutureSpotArbitrage for
            // messages. Any other container leaves m_container and ETFCodes unset.
            if (container is FutureSpotArbitrage)
            {
                m_container = (FutureSpotArbitrage)container;
                SetETFList((container as FutureSpotArbitrage).TradeAdapter.ETFCodes);
            }
            else if (container is FutureSpotSetting)
            {
                m_container = (FutureSpotArbitrage)(container as FutureSpotSetting).Container;
                SetETFList((container as FutureSpotSetting).ETFCodes);
            }
        }

        private void Confirm()
        {
            if (Validate())
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Requires a code with both product code and market filled, then a positive amount; an
        /// amount of 0 is rejected as well as negatives.
        /// </summary>
        public override bool Validate()
        {
            if (Code == null || string.IsNullOrEmpty(Code.ProdCode) || string.IsNullOrEmpty(Code.Market))
            {
                m_container.MessageBox.Show("证券代码不能为空！", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            if (Amount <= 0)
            {
                m_container.MessageBox.Show("证券数量不能小于0！", "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }
    }
}
