/*
 * Dialog view model for naming a basket. It holds the basket key, name, remark and a rename flag,
 * and closes itself through two commands. Save checks the name first and closes with DialogResult
 * true only when the check passes; Cancel always closes with DialogResult false.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class AlgoBasketAddViewModel : Screen
    {
        /// <summary>
        /// Nullable so it can hold three states: true after a passing Save, false after Cancel, and
        /// otherwise whatever it held before either command ran.
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                return GetValue<bool?>(() =>
                DialogResult);
            }
            set
            {
                SetValue(() => DialogResult, value);
            }
        }

        private bool _IsRename;
        public bool IsRename //是否重命名  
        {
            get { return _IsRename; }
            set
            {
                _IsRename = value;
            }
        }

        public string BasketKey //篮子ID
        {
            get
            {
                return GetValue<string>(() => BasketKey);
            }
            set
            {
                SetValue(() => BasketKey, value);
            }
        }

        public string BasketName //篮子名称
        {
            get
            {
                return GetValue<string>(() => BasketName);
            }
            set
            {
                SetValue(() => BasketName, value);
            }
        }

        public string ReMark
        {
            get
            {
                return GetValue<string>(() => ReMark);
            }
            set
            {
                SetValue(() => ReMark, value);
            }
        }

        /// <summary>
        /// A new DelegateCommand is built on every read of this property; nothing is cached.
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get { return new DelegateCommand(OnSave); }
        }

        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }

        public void OnSave()
        {
            // A null or empty name shows an error and returns with the dialog still open. A name
            // made only of spaces is not caught here.
            if (BasketName == null || BasketName == "")
            {
                MessageBox.Error("篮子名称不能为空！", "提示");
                return;
            }
            if (BasketName == "美股")
            {
                MessageBox.Error("美股通不能用做篮子名称！", "提示");
                return;
            }
            // DialogResult is set before TryClose so the value is already in place when the dialog
            // closes.
            DialogResult = true;
            TryClose();
        }


        public void OnCancel()
        {
            DialogResult = false;
            TryClose();
        }
    }
}
