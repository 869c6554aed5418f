/*
 * Holds the one shared lending-channel service: it opens the channel, logs in where required, and
 * keeps the latest result of each query for the views. Init must run first. It sets Api over a T2
 * connection built from stored settings, or with the default IntentionApi, and in IPTS mode logs
 * in to get the token later requests send. Init records failure text in LogText, and every refresh
 * method except the target summary one returns that text as an error instead of calling the
 * channel. Single-query refreshes replace their list only on success, while the per-account ones
 * always rebuild from whichever queries succeeded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.BorrowSecuChannel.Models
{
    /// <summary>
    /// 借券通道服务
    /// </summary>
    public partial class IntentionSecuChannelService : BindableBase
    {
        /// <summary>
        /// Lock object guarding the one-time creation of the shared instance.
        /// </summary>
        private static object obj = new object();

        /// <summary>
        /// The single instance, created on the first read of Instance.
        /// </summary>
        private static IntentionSecuChannelService Service;

        public static IntentionSecuChannelService Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Checked once outside the lock so reads after creation skip locking, and again
                // inside so two threads racing on the first read still build only one service.
                if (Service == null)
                {
                    lock (obj)
                    {
                        if (Service == null)
                        {
                            Service = new IntentionSecuChannelService();
                        }
                    }
                }
                return Service;
            }
        }

        /// <summary>
        /// 用户信息
        /// </summary>
        public User User
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CreUser; }
        }

        private CreUser CreUser
        {
            // Resolved from the IoC container on each read and not cached, so it follows whatever
            // user Global holds at that moment. The casts throw if the registered IGlobal is not a
            // Global or its CreUser is not a CreUser.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (CreUser)((Global)IoC.Get<IGlobal>(null)).CreUser; }
        }

        /// <summary>
        /// Token from the channel's own login. It stays null until Login succeeds, and only Login
        /// writes it, through LoginUserToken.
        /// </summary>
        private string _UserToken;

        public string UserToken
        {
            // In IPTS mode requests carry the token from the channel login. Otherwise they carry
            // the token the trading user already holds, so no channel login is needed.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsIPTS ? LoginUserToken : User.UserToken; }
        }

        private string LoginUserToken
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _UserToken; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _UserToken = value; }
        }

        /// <summary>
        /// Failure text from Init. Empty means no failure is recorded. Refresh methods that find it
        /// non-empty return Reply(-1, LogText) without calling the channel.
        /// </summary>
        private string LogText;

        /// <summary>
        /// Static, so the T2 connection is built once and handed back by every later call to
        /// GetNewestIntentionTwoHandler.
        /// </summary>
        private static TORREBEX.Communication.IT2DataHandler t2Handler;

        private List<IntentionCodeInfoGetResponse> _IntentionCodeInfos;

        private List<IntentionCodeRateGetResponse> _IntentionCodeRateInfos;

        private List<IntentionExchangeRateGetResponse> _IntentionExchangeRateInfos;

        /// <summary>
        /// Private, so instances come only from Instance. Every collection starts empty, so
        /// bindings and lookups see empty lists rather than null before the first refresh. Api is
        /// left unset, which Init reads as the channel not being open yet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IntentionSecuChannelService()
        {
            LogText = "";
            IntentionTargetSummaryInfos = new ObservableCollection<IntentionTargetSummaryQryResponse>();
            IntentionCodeSummaryInfos = new ObservableCollection<IntentionCodeSummaryQryResponse>();
            IntentionEntrustInfos = new ObservableCollection<IntentionEntrustQryResponse>();
            IntentionExtendEntrustInfos = new ObservableCollection<IntentionExtendEntrustQryResponse>();
            IntentionDealInfos = new ObservableCollection<IntentionDealQryResponse>();
            IntentionContractInfos = new ObservableCollection<IntentionContractQryResponse>();
            IntentionCodeInfos = new List<IntentionCodeInfoGetResponse>();
            IntentionCodeRateInfos = new List<IntentionCodeRateGetResponse>();
            IntentionExchangeRateInfos = new List<IntentionExchangeRateGetResponse>();
            IntentionLendCodeInfos = new ObservableCollection<IntentionLendCodeQryResponse>();
        }

        /// <summary>
        /// 接口
        /// </summary>
        public IIntentionApi Api
        {
            // Assigned in this class by ConnectToIntentionChannel. Init treats a non-null value as
            // a channel already open.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Api); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Api, value); }
        }

        /// <summary>
        /// 标的集中度统计列表
        /// </summary>
        public ObservableCollection<IntentionTargetSummaryQryResponse> IntentionTargetSummaryInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IntentionTargetSummaryInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IntentionTargetSummaryInfos, value); }
        }

        /// <summary>
        /// 证券集中度统计列表
        /// </summary>
        public ObservableCollection<IntentionCodeSummaryQryResponse> IntentionCodeSummaryInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IntentionCodeSummaryInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IntentionCodeSummaryInfos, value); }
        }

        /// <summary>
        /// 委托列表
        /// </summary>
        public ObservableCollection<IntentionEntrustQryResponse> IntentionEntrustInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IntentionEntrustInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IntentionEntrustInfos, value); }
        }

        /// <summary>
        /// 延期委托列表
        /// </summary>
        public ObservableCollection<IntentionExtendEntrustQryResponse> IntentionExtendEntrustInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IntentionExtendEntrustInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IntentionExtendEntrustInfos, value); }
        }

        /// <summary>
        /// 成交列表
        /// </summary>
        public ObservableCollection<IntentionDealQryResponse> IntentionDealInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IntentionDealInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IntentionDealInfos, value); }
        }

        /// <summary>
        /// 合约列表
        /// </summary>
        public ObservableCollection<IntentionContractQryResponse> IntentionContractInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IntentionContractInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IntentionContractInfos, value); }
        }

        /// <summary>
        /// 证券信息列表
        /// </summary>
        public List<IntentionCodeInfoGetResponse> IntentionCodeInfos
        {
            // These three reference lists live in plain fields rather than in the
            // GetValue/SetValue store that the collections above use.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _IntentionCodeInfos; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _IntentionCodeInfos = value; }
        }

        /// <summary>
        /// 证券费率信息列表
        /// </summary>
        public List<IntentionCodeRateGetResponse> IntentionCodeRateInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _IntentionCodeRateInfos; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _IntentionCodeRateInfos = value; }
        }

        /// <summary>
        /// 汇率信息列表
        /// </summary>
        public List<IntentionExchangeRateGetResponse> IntentionExchangeRateInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _IntentionExchangeRateInfos; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _IntentionExchangeRateInfos = value; }
        }

        /// <summary>
        /// 是否为iptscase独立版
        /// </summary>
        public bool IsIPTS
        {
            // Decides the token source, whether Init logs in, and whether the entrust, deal and
            // contract refreshes query a second account. It is a separate value from the "IsIPTS"
            // setting that ConnectToIntentionChannel reads.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IsIPTS); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IsIPTS, value); }
        }

        /// <summary>
        /// 可出借证券列表
        /// </summary>
        public ObservableCollection<IntentionLendCodeQryResponse> IntentionLendCodeInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IntentionLendCodeInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IntentionLendCodeInfos, value); }
        }

        /// <summary>
        /// 连接通道
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConnectToIntentionChannel()
        {
            // The stored setting, not the IsIPTS property, picks the transport: a T2 handler from
            // settings, or IntentionApi's parameterless constructor.
            if (SettingService.Read<bool>("IsIPTS"))
            {
                TORREBEX.Communication.IT2DataHandler t2Handler = this.GetNewestIntentionTwoHandler();


                // If the handler is null (its creation threw before it was stored) or not
                // connected, Api stays unchanged and false is returned.
                if (t2Handler == null || !t2Handler.Connected)
                {
                    return false;
                }
                this.Api = new IntentionApi(t2Handler);
            }
            else
            {
                this.Api = new IntentionApi();
            }
            return true;
        }



        /// <summary>
        /// 获取T2连接
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TORREBEX.Communication.IT2DataHandler GetNewestIntentionTwoHandler()
        {
            try
            {
                // Only the first call builds and connects the handler. Later calls return the
                // stored one as is, connected or not, without trying again.
                if (t2Handler == null)
                {
                    t2Handler = new TORREBEX.Communication.T2DataHandler();
                    t2Handler.Init("LendingAmount", true);
                    t2Handler.Configuration.Servers = SettingService.Read<string>("Servers");
                    t2Handler.Configuration.LicenseFile = SettingService.Read<string>("LicenceFile");
                    t2Handler.Configuration.CertPwd = LicenseHelper.Decrypt(SettingService.Read<string>("CertPwd"));
                    // An empty or missing SafeLevel setting falls back to "0" and sets no
                    // certificate file. Any other value is copied along with the certificate file
                    // and password.
                    if (string.IsNullOrEmpty(SettingService.Read<string>("SafeLevel")))
                    {
                        t2Handler.Configuration.SafeLevel = "0";
                    }
                    else
                    {
                        t2Handler.Configuration.SafeLevel = SettingService.Read<string>("SafeLevel");
                        t2Handler.Configuration.CertFile = SettingService.Read<string>("CertFile");
                        t2Handler.Configuration.CertPwd = LicenseHelper.Decrypt(SettingService.Read<string>("CertPwd"));
                    }
                    t2Handler.SaveConfiguration(false, null);
                    // Connect is given 10000. Whether it worked is checked afterwards through
                    // Connected in ConnectToIntentionChannel.
                    t2Handler.Connect(10000);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and shown, not thrown. The caller gets only the returned
                // handler, which may be null or unconnected.
                UcfContext.LogException(ex);
                MessageBox.Error("产生异常错误" + ex.Message);
            }
            return t2Handler;
        }

        /// <summary>
        /// 登录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply> Login()
        {
            // On success the returned token is kept for UserToken. On failure the error is logged
            // and shown. In both cases the reply goes back so Init can check HasError.
            Reply<IntentionLoginResponse> rep = await IntentionLogin();
            if (!rep.HasError)
            {
                LoginUserToken = rep.Response.UserToken;
            }
            else
            {
                UcfContext.LogError(rep.ErrorInfo);
                MessageBox.Error("产生异常错误：" + rep.ErrorInfo);
            }
            return rep;
        }

        /// <summary>
        /// 创建连接通道
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> Init()
        {
            Reply result = new Reply();
            // The channel is made once: a service that already has its Api has nothing to do.
            if (Api != null)
            {
                LogText = string.Empty;
                return result;
            }
            LogText = "";
            // Init reaches here only while Api is null, so a failed connection is a failure.
            if (!ConnectToIntentionChannel() && Api == null)
            {
                LogText = "连接行权通道失败";
                result.SetError(LogText);
                return result;
            }
            // Only IPTS mode logs in on the channel. Otherwise UserToken comes from the trading
            // user and no login step is needed.
            if (IsIPTS)
            {
                var reply = await Login();
                if (reply.HasError)
                {
                    LogText = "登录失败";
                    result.SetError(LogText);
                    return result;
                }
            }
            // Clearing LogText here is what lets the refresh methods go on to call the channel.
            LogText = string.Empty;
            return result;
        }

        /// <summary>
        /// 查标的集中度统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionTargetSummaryInfos()
        {
            // This refresh has no LogText guard. RefreshIntentionCodeSummaryInfos runs it first
            // and groups its rows by code.
            var resp = await QueryIntentionTargetSummary();
            if (!resp.HasError)
            {
                IntentionTargetSummaryInfos = new ObservableCollection<IntentionTargetSummaryQryResponse>(resp.Result);
            }
            return resp;
        }

        /// <summary>
        /// 查证券集中度统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionCodeSummaryInfos()
        {
            if (!string.IsNullOrEmpty(LogText))
            {
                return new Reply(-1, LogText);
            }
            var reply = await RefreshIntentionTargetSummaryInfos();
            if (reply.HasError)
            {
                return reply;
            }

            // Reached only after the target summaries refreshed without error, so the grouping
            // below reads current rows.
            var resp = await QueryIntentionCodeSummary();
            if (!resp.HasError)
            {
                List<IntentionCodeSummaryQryResponse> list = resp.Result;
                foreach (var info in list)
                {
                    // Each code row gets a snapshot of the target rows with the same StockCode.
                    // For example, with target rows for codes X, X and Y, the row for X gets the
                    // two X rows and a row for Z gets an empty collection.
                    var targetSummaryInfos = IntentionTargetSummaryInfos.Where(i => i.StockCode == info.StockCode);
                    info.IntentionTargetSummaryInfos = new ObservableCollection<IntentionTargetSummaryQryResponse>(targetSummaryInfos);
                }

                IntentionCodeSummaryInfos = new ObservableCollection<IntentionCodeSummaryQryResponse>(list);
            }
            return resp;
        }

        /// <summary>
        /// 刷委托查询界面
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionEntrustInfos()
        {
            if (!string.IsNullOrEmpty(LogText))
            {
                return new Reply(-1, LogText);
            }
            // Exchange type "1" is always queried, and "3" is added only outside IPTS mode. Rows
            // from every query that succeeds are merged, the collection is replaced even when none
            // succeed, and the reply returned is from the last query made.
            List<IntentionEntrustQryResponse> list = new List<IntentionEntrustQryResponse>();
            string stockAccount = await GetStockAccount("1");
            Reply<IntentionEntrustQryResponse> resp = await QueryIntentionEntrust(stockAccount);
            if (!resp.HasError)
            {
                list.AddRange(resp.Result);
            }
            if (!IsIPTS)
            {
                stockAccount = await GetStockAccount("3");
                resp = await QueryIntentionEntrust(stockAccount);
                if (!resp.HasError)
                {
                    list.AddRange(resp.Result);
                }
            }
            IntentionEntrustInfos = new ObservableCollection<IntentionEntrustQryResponse>(list);
            return resp;
        }

        /// <summary>
        /// 刷延期委托查询界面
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionExtendEntrustInfos()
        {
            if (!string.IsNullOrEmpty(LogText))
            {
                return new Reply(-1, LogText);
            }
            List<IntentionExtendEntrustQryResponse> list = new List<IntentionExtendEntrustQryResponse>();
            string stockAccount = await GetStockAccount("1");
            Reply<IntentionExtendEntrustQryResponse> resp = await QueryIntentionExtendEntrust(stockAccount);
            if (!resp.HasError)
            {
                list.AddRange(resp.Result);
            }
            // This refresh queries exchange type "3" in both modes, unlike the entrust, deal and
            // contract refreshes.
            stockAccount = await GetStockAccount("3");
            resp = await QueryIntentionExtendEntrust(stockAccount);
            if (!resp.HasError)
            {
                list.AddRange(resp.Result);
            }
            IntentionExtendEntrustInfos = new ObservableCollection<IntentionExtendEntrustQryResponse>(list);
            return resp;
        }

        /// <summary>
        /// 刷成交查询界面
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionDealInfos()
        {
            if (!string.IsNullOrEmpty(LogText))
            {
                return new Reply(-1, LogText);
            }
            // Same two-account merge as the entrust refresh: "1" always, "3" only outside IPTS,
            // and the last reply is returned.
            List<IntentionDealQryResponse> list = new List<IntentionDealQryResponse>();
            string stockAccount = await GetStockAccount("1");
            Reply<IntentionDealQryResponse> resp = await QueryIntentionDeal(stockAccount);
            if (!resp.HasError)
            {
                list.AddRange(resp.Result);
            }
            if (!IsIPTS)
            {
                stockAccount = await GetStockAccount("3");
                resp = await QueryIntentionDeal(stockAccount);
                if (!resp.HasError)
                {
                    list.AddRange(resp.Result);
                }
            }
            IntentionDealInfos = new ObservableCollection<IntentionDealQryResponse>(list);
            return resp;
        }

        /// <summary>
        /// 刷合约
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionContractInfos()
        {
            if (!string.IsNullOrEmpty(LogText))
            {
                return new Reply(-1, LogText);
            }
            // Same merge rule for contracts. A failed query contributes no rows, but the others
            // still fill the new collection.
            List<IntentionContractQryResponse> list = new List<IntentionContractQryResponse>();
            string stockAccount = await GetStockAccount("1");
            Reply<IntentionContractQryResponse> resp = await QueryIntentionContract(stockAccount);
            if (!resp.HasError)
            {
                list.AddRange(resp.Result);
            }
            if (!IsIPTS)
            {
                stockAccount = await GetStockAccount("3");
                resp = await QueryIntentionContract(stockAccount);
                if (!resp.HasError)
                {
                    list.AddRange(resp.Result);
                }
            }
            IntentionContractInfos = new ObservableCollection<IntentionContractQryResponse>(list);
            return resp;
        }


        /// <summary>
        /// 查询证券信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionCodeInfos()
        {
            if (!string.IsNullOrEmpty(LogText))
            {
                return new Reply(-1, LogText);
            }
            // On error IntentionCodeInfos keeps its previous list and the failing reply is
            // returned.
            var result = await GetIntentionCodeInfo();
            if (!result.HasError)
            {
                IntentionCodeInfos = new List<IntentionCodeInfoGetResponse>(result.Result);
            }
            return result;
        }

        /// <summary>
        /// 查询证券费率信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionCodeRateInfos()
        {
            if (!string.IsNullOrEmpty(LogText))
            {
                return new Reply(-1, LogText);
            }
            // Same pattern for rates: the list is replaced only when the query succeeds.
            var result = await GetIntentionCodeRate();
            if (!result.HasError)
            {
                IntentionCodeRateInfos = new List<IntentionCodeRateGetResponse>(result.Result);
            }
            return result;
        }

        /// <summary>
        /// 查询汇率信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionExchangeRateInfos()
        {
            if (!string.IsNullOrEmpty(LogText))
            {
                return new Reply(-1, LogText);
            }
            var result = await GetIntentionExchangeRate();
            if (!result.HasError)
            {
                IntentionExchangeRateInfos = new List<IntentionExchangeRateGetResponse>(result.Result);
            }
            return result;
        }


        /// <summary>
        /// 刷可出借证券信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshIntentionLendCodeInfos()
        {
            if (!string.IsNullOrEmpty(LogText))
            {
                return new Reply(-1, LogText);
            }
            var result = await QueryIntentionLendCode();
            if (!result.HasError)
            {
                // Replaced only on success, so a failed query leaves the previous lend-code list
                // in place.
                IntentionLendCodeInfos = new ObservableCollection<IntentionLendCodeQryResponse>(result.Result);
            }
            return result;
        }

        /// <summary>
        /// 获取证券账户
        /// </summary>
        /// <param name="exchangeType">交易所类型</param>
        /// <returns>证券账户</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<string> GetStockAccount(string exchangeType)
        {
            try
            {
                // The catch only rethrows, so a failed account lookup reaches the caller of the
                // refresh method unchanged.
                return await CreUser.TradeData.GetStockAccountInfo(exchangeType);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取席位代码
        /// </summary>
        /// <param name="exchangeType">交易所类型</param>
        /// <returns>席位代码</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<string> GetSeatNo(string exchangeType)
        {
            try
            {
                // Same pattern as GetStockAccount, reading the seat number for the exchange type
                // instead.
                return await CreUser.TradeData.GetStockAccountSeatNo(exchangeType);
            }
            catch
            {
                throw;
            }
        }
    }
}
