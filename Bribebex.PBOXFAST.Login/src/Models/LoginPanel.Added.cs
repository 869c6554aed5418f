using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login.ViewModels;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Core;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    /// <summary>
    /// Members of the login panel that its pieces call and no file holds, written from their callers.
    /// </summary>
    public partial class LoginPanel
    {
        /// <summary>
        /// Set when the quote data has been initialised.
        /// </summary>
        private AutoResetEvent quoteInitializedEvent;
        private AutoResetEvent level2ChoiceEvent;
        /// <summary>
        /// Account to section number, read when the section field is hidden.
        /// </summary>
        private Dictionary<string, string> sectionNoByAccount;
        /// <summary>
        /// Account to the token saved with it, for the swap counter.
        /// </summary>
        private Dictionary<string, string> tokenByAccount;
        private string termsContent;
        private bool hasQuickSetRight;
        private bool isCaptchaCheckEnabled;
        private bool isPrivacyAgreementRead;
        /// <summary>
        /// The trade group of the last T2 connection.
        /// </summary>
        private ConfigItem lastTradeGroup;
        private bool isNormalLoginAlarm;
        private AutoResetEvent autoLoginEvent;
        private bool isOfflineLogin;
        /// <summary>
        /// Set once every check of the first login passed, just before the shell opens.
        /// </summary>
        private bool dataValid;
        /// <summary>
        /// Set once the Level-2 server's failure has been put to the user (once a login).
        /// </summary>
        private bool level2FailureShown;
        /// <summary>
        /// Set once backup quote addresses are configured, so a Level-1 drop is left to the adapter's switching.
        /// </summary>
        private bool hasBackupQuoteAddresses;

        /// <summary>
        /// A server address as T2's ServerAddress gives it: ip:port.
        /// </summary>
        private string AddressFormat
        {
            get { return "{0}:{1}"; }
        }

        /// <summary>
        /// The account kind named by UserTypeStr becomes the selected one.
        /// </summary>
        private void UserTypeStrChanged()
        {
            UserType userType;
            if (Enum.TryParse(UserTypeStr, out userType))
            {
                UserType = userType;
            }
        }

        /// <summary>
        /// The accounts that logged in before with the selected kind.
        /// </summary>
        private void UserTypeChanged()
        {
            UserList = new ObservableCollection<string>(LoginHelper.ReadLoginUsers(UserType));
        }

        /// <summary>
        /// The settings pages that the selected kind logs in through, read afresh from the settings.
        /// </summary>
        private void ApplyUserType(UserType userType)
        {
            ConfigPlugin = new LoginConfigViewModel();
            if (userType.HasFlag(UserType.Secu) || userType.HasFlag(UserType.Credit) || userType.HasFlag(UserType.Option))
            {
                ConfigPlugin.Plugins.Add(new TradeStationConfigViewModel());
            }
            if (userType.HasFlag(UserType.Futu))
            {
                ConfigPlugin.Plugins.Add(new FutureStationConfigViewModel());
            }
            if (userType.HasFlag(UserType.Swap))
            {
                ConfigPlugin.Plugins.Add(new SwapStationConfigViewModel());
            }
            if (IsFirst)
            {
                ConfigPlugin.Plugins.Add(new QuoteStationConfigViewModel());
                if (Global.SystemConfig.HasItem(Constant.MODULE_LEVEL2_STATION))
                {
                    ConfigPlugin.Plugins.Add(new Level2StationConfigViewModel());
                    ConfigPlugin.Plugins.Add(new Level2AccountConfigViewModel());
                }
                if (SettingService.Read<bool>(Constant.SYSTEM_LOGINSETTING_IS_ENABLE_AGWCONFIG))
                {
                    ConfigPlugin.Plugins.Add(new AGWAccountConfigViewModel());
                }
            }
        }

        /// <summary>
        /// Starts the quotes: the adapter connects to the quote servers that the quote settings beside the
        /// program name (AuthQuoteStation); once connected, QuoteAdapter_OnQuoteInitialized initialises the
        /// market data and lets the login go on. A server's failure meanwhile is kept in BootReply, the
        /// login's result.
        /// </summary>
        private async Task<Reply> StartQuote()
        {
            BootReply = new Reply();
            SubscribeQuoteEvents();
            try
            {
                await AuthQuoteStation();
                quoteInitializedEvent.WaitOne();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                BootReply = new Reply(-1, ex.Message);
            }
            finally
            {
                UnsubscribeQuoteEvents();
            }
            return BootReply;
        }

        /// <summary>
        /// The quote servers' settings: the quote adapter settings beside the program
        /// (SystemHelper.AdapterSettingPath, each server reset to waiting to connect) initialise the adapter,
        /// which then connects to its servers.
        /// </summary>
        private void SetQuoteServerConfig()
        {
            AdapterConfig adapterConfig = AdapterConfig.Deserilize(SystemHelper.AdapterSettingPath, true);
            QuaberixContext.QuoteAdapter.Init(adapterConfig);
            QuaberixContext.QuoteAdapter.Connect(10);
        }

        /// <summary>
        /// Keeps the auto-login choice: under the key the login's account saves read, and under the one the
        /// panel reads it back by as it opens again.
        /// </summary>
        private void AutoLogin()
        {
            SettingService.Save(Constant.SYSTEM_LOGINSETTING_IS_AUTO_LOGIN, IsAutoLogin);
            SettingService.Save(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(7446), IsAutoLogin);
        }

        /// <summary>
        /// The quant offline login can be ticked only where the settings allow it.
        /// </summary>
        private void EnableQuantizationOfflineLogin(bool isEnable)
        {
            if (isEnable && !IsQuantizationOfflineLogin)
            {
                IsEnableQuantizationOfflineLogin = false;
            }
        }

        /// <summary>
        /// Keeps the user list that the logins wrote.
        /// </summary>
        private void UpdateLoginUsers()
        {
            _global.SaveUserConfig();
        }

        /// <summary>
        /// The connection group changed since the last connection (groups are told apart by their
        /// tag, as SettingService.ReadCurrentTradeGroup picks them).
        /// </summary>
        private bool IsContained(IT2DataHandler t2)
        {
            return lastTradeGroup?.GetAttribute("标签") != SettingService.ReadCurrentTradeGroup().GetAttribute("标签");
        }

        /// <summary>
        /// Whether the trade server answers: connects T2 to the current trade group.
        /// </summary>
        private async Task<Reply> PingRun()
        {
            return await Task.Run(() => CreateConnect());
        }

        /// <summary>
        /// The quant offline login: the account is logged in without the counter's data, then the
        /// shell opens.
        /// </summary>
        private async Task QuantOfflineLogin(string operatorNo)
        {
            var reply = await LoginHelper.QuantizationOfflineLogin(operatorNo, Password);
            if (reply.HasError)
            {
                Message = reply.ErrorInfo.Trim('\n');
                IsIdle = true;
                CaptchaRefreshRequest.Raise();
                return;
            }
            dataValid = true;
            var shell = IoC.Get<IShell>(TradeStyle.GetAttribute("shell"));
            WindowManager.ShowWindow(shell);
            TryClose(null);
            Global.IsShellReady = true;
        }

        /// <summary>
        /// The panel's start (channel, last user, update check) runs once its window is open.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            LoginTransaction();
        }

        /// <summary>
        /// The first login needs the licence (TerminalAuthService, loaded by LoginTransaction) to
        /// list the account; without the licence file every account is refused.
        /// </summary>
        private Reply CheckAuthorization()
        {
            var reply = new Reply();
            if (!TerminalAuthService.HasAccount(OperatorNo, int.Parse(DateTime.Now.ToString("yyyyMMdd"))))
            {
                reply.SetError("该账户未获授权");
            }
            return reply;
        }

        /// <summary>
        /// The trade account exists: the counter lists a branch for it. Asked before the login, by
        /// the branch query that the section check (GetOrgAcctInfo) sends on a PTradeApi of its own.
        /// </summary>
        private async Task<Reply> CheckTradeAccount()
        {
            var reply = await new PTradeApi().QueryBranchInfo(new QueryBranchInfoRequest() { FundAccount = OperatorNo });
            if (!reply.HasError && reply.Result.Count == 0)
            {
                reply.SetError("交易账户不存在");
            }
            return reply;
        }

        /// <summary>
        /// No user kind, setting or reply of this version marks a two-market supermarket account
        /// (so these two answer as for any other account).
        /// </summary>
        private bool IsSuperMarketUser()
        {
            return false;
        }

        private bool CheckSuperMarket()
        {
            return true;
        }

        /// <summary>
        /// The account's table and workspace settings are in its account config, which
        /// Global.LoadAccountConfig reads next; no file of this version keeps them anywhere else
        /// (so this member has nothing to load).
        /// </summary>
        private void LoadUserConfig(Reply reply)
        {
        }

        /// <summary>
        /// The organisation (branch) of the logged-in account: the branch query, which of the
        /// login's trade APIs only PTradeApi answers; a refusal stops the login.
        /// </summary>
        private async Task<Reply> QueryOrganization()
        {
            return await Api.QueryBranchInfo(new QueryBranchInfoRequest() { FundAccount = Global.SecuUser.FundAccount });
        }

        /// <summary>
        /// No view of the tree picks a cloud node; the node stays the one the panel holds.
        /// </summary>
        private void LoginCloudStation()
        {
        }

        /// <summary>
        /// The login's styles are the XAML's own; the settings pages take theirs from
        /// LoginSettingThemeHelper.
        /// </summary>
        private void InitUIStyle()
        {
        }

        /// <summary>
        /// The agreement counts as ticked once it has been read.
        /// </summary>
        private bool StartOemAgreement()
        {
            return isPrivacyAgreementRead;
        }

        /// <summary>
        /// No DPI settings window is in the tree, so there is none to offer.
        /// </summary>
        private bool IsShowDpiWarn()
        {
            return false;
        }

        private void ShowDpiSettingWindow(bool isShow)
        {
        }

        /// <summary>
        /// No terms file is in the tree.
        /// </summary>
        private string ReadTermsContent()
        {
            return string.Empty;
        }

        /// <summary>
        /// No system information window is in the tree.
        /// </summary>
        private void VersionMouseDown()
        {
        }

        /// <summary>
        /// No CEFT update server is in the tree; the choice is logged.
        /// </summary>
        private void CEFTAutoUpdate()
        {
            UcfContext.LogInfo("CEFT自动更新不可用", null);
        }
    }
}
