/*
 * Backs a message box dialog. MEF exports it as IMessageBox and creates a new instance for each
 * import. Callers set the button set, caption, icon and text, and the commands close the screen
 * with a result: Yes and OK close with true, and No closes with false.
 */
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace Bribebex.PBOXFAST.MessageBox.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IMessageBox))]
    public class MessageBoxViewModel : Screen, IMessageBox
    {
        /// <summary>
        /// True only when the button set is OKCancel.
        /// </summary>
        public bool CanOKCancel
        {
            get { return Button == MessageBoxButton.OKCancel; }
        } 

        public MessageBoxButton Button
        {
            get { return GetValue(() => Button); }
            set { SetValue(() => Button, value); }
        }

        public string Caption
        {
            get { return GetValue(() => Caption); }
            set { SetValue(() => Caption, value); }
        }

        public MessageBoxImage Icon
        {
            get { return GetValue(() => Icon); }
            set { SetValue(() => Icon, value); }
        }

        public string Message
        {
            get { return GetValue(() => Message); }
            set { SetValue(() => Message, value); }
        }

        public DelegateCommand YesCommand
        {
            // Each read of this property builds a new command object.
            get { return new DelegateCommand(() => TryClose(true)); }
        }

        public DelegateCommand NoCommand
        {
            get { return new DelegateCommand(() => TryClose(false)); }
        }

        public DelegateCommand OKCommand
        {
            get { return new DelegateCommand(() => TryClose(true)); }
        }

        public DelegateCommand CancelCommand
        {
            // With YesNoCancel, Cancel closes with false, the same as No. With any other button
            // set, it closes without passing a result.
            get { return new DelegateCommand(() => { if (Button == MessageBoxButton.YesNoCancel)TryClose(false); else TryClose(); }); }
        }

        public ICommand PreviewKeyDownCommand
        {
            // Closes with true when the shortcut helper returns "Y". Any other key is ignored.
            get { return new DelegateCommand<KeyEventArgs>(o => { var v = ShortcutHelper.GetShortcut(o); if (v == "Y") TryClose(true); }); }
        }
    }
}
