/*
 * Dialog model for a pre-end date and a base rate. Each command stores true or false in
 * DialogResult and then calls TryClose, so the chosen values and the outcome stay on the object
 * after the view closes.
 */
using System;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    public class RefReportViewModel : Plugin
    {
        public DateTime PreendDate
        {
            get
            {
                return GetValue(() => PreendDate);
            }
            set
            {
                SetValue(() => PreendDate, value);
            }
        }

        public double RefbaseRate
        {
            get
            {
                return GetValue(() => RefbaseRate);
            }
            set
            {
                SetValue(() => RefbaseRate, value);
            }
        }

        public bool? DialogResult
        {
            get
            {
                return GetValue(() => DialogResult);
            }
            set
            {
                SetValue(() => DialogResult, value);
            }
        }

        public RefReportViewModel()
        {
            // The date starts at today in local time with the time part dropped, so opening at
            // 15:30 gives today at 00:00.
            PreendDate = DateTime.Now.Date;
        }

        public ICommand OkCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.DialogResult = true;
                    TryClose();
                });
            }
        }

        /// <summary>
        /// Like OK, this builds a new command on each read and sets the result before calling
        /// TryClose.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.DialogResult = false;
                    TryClose();
                });
            }
        }
    }
}
