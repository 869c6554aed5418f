/*
 * Dialog model for a base rate. Its OK and Cancel commands store true or false in DialogResult and
 * then close the view through TryClose, leaving RefbaseRate and the result on this object.
 */
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    public class RefExtViewModel : Plugin
    {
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

        /// <summary>
        /// The getter builds a new DelegateCommand on every read. DialogResult is set before
        /// TryClose, so the outcome is already stored when closing begins.
        /// </summary>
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
