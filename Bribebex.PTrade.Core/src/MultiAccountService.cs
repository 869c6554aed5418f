/*
 * Keeps per-type lists of trading accounts (securities, credit, option, OTC swap) on one shared
 * instance, with static lookup, add, delete and password-update helpers over them. The static
 * helpers reach the lists through GetUserList, which reads Instance. They take the shared locker
 * while searching or changing a list. The constructor stores the resolved IGlobal in a static
 * field and subscribes to InitDataMessage, so each such message logs the main account in again and
 * pushes its init date to the listed accounts. A changed password is also written, encrypted, into
 * a JSON file kept for each main account.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class MultiAccountService : BindableBase
    {
        /// <summary>
        /// Shared by the static helpers that search or modify an account list; it is taken in
        /// GetUser, GetRelatedSecuUser, DeleteUser and AddUser.
        /// </summary>
        private static readonly object locker = new object();

        //交易多账户
        public delegate void OnMultiAccountDelegate();

        public delegate void OnAutoLoginedDelegate();

        /// <summary>
        /// Assigned on each construction and read by Logout and UpdateInitDate, so it stays null
        /// until an instance has been created.
        /// </summary>
        private static Bribebex.PBOXFAST.Infrastructure.Global Global;

        public MultiAccountService()
        {
            MultiSecuUsers = new ObservableCollection<User>();
            MultiCreUsers = new ObservableCollection<User>();
            MultiOptionUsers = new ObservableCollection<User>();
            MultiOTCSwapUsers = new ObservableCollection<User>();
            Global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();
            RegisterMessages();
        }

        public static MultiAccountService Instance => Singleton<MultiAccountService>.Instance;

        /// <summary>
        /// Set to true by AutoLogined and never reset inside this class.
        /// </summary>
        public bool IsMulAccountAutoLogined { get; set; }

        public ObservableCollection<User> MultiSecuUsers
        {
            get => GetValue(() => MultiSecuUsers);
            set => SetValue(() => MultiSecuUsers, value);
        }

        public ObservableCollection<User> MultiCreUsers
        {
            get => GetValue(() => MultiCreUsers);
            set => SetValue(() => MultiCreUsers, value);
        }

        public ObservableCollection<User> MultiOptionUsers
        {
            get => GetValue(() => MultiOptionUsers);
            set => SetValue(() => MultiOptionUsers, value);
        }

        /// <summary>
        /// Reachable through GetUserList, so AddUser, DeleteUser and GetUser(UserType, ...) accept
        /// UserType.OTCSwap, while GetUser(string) and Logout never touch this list.
        /// </summary>
        public ObservableCollection<User> MultiOTCSwapUsers
        {
            get => GetValue(() => MultiOTCSwapUsers);
            set => SetValue(() => MultiOTCSwapUsers, value);
        }

        public event OnMultiAccountDelegate OnMultiAccountChange;

        public event OnAutoLoginedDelegate OnAutoLogined;


        //获取资金账号对应的交易账户
        public static User GetUser(UserType userType, string fundAccount)
        {
            // An unknown user type gives a null list, and the method then returns null without
            // locking.
            var userlist = GetUserList(userType);
            User user = null;
            if (userlist != null)
                lock (locker)
                {
                    user = (userlist.FirstOrDefault(s => s.FundAccount == fundAccount));
                }
            else return null;

            return user;
        }

        /// <summary>
        /// Searches securities, then credit, then option accounts and returns the first match, so a
        /// fund account present in several lists resolves to its securities entry; OTC swap
        /// accounts are not searched.
        /// </summary>
        public static User GetUser(string fundAccount)
        {
            var user = GetUser(UserType.Secu, fundAccount);
            if (user != null) return user;
            user = GetUser(UserType.Credit, fundAccount);
            if (user != null) return user;
            user = GetUser(UserType.Option, fundAccount);
            return user;
        }

        /// <summary>
        /// With isHTS the client id is compared against FundAccount, otherwise against ClientId;
        /// only securities accounts are searched, and null comes back when none match.
        /// </summary>
        public static User GetRelatedSecuUser(string clientId, bool isHTS = false)
        {
            lock (locker)
            {
                if (isHTS)
                    return Instance.MultiSecuUsers.FirstOrDefault(s => s.FundAccount == clientId);
                else
                    return Instance.MultiSecuUsers.FirstOrDefault(s => s.ClientId == clientId);
            }
        }

        //删除账户
        public static void DeleteUser(UserType userType, string fundAccount)
        {
            // Removes the first account with the given fund account, then unsubscribes its trade
            // data and logs it out according to its type; an OTC swap account is only removed from
            // its list.
            var userlist = GetUserList(userType);

            if (userlist != null)
                lock (locker)
                {
                    var userdel = userlist.FirstOrDefault(s => s.FundAccount == fundAccount);
                    if (userdel != null)
                    {
                        userlist.Remove(userdel);
                        if (userType == UserType.Secu)
                        {
                            var secuUser = userdel as SecuUser;
                            secuUser.TradeData.UnSubscribe();
                            secuUser.Logout();
                        }
                        else if (userType == UserType.Credit)
                        {
                            var creUser = userdel as CreUser;
                            creUser.TradeData.UnSubscribe();
                            creUser.Logout();
                        }
                        else if (userType == UserType.Option)
                        {
                            var optionUser = userdel as OptionUser;
                            optionUser.TradeData.UnSubscribe();
                            optionUser.Logout();
                        }
                    }
                }
        }

        //添加账户
        public static void AddUser(UserType userType, User user)
        {
            // Works as an upsert keyed by FundAccount: an existing entry with the same fund
            // account is removed and logged out before the new one is appended, so a list filled
            // this way keeps at most one entry per fund account.
            var userlist = GetUserList(userType);
            if (userlist != null)
                lock (locker)
                {
                    var userdel = userlist.FirstOrDefault(e => e.FundAccount == user.FundAccount);
                    if (userdel != null)
                    {
                        userlist.Remove(userdel);
                        userdel.Logout();
                        userdel = null;
                    }

                    userlist.Add(user);
                }
        }

        /// <summary>
        /// 更新账户密码
        /// </summary>
        /// <param name="userType"></param>
        /// <param name="fundAccount"></param>
        /// <param name="password"></param>
        public static void UpdateUserPassword(UserType userType, string fundAccount, string password)
        {
            // The in-memory password changes first; if no account matches, this step is skipped
            // but the file is still updated.
            User user = GetUser(userType, fundAccount);
            if (user != null)
            {
                user.Password = password;
            }

            try
            {
                var global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();
                // The file sits in a folder named after the main securities account's fund
                // account, so each main login keeps its own set of linked accounts.
                var filePath = $"Data\\{global.SecuUser.FundAccount}\\MultiAccountData.json";
                var jsonDoc = JObject.Parse(System.IO.File.ReadAllText(filePath, Encoding.Default));
                // Matches on both the fund account and the numeric user type, because one fund
                // account can be stored under several types; only the first match is rewritten,
                // and its password is stored encrypted.
                foreach (JToken jt in jsonDoc["Data"])
                {
                    if (jt["FundAccount"].ToString() == fundAccount)
                    {
                        if (jt["UserType"].ToString() == ((int)userType).ToString())
                        {
                            jt["Password"] = LicenseHelper.Encrypt(password);
                            break;
                        }
                    }
                }

                var jsonDoc2 = Convert.ToString(jsonDoc);
                System.IO.File.WriteAllText(filePath, jsonDoc2);
            }
            catch (Exception ex)
            {
                // Any failure reading, parsing or writing the file is logged and swallowed,
                // leaving the in-memory password already changed.
                UcfContext.LogException(ex, "多账号密码更新");
            }
        }

        // 修改账号MuliAccountDefaultView 交易账户列表
        public void MulAccountChange()
        {
            if (OnMultiAccountChange != null) OnMultiAccountChange();
        }

        //自动登入所有券商账户
        public void AutoLogined()
        {
            // The flag is set before handlers run so they already see the auto-login state.
            IsMulAccountAutoLogined = true;
            if (OnAutoLogined != null) OnAutoLogined();
        }

        // 更改券商账户
        public void Logout()
        {
            // Logs out every account in the securities, credit and option lists, then the global
            // swap user and, only when its API type is FUTUUFT, the futures user.
            foreach (var userTemp in MultiSecuUsers) userTemp.Logout();
            foreach (var userTemp in MultiCreUsers) userTemp.Logout();
            foreach (var userTemp in MultiOptionUsers) userTemp.Logout();
            if (Global.SwapUser != null)
            {
                Global.SwapUser.Logout();
            }

            if (Global.FutuUser != null && Global.FutuUser.Api.ApiType == ApiType.FUTUUFT)
            {
                Global.FutuUser.Logout();
            }
        }

        //获取账户对应的交易账户列表

        private static ObservableCollection<User> GetUserList(UserType userType)
        {
            // Maps a user type to its collection on the singleton; any other type yields null,
            // which GetUser, DeleteUser and AddUser treat as nothing to do.
            switch (userType)
            {
                case UserType.Secu:
                    return Instance.MultiSecuUsers;
                case UserType.Option:
                    return Instance.MultiOptionUsers;
                case UserType.Credit:
                    return Instance.MultiCreUsers;
                case UserType.OTCSwap:
                    return Instance.MultiOTCSwapUsers;
                default:
                    return null;
            }
        }


        private void RegisterMessages()
        {
            var eventAggregator = IoC.Get<IEventAggregator>();
            // Without an event aggregator no subscription is made, and init dates are never
            // refreshed by messages.
            if (eventAggregator == null)
                return;

            eventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(async (msg) =>
            {
                await UpdateInitDate();
            });
        }

        private async Task UpdateInitDate()
        {
            var global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();
            if (global == null)
                return;
            var mainUser = global.SecuUser;

            // Today's local date formatted as yyyyMMdd and parsed, giving an eight-digit integer
            // equal to year*10000 + month*100 + day.
            var initDate = Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd"));
            // In swap mode no login happens and only the main user receives the local date;
            // otherwise the main user logs in again and the server's init date is copied to the
            // linked accounts.
            if (global.IsSwapMode)
            {
                mainUser.InitDate = initDate;
            }
            else
            {
                // The request copies the main user's stored credentials and client details but
                // uses a fresh ClientGuid, which is stored on the main user only after a
                // successful login.
                var request = new LoginRequest
                {
                    OpEntrustWay = mainUser.OpEntrustWay,
                    OpStation = mainUser.OpStation,
                    FundAccount = mainUser.FundAccount,
                    Password = mainUser.Password,
                    ClientIP = mainUser.ClientIP,
                    ClientMAC = mainUser.ClientMAC,
                    DiskSerial = mainUser.DiskSerial,
                    SecurityInfo = mainUser.SecurityInfo,
                    ClientVersion = mainUser.ClientVersion,
                    ClientGuid = Guid.NewGuid().ToString(),
                    ClientInfo = mainUser.ClientInfo,
                    ClientMD5 = mainUser.ClientMD5,
                    IsEncode = Global.IsEncryPW ? "2" : "0"
                };

                // When the AGW setting is enabled and an AGWAccountConfig item exists, the AGW
                // account and its decrypted password are added to the request.
                if (SettingService.Read<bool>("System/LoginSetting/IsEnableAGWConfig"))
                {
                    var aGWAccountConfig = Global.UserConfig.GetItem("AGWAccountConfig");
                    if (aGWAccountConfig != null)
                    {
                        request.AGWAccount = aGWAccountConfig.GetAttribute("account");
                        request.AGWPassword = LicenseHelper.Decrypt(aGWAccountConfig.GetAttribute("password"));
                    }
                }

                var loginResponse = await mainUser.Api.Login(request);
                // On a failed login the method shows an error and returns early, so neither the
                // linked accounts nor the swap user get a new init date.
                if (loginResponse.HasError)
                {
                    Notification.Error($"重新登录失败：{loginResponse.ErrorInfo}, 资金账号:{mainUser.FundAccount}");
                    return;
                }

                mainUser.ClientGuid = request.ClientGuid;

                // The server-provided init date, not the local one, is applied to securities,
                // credit and option accounts; OTC swap list entries are left unchanged.
                foreach (var user in this.MultiSecuUsers)
                {
                    user.InitDate = loginResponse.Response.InitDate;
                }

                foreach (var user in this.MultiCreUsers)
                {
                    user.InitDate = loginResponse.Response.InitDate;
                }

                foreach (var user in this.MultiOptionUsers)
                {
                    user.InitDate = loginResponse.Response.InitDate;
                }
            }

            // 更新场外
            if (global.SwapUser != null)
            {
                // The swap user gets the local date both in swap mode and after a successful
                // login.
                global.SwapUser.InitDate = initDate;
            }
        }
    }
}
