/*
 * Entrust confirmation that exposes the entrust type and balance as bound values and changes how
 * Yes and No behave by mode. When IsRPA is set, both only close the dialog and skip the base class
 * handling; otherwise both defer to the base.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Margin.ViewModels
{
    public class MarginEntrustConfirmViewModel : EntrustConfirmPlugin
    {

        /// <summary>
        /// This is read only when Yes or No is chosen, so it must be set before the dialog is
        /// answered.
        /// </summary>
        public bool IsRPA { get; set; }

        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        public double EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        protected override void OnNo()
        {
            if (IsRPA)
            {
                TryClose();
            }
            else
            {
                base.OnNo();
            }
        }

        protected override void OnYes()
        {
            if (IsRPA)
            {
                TryClose();
            }
            else
            {
                base.OnYes();
            }
        }
    }
}
