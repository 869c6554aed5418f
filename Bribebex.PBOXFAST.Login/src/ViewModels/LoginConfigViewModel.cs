/*
 * Dialog model that hosts configuration plugins and commits them as a group. OK saves only when
 * every plugin validates, then closes with true; Cancel closes with false and saves nothing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    public class LoginConfigViewModel : Screen
    {
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public ObservableCollection<IConfigPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        public LoginConfigViewModel()
        {
            Plugins = new ObservableCollection<IConfigPlugin>();
        }

        public ICommand OKCommand
        {
            get { return new DelegateCommand(OnOK); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }

        /// <summary>
        /// Validation runs as a separate first pass, so one failing plugin returns early with the
        /// dialog still open and nothing saved. With no plugins, the dialog closes at once.
        /// </summary>
        public void OnOK()
        {
            foreach (IConfigPlugin plugin in Plugins)
            {
                if (!plugin.Validate())
                    return;
            }

            foreach (IConfigPlugin plugin in Plugins)
            {
                plugin.SaveConfig();
            }

            TryClose(true);
        }

        public void OnCancel()
        {
            TryClose(false);
        }
    }
}
