/*
 * Abstract plugin base that ties the process-wide DataApi.Instance to this plugin's SecuUser,
 * FutuUser and OptionUser and registers their fund accounts with SELLAFENContext.EntrustData and
 * QCHelper. The constructor hooks user updates, error responses and the login message. OnOpened
 * hooks user updates again, registers an account for each non-null user, and subscribes static
 * handlers that forward secu and futu entrust updates into DataApi. When QCHelper.KeppAccountSet()
 * is false at open, a background task polls until it turns true and then registers the accounts
 * again. OnUserUpdate keeps DataApi in step and creates each account property once, and OnClosed
 * drops the user-update handler and closes QCHelper.
 */
using SELLAFEN;
using SELLAFEN.DataCenter;
using SELLAFEN.GridTrade;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    /// <summary>
    /// The plugin classes exported alongside it derive from it and add only MEF attributes.
    /// </summary>
    public abstract class ArbitrageTool : Plugin,INeedLoginPlugin
    {
        public ArbitrageTool()
            : base()
        {
            // Each instance gets its own helper; OnOpened and OnUserUpdate hand it accounts
            // through SetAccount, and OnClosed shuts it down.
            QCHelper = new SELLAFENHelper();

            // Subscribed per instance; removed when the plugin closes and added again when it
            // reopens.
            DataApi.Instance.UserUpdateAction += OnUserUpdate;

            // Removed first so the static event keeps a single copy of the handler however many
            // plugins are created.
            UfxCallback.OnErrorResponse -= DataApi.Instance.OnSecuErrorResponse;
            UfxCallback.OnErrorResponse += DataApi.Instance.OnSecuErrorResponse;

            // Any published UserLoginMessage sets HasLogin to true, which runs SyncDataApiUsers
            // through the property setter.
            EventAggregator.GetEvent<PubSubEvent<UserLoginMessage>>().Subscribe(e =>
            {
                HasLogin = true;
            });
        }

        #region 属性...
        //公式辅助类
        public SELLAFENHelper QCHelper
        {
            get { return GetValue(() => QCHelper); }
            set { SetValue(() => QCHelper, value); }
        }

        //股票账号
        public Account SecuAccount
        {
            // Null until the first Secu user update; OnUserUpdate tests this null so the account
            // is created and registered only once.
            get { return GetValue(() => SecuAccount); }
            set { SetValue(() => SecuAccount, value); }
        }

        //期货账号
        public Account FutuAccount
        {
            // Same pattern for the futu account: it is created on the first Futu update in
            // OnUserUpdate, then left as is.
            get { return GetValue(() => FutuAccount); }
            set { SetValue(() => FutuAccount, value); }
        }

        //期权账号
        public Account OptionAccount
        {
            // Created on the first Option update in OnUserUpdate, after which later Option updates
            // leave it unchanged.
            get { return GetValue(() => OptionAccount); }
            set { SetValue(() => OptionAccount, value); }
        }

        public string PathKey
        {
            get { return GetValue(() => PathKey); }
            set { SetValue(() => PathKey, value); }
        }

        public bool IsLogining
        {
            get { return GetValue(() => IsLogining); }
            set { SetValue(() => IsLogining, value); }
        }

        public bool HasLogin
        {
            get { return GetValue(() => HasLogin); }
            set
            {
                // SyncDataApiUsers is handed to SetValue as a callback, so setting this flag is
                // coupled to copying the three users into DataApi.Instance.
                SetValue(() => HasLogin, value, SyncDataApiUsers);
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                // A fresh DelegateCommand is built on every read; running it calls
                // DataApi.Instance.CheckAccount for the Futu group, and only a true result sets
                // HasLogin.
                return new DelegateCommand(() =>
                {
                    if (DataApi.Instance.CheckAccount(OptionGroupAccountType.Futu, true))
                    {
                        HasLogin = true;
                    }
                });
            }
        }
        #endregion

        #region 重写...

        public override void OnOpened()
        {
            base.OnOpened();

            // The constructor has already added this handler, so the removal here keeps a single
            // copy on the first open as well as on each reopen after OnClosed.
            DataApi.Instance.UserUpdateAction -= OnUserUpdate;
            DataApi.Instance.UserUpdateAction += OnUserUpdate;

            // EntrustData is pointed at the shared DataApi before the AddAccount calls below feed
            // it accounts.
            SELLAFENContext.EntrustData.SetDataApi(DataApi.Instance);

            // Each non-null user yields one Account with its FundAccount, its type and a fixed
            // name; EntrustData and QCHelper each receive their own Account object with equal
            // values. With only FutuUser set, just the futu account is registered.
            if (SecuUser != null)
            {
                Account account = new Account() { AccountID = SecuUser.FundAccount, AccountType = OptionGroupAccountType.Secu, AcountName = "华宝多-股票" };
                SELLAFENContext.EntrustData.AddAccount(account);
                QCHelper.SetAccount(new Account() { AccountID = SecuUser.FundAccount, AccountType = OptionGroupAccountType.Secu, AcountName = "华宝多-股票" });
            }

            if (FutuUser != null)
            {
                Account account = new Account() { AccountID = FutuUser.FundAccount, AccountType = OptionGroupAccountType.Futu, AcountName = "华宝多-期货" };
                SELLAFENContext.EntrustData.AddAccount(account);
                QCHelper.SetAccount(new Account() { AccountID = FutuUser.FundAccount, AccountType = OptionGroupAccountType.Futu, AcountName = "华宝多-期货" });
            }

            if (OptionUser != null)
            {
                Account account = new Account() { AccountID = OptionUser.FundAccount, AccountType = OptionGroupAccountType.Option, AcountName = "华宝多-期权"};
                SELLAFENContext.EntrustData.AddAccount(account);
                QCHelper.SetAccount(new Account() { AccountID = OptionUser.FundAccount, AccountType = OptionGroupAccountType.Option, AcountName = "华宝多-期权" });
            }

            // The handlers are static and removed first, so however many plugins open there is a
            // single pair.
            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Unsubscribe(OnSecuEntrustUpdate);
            EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Unsubscribe(OnFutuEntrustUpdate);

            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(OnSecuEntrustUpdate);
            EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Subscribe(OnFutuEntrustUpdate);
            // If the helper is not ready yet, a thread-pool task checks it every 10 ms without
            // blocking the caller of OnOpened. The loop ends only when KeppAccountSet returns
            // true.
            if (!QCHelper.KeppAccountSet())
            {
                Task.Run(() =>
                {
                    while (!QCHelper.KeppAccountSet())
                    {
                        Thread.Sleep(10);
                    }
                    // Once the helper is ready, the same three registrations run again on the
                    // background thread, using the users as they are at that moment.
                    if (SecuUser != null)
                    {
                        Account account = new Account() { AccountID = SecuUser.FundAccount, AccountType = OptionGroupAccountType.Secu, AcountName = "华宝多-股票" };
                        SELLAFENContext.EntrustData.AddAccount(account);
                        QCHelper.SetAccount(new Account() { AccountID = SecuUser.FundAccount, AccountType = OptionGroupAccountType.Secu, AcountName = "华宝多-股票" });
                    }

                    if (FutuUser != null)
                    {
                        Account account = new Account() { AccountID = FutuUser.FundAccount, AccountType = OptionGroupAccountType.Futu, AcountName = "华宝多-期货" };
                        SELLAFENContext.EntrustData.AddAccount(account);
                        QCHelper.SetAccount(new Account() { AccountID = FutuUser.FundAccount, AccountType = OptionGroupAccountType.Futu, AcountName = "华宝多-期货" });
                    }

                    if (OptionUser != null)
                    {
                        Account account = new Account() { AccountID = OptionUser.FundAccount, AccountType = OptionGroupAccountType.Option, AcountName = "华宝多-期权" };
                        SELLAFENContext.EntrustData.AddAccount(account);
                        QCHelper.SetAccount(new Account() { AccountID = OptionUser.FundAccount, AccountType = OptionGroupAccountType.Option, AcountName = "华宝多-期权" });
                    }
                });
            }
        }

        /// <summary>
        /// Only the user-update handler is removed here; the static entrust handlers and the error
        /// handler stay on their events. An exception from QCHelper.OnClosed is logged and does not
        /// escape this method.
        /// </summary>
        public override void OnClosed()
        {
            DataApi.Instance.UserUpdateAction -= OnUserUpdate;
            if (QCHelper != null)
            {
                try
                {
                    QCHelper.OnClosed();
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, null);
                }
            }
        }
        #endregion

        #region 私有
        /// <summary>
        /// Static, so the Unsubscribe in OnOpened matches the same delegate whichever instance
        /// subscribed it; the entrust info is passed straight to DataApi.
        /// </summary>
        private static void OnSecuEntrustUpdate(SecuEntrustUpdateMessage e)
        {
            DataApi.Instance.UpdateSecuEntrust(e.EntrustInfo);
        }

        private static void OnFutuEntrustUpdate(FutuEntrustUpdateMessage e)
        {
            DataApi.Instance.UpdateFutuEntrust(e.EntrustInfo);
        }

        /// <summary>
        /// Copies this plugin's three users into the singleton; with several plugins open,
        /// whichever synced last determines what DataApi holds.
        /// </summary>
        private void SyncDataApiUsers()
        {
            DataApi.Instance.SecuUser = SecuUser;
            DataApi.Instance.FutuUser = FutuUser;
            DataApi.Instance.OptionUser = OptionUser;
        }

        /// <summary>
        /// Syncs all three users first, then acts only for the updated type. For example, the first
        /// Futu update while FutuAccount is null builds that account from FutuUser.FundAccount,
        /// adds it to EntrustData and gives QCHelper an equal copy; later Futu updates only resync.
        /// Secu and Option updates follow the same pattern.
        /// </summary>
        private void OnUserUpdate(UserType type)
        {
            SyncDataApiUsers();
            if (type == UserType.Secu)
            {
                DataApi.Instance.SecuUser = SecuUser;
                if (SecuAccount == null)
                {
                    SecuAccount = new Account() { AccountID = SecuUser.FundAccount, AccountType = OptionGroupAccountType.Secu, AcountName = "华宝多-股票" };
                    SELLAFENContext.EntrustData.AddAccount(SecuAccount);
                    QCHelper.SetAccount(new Account() { AccountID = SecuUser.FundAccount, AccountType = OptionGroupAccountType.Secu, AcountName = "华宝多-股票" });
                }
            }

            if (type == UserType.Futu)
            {
                DataApi.Instance.FutuUser = FutuUser;
                if (FutuAccount == null)
                {
                    FutuAccount = new Account() { AccountID = FutuUser.FundAccount, AccountType = OptionGroupAccountType.Futu, AcountName = "华宝多-期货" };
                    SELLAFENContext.EntrustData.AddAccount(FutuAccount);
                    QCHelper.SetAccount(new Account() { AccountID = FutuUser.FundAccount, AccountType = OptionGroupAccountType.Futu, AcountName = "华宝多-期货" });
                }
            }

            if (type == UserType.Option)
            {
                DataApi.Instance.OptionUser = OptionUser;
                if (OptionAccount == null)
                {
                    OptionAccount = new Account() { AccountID = OptionUser.FundAccount, AccountType = OptionGroupAccountType.Option, AcountName = "华宝多-期权" };
                    SELLAFENContext.EntrustData.AddAccount(OptionAccount);
                    QCHelper.SetAccount(new Account() { AccountID = OptionUser.FundAccount, AccountType = OptionGroupAccountType.Option, AcountName = "华宝多-期权" });
                }
            }
        }
        #endregion
    }
}
