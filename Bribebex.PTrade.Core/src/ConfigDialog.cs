/*
 * Base view model for configuration dialogs. Both constructors set IsReadOnly first and then pass
 * the tool parameter to the overridable SetParameterValue hook, so derived classes can fill their
 * fields from it. The OK command sets DialogResult to true only when the IsValid hook passes, and
 * Cancel sets it to false. Opening the dialog resets FocusedElement to its default.
 */
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    public abstract class ConfigDialog : Screen {
        public ConfigDialog(IToolParameter parameter) {
            IsReadOnly = false;
            // This virtual call runs from the base constructor, so an override executes before the
            // derived constructor body. IsReadOnly is already set by then.
            SetParameterValue(parameter);
        }

        public ConfigDialog(IToolParameter parameter, bool isReadOnly) {
            IsReadOnly = isReadOnly;
            SetParameterValue(parameter);
        }

        public bool? DialogResult {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public bool IsReadOnly {
            get { return GetValue(() => IsReadOnly); }
            set { SetValue(() => IsReadOnly, value); }
        }

        #region FocusedElement

        public FocusedElement FocusedElement {
            get { return GetValue(() => FocusedElement); }
            set { SetValue(() => FocusedElement, value); }
        }

        public override void OnOpened() {
            base.OnOpened();
            FocusedElement = FocusedElement.Default;
        }

        #endregion

        #region Commands

        public ICommand OKCommand => new DelegateCommand(OnOK);

        public ICommand CancelCommand => new DelegateCommand(OnCancel);

        protected virtual void OnOK() {
            // When validation fails, DialogResult is left unchanged.
            if (IsValid()) {
                DialogResult = true;
            }
        }

        protected virtual void OnCancel() => DialogResult = false;

        protected virtual void SetParameterValue(IToolParameter parameter) {
        }

        protected virtual bool IsValid() => true;

        #endregion
    }
}
