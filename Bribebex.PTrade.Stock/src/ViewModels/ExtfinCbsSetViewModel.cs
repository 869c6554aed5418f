/*
 * Dialog model that collects a rate, a repurchase date, an amount, grace days, a disposal flag and
 * an id. Every property is stored through the base GetValue and SetValue so bindings are notified
 * of changes. Save checks the rate and amount before setting DialogResult to true and closing,
 * while Cancel sets it to false and closes; the caller reads DialogResult and the fields once the
 * dialog ends.
 */
using System;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    public class ExtfinCbsSetViewModel : Plugin
    {
        public ExtfinCbsSetViewModel()
        {
            // The repurchase date defaults to today at midnight, local time.
            this.RepurchaseDate = DateTime.Now.Date;
        }
        /// <summary>
        /// Stays null until Save or Cancel closes the dialog, and becomes true only after Save
        /// passes its checks.
        /// </summary>
        public bool? DialogResult
        {
            get { return base.GetValue<bool?>(() => this.DialogResult); }
            set { base.SetValue<bool?>(() => this.DialogResult, value, (Action)null); }
        }
        public double ExpireYearRate
        {
            get { return base.GetValue<double>(() => this.ExpireYearRate); }
            set { base.SetValue<double>(() => this.ExpireYearRate, value, (Action)null); }
        }

        public DateTime RepurchaseDate
        {
            get { return base.GetValue<DateTime>(() => this.RepurchaseDate); }
            set { base.SetValue<DateTime>(() => this.RepurchaseDate, value, (Action)null); }
        }

        public double EntrustBalance
        {
            get { return base.GetValue<double>(() => this.EntrustBalance); }
            set { base.SetValue<double>(() => this.EntrustBalance, value, (Action)null); }
        }
        public bool DisposalFlag
        {
            get { return base.GetValue<bool>(() => this.DisposalFlag); }
            set { base.SetValue<bool>(() => this.DisposalFlag, value, (Action)null); }
        }
        public int GraceDays
        {
            get { return base.GetValue<int>(() => this.GraceDays); }
            set { base.SetValue<int>(() => this.GraceDays, value, (Action)null); }
        }

        public string CbpconferId
        {
            get { return base.GetValue<string>(() => this.CbpconferId); }
            set { base.SetValue<string>(() => this.CbpconferId, value, (Action)null); }
        }



        /// <summary>
        /// Each read builds a new command bound to OnSave, and a binding must use this exact
        /// property spelling.
        /// </summary>
        public ICommand SaveCommnad
        {
            get
            {
                return new DelegateCommand(this.OnSave);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(this.OnCancel);
            }
        }
        #region 方法
        private void OnSave()
        {
            // Rejects a rate of 0 or less, or of 1 or more. The rate is a fraction, so 0.035 is
            // accepted and 3.5 is not.
            if (this.ExpireYearRate <= 0.0 || this.ExpireYearRate >= 1.0)
            {
                // On a failed check the dialog stays open and DialogResult is left unchanged, so
                // the user can correct the value.
                MessageBox.Info("融出利率大于0，小于1", "");
            }
            else if (this.EntrustBalance == 0.0)
            {
                // Compares with exactly 0.0, so only an amount of zero is rejected here.
                MessageBox.Info("委托数量不能为0", "");
            }
            else
            {
                // The result is set before TryClose so it can already be read when the window
                // closes.
                this.DialogResult = new bool?(true);
                base.TryClose(null);
            }
        }

        /// <summary>
        /// Public, unlike OnSave, so it can also be called directly as well as through
        /// CancelCommand.
        /// </summary>
        public void OnCancel()
        {
            this.DialogResult = new bool?(false);
            base.TryClose(null);
        }
        #endregion
    }
}
