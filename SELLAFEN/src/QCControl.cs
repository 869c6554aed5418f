using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace SELLAFEN
{
    /// <summary>
    /// Base control of a SELLAFEN trading module. The host hands it a helper (accounts, refresh,
    /// close), the data service and a message box; the module keeps its accounts, its log and its
    /// settings folder and is the container of its regions.
    /// </summary>
    public class QCControl : Control, IContainer
    {
        public static readonly DependencyProperty HelperProperty = DependencyProperty.Register("Helper", typeof(IHSQCComponentHelper), typeof(QCControl), new PropertyMetadata(null, OnHelperChanged));
        public static readonly DependencyProperty DataApiProperty = DependencyProperty.Register("DataApi", typeof(IDataApi), typeof(QCControl));
        public static readonly DependencyProperty MessageBoxProperty = DependencyProperty.Register("MessageBox", typeof(IMessageBoxAdapter), typeof(QCControl));
        public static readonly DependencyProperty LogRegionProperty = DependencyProperty.Register("LogRegion", typeof(Log), typeof(QCControl));
        public static readonly DependencyProperty BusyTextProperty = DependencyProperty.Register("BusyText", typeof(string), typeof(QCControl));
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(QCControl));

        /// <summary>Raised when the module needs an account that it has not been given.</summary>
        public event EventHandler<AccountNeedEventArgs> AccountNeedEvent;

        public QCControl()
        {
            LogRegion = new Log();
            WindowType = typeof(Window);
            Loaded += OnFirstLoaded;
        }

        // The host shows the module when it opens it: the first Loaded is the module's opening.
        // The modules' OnOpened waits for accounts and queries the counter, so it runs off the UI
        // thread (as the modules that call it themselves from AccountChanged do).
        private void OnFirstLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnFirstLoaded;
            System.Threading.Tasks.Task.Run(() => OnOpened());
        }

        public IHSQCComponentHelper Helper
        {
            get { return (IHSQCComponentHelper)GetValue(HelperProperty); }
            set { SetValue(HelperProperty, value); }
        }

        public IDataApi DataApi
        {
            get { return (IDataApi)GetValue(DataApiProperty); }
            set { SetValue(DataApiProperty, value); }
        }

        public IMessageBoxAdapter MessageBox
        {
            get { return (IMessageBoxAdapter)GetValue(MessageBoxProperty); }
            set { SetValue(MessageBoxProperty, value); }
        }

        public Log LogRegion
        {
            get { return (Log)GetValue(LogRegionProperty); }
            set { SetValue(LogRegionProperty, value); }
        }

        /// <summary>Set from the modules' worker threads too (OnOpened runs off the UI thread), so
        /// the value is read and written on the control's own thread.</summary>
        public string BusyText
        {
            get { return Dispatcher.CheckAccess() ? (string)GetValue(BusyTextProperty) : Dispatcher.Invoke(() => (string)GetValue(BusyTextProperty)); }
            set { if (Dispatcher.CheckAccess()) SetValue(BusyTextProperty, value); else Dispatcher.Invoke(() => SetValue(BusyTextProperty, value)); }
        }

        /// <summary>Whether the module is busy and shows BusyText over its content (any thread, as BusyText).</summary>
        public bool IsBusy
        {
            get { return Dispatcher.CheckAccess() ? (bool)GetValue(IsBusyProperty) : Dispatcher.Invoke(() => (bool)GetValue(IsBusyProperty)); }
            set { if (Dispatcher.CheckAccess()) SetValue(IsBusyProperty, value); else Dispatcher.Invoke(() => SetValue(IsBusyProperty, value)); }
        }

        /// <summary>The window class that the module's dialogs are opened in.</summary>
        public Type WindowType { get; set; }

        /// <summary>Owner handed to the module's dialogs.</summary>
        public object Owner { get; set; }

        /// <summary>The module is the top container.</summary>
        public IContainer Container
        {
            get { return null; }
        }

        public virtual Account GetAccount(OptionGroupAccountType group)
        {
            return null;
        }

        /// <summary>Folder of the module's saved settings, created on first use.</summary>
        public virtual string GetRootPath()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "SELLAFEN", GetType().Name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A folder below the module's settings folder (for example one per account pair), created on first use.</summary>
        public virtual string GetRootPath(string subPath)
        {
            string path = Path.Combine(GetRootPath(), subPath ?? string.Empty);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Asks the host for an account of the given kind.</summary>
        public void AccountNeeded(OptionGroupAccountType accountType)
        {
            AccountNeedEvent?.Invoke(this, new AccountNeedEventArgs(accountType));
        }

        protected virtual Response AccountChanged(Account account)
        {
            return new Response();
        }

        protected virtual void OnOpened()
        {
        }

        protected virtual void OnClosed()
        {
        }

        protected virtual void ManualRefreshed()
        {
        }

        private static void OnHelperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (QCControl)d;
            if (e.OldValue is IHSQCComponentHelper old)
            {
                old.AccountChanged -= control.OnAccountChanged;
                old.ControlClosed -= control.OnClosed;
                old.ManualRefreshed -= control.ManualRefreshed;
            }
            if (e.NewValue is IHSQCComponentHelper helper)
            {
                helper.AccountChanged += control.OnAccountChanged;
                helper.ControlClosed += control.OnClosed;
                helper.ManualRefreshed += control.ManualRefreshed;
            }
        }

        private void OnAccountChanged(Account account)
        {
            Response response = AccountChanged(account);
            if (response != null && response.HasError)
            {
                LogRegion.AddLog(response.ErrorInfo, TORREBEX.Log.HSLogLevel.Error);
            }
        }
    }

    /// <summary>Asks the host for an account of a kind; the host sets Handled once it answered.</summary>
    public class AccountNeedEventArgs : EventArgs
    {
        public AccountNeedEventArgs(OptionGroupAccountType accountType)
        {
            AccountType = accountType;
        }

        public OptionGroupAccountType AccountType { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void ControlCloseHandler();

    public delegate void AccoutChangeHandler(Account account);

    public delegate void ManualRefreshHandler();

    /// <summary>The host's side of a module: it hands accounts in and tells of refresh and close.</summary>
    public interface IHSQCComponentHelper
    {
        event ControlCloseHandler ControlClosed;

        event AccoutChangeHandler AccountChanged;

        event ManualRefreshHandler ManualRefreshed;
    }

    /// <summary>A trading account handed to a module.</summary>
    public class Account
    {
        public string AccountID { get; set; }

        public OptionGroupAccountType AccountType { get; set; }

        public string AcountName { get; set; }
    }

    /// <summary>Outcome of an operation: whether it failed and why.</summary>
    public class Response
    {
        public bool HasError { get; set; }

        public string ErrorInfo { get; set; }
    }
}
