/*
 * Base class for a trading user. It holds the account and session fields that the trade API calls
 * use, and keeps the session alive in two ways. First, a timer-driven challenge exchange re-runs
 * Challenge partway through each period the server grants. Second, a reconnect handler, subscribed
 * in the constructor, clears batch state, retries ReLogin and then ReQuery. Derived classes supply
 * TradeApi, NeedChallenge and the login and query overrides that these paths call.
 */
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 用户抽象类
    /// </summary>
    public abstract partial class User : BindableBase, IUser
    {
        /// <summary>
        /// 最后一次挑战码
        /// </summary>
        private int _challengeCode;

        /// <summary>
        /// 挑战计时器
        /// </summary>
        private System.Timers.Timer _challengeTimer;

        /// <summary>
        /// 重连中
        /// </summary>
        private bool _reconnecting;

        /// <summary>
        /// 重连锁
        /// </summary>
        private readonly object _reconnectLock = new object();

        /// <summary>
        /// Challenge calls this, so a derived class must set it before the first challenge runs.
        /// </summary>
        protected ITradeApi TradeApi { get; set; }

        /// <summary>
        /// 是否需要挑战函数
        /// </summary>
        protected virtual bool NeedChallenge => false;

        public IDictionary<string, UserMenu> UserMenus { get; set; }

        public char OpEntrustWay { get; set; }

        public string OpStationFormat { get; set; }

        public string OpStation { get; set; }

        public int BranchNo { get; set; }

        public int InitDate { get; set; }

        public int LastDate { get; set; }

        public string ClientId { get; set; }

        public string ClientName { get; set; }

        public string ClientRights { get; set; }

        public string FundAccount { get; set; }

        public string Password { get; set; }

        public string UserToken { get; set; }

        public char AssetProp { get; set; }

        public int SysnodeId { get; set; }

        public NodeType NodeType { get; set; }

        public string BrokerId { get; set; }

        public string ClientGuid { get; set; }

        public string ClientInfo { get; set; }

        public string ClientIP { get; set; }

        public string ClientMAC { get; set; }

        public string DiskSerial { get; set; }

        public int QueryRequestNum { get; set; }

        public string AccountCode { get; set; }

        public string AssetNo { get; set; }

        public string IsEncode { get; set; }

        public string SysVersionNo { get; set; }

        public bool IsWeakPwdCheck { get; set; }

        public char ProfFlag { get; set; }

        public char OrganFlag { get; set; }

        public int CorpEndDate { get; set; }

        public int CorpRiskLevel { get; set; }

        public bool IsTwoHub { get; set; }

        public int ParttionId { get; set; }

        public string QuantServerId { get; set; }

        public string SecurityInfo { get; set; }

        public string ClientVersion { get; set; }

        public string ClientMD5 { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public User()
        {
            // 全局UserMenus-初始化
            this.UserMenus = new Dictionary<string, UserMenu>();

            {
                // The timer starts disabled, so it does nothing until a successful Challenge reply
                // gives it an interval and enables it.
                this._challengeTimer = new System.Timers.Timer();
                this._challengeTimer.Elapsed += this.Challenge_UserCountChanged;
            }

            {
                // If no aggregator is registered, no subscription is made and reconnect messages
                // never reach this user.
                IEventAggregator eventAggregator = IoC.Get<IEventAggregator>();
                if (eventAggregator != null)
                {
                    // Handlers run on a background thread, which is why User_ConnectionChanged can
                    // block with Thread.Sleep and guards against running twice at once.
                    eventAggregator.GetEvent<PubSubEvent<ReconnectMessage>>().Subscribe(
                        this.User_ConnectionChanged,
                        null,
                        ThreadOption.BackgroundThread
                    );
                }
            }

            // A user's query request count comes from the stored settings rather than from login.
            this.QueryRequestNum = SettingService.Read<int>("QueryRequestNum");
            this.IsEncode = "N";
        }

        /// <summary>
        /// 计算干扰字段
        /// </summary>
        /// <param name="index"></param>
        /// <param name="challengeCode"></param>
        /// <returns></returns>
        private int CalcCode(int index, int challengeCode)
        {
            int iRet = 0;
            // Any index other than 1, 2 or 3 leaves iRet at 0. For example, index 1 with code 100
            // gives floor(ln(100)^3 * sqrt(100)) = floor(97.66 * 10) = 976.
            switch (index)
            {
                case 1:
                    iRet = (int)Math.Floor(Math.Pow(Math.Log(challengeCode), 3) * Math.Sqrt(challengeCode));
                    break;

                case 2:
                    iRet = (int)Math.Floor(Math.Pow(Math.Log(challengeCode, 2), 3) * Math.Pow(challengeCode, 1.0 / 3));
                    break;

                case 3:
                    // The bitwise OR applies to the already-truncated product, merging its bits
                    // with the raw challenge code.
                    iRet = (int)Math.Floor(Math.Sqrt(challengeCode) * Math.Pow(challengeCode, 1.0 / 3)) | challengeCode;
                    break;
            }

            // Keeps at most six decimal digits. C# % keeps the sign of the left operand, so a
            // negative iRet stays negative.
            return iRet % 1000000;
        }

        /// <summary>
        /// 重登陆
        /// </summary>
        /// <returns></returns>
        protected virtual async  Task<Reply> ReLogin()
        {
            // The base version does no login; it only yields once and returns a default Reply for
            // overrides to replace.
            Reply reply = new Reply();
            await Task.Delay(1);
            return reply;
        }

        /// <summary>
        /// 断线重查
        /// </summary>
        protected virtual void ReQuery()
        {
        }

        /// <summary>
        /// 断线清除
        /// </summary>
        protected virtual void ClearBatchModels()
        {
        }


        /// <summary>
        /// 挑战
        /// </summary>
        /// <param name="first"></param>
        public virtual async void Challenge(bool first = false)
        {
            bool xcEnabled = SettingService.Read<bool>("XCEnabled");
            // The challenge runs only when the callback is not in XC mode, the XCEnabled setting
            // is on and the subclass opts in through NeedChallenge.
            if (!UfxCallback.IsXCMode && xcEnabled && this.NeedChallenge)
            {
                // The first request answers with 0. Each later one sends back the code computed
                // from the previous reply.
                ChallengeRequest request = new ChallengeRequest(this)
                {
                    ChallengeCodeResult = first ? 0 : this._challengeCode
                };

                Reply<ChallengeResponse> reply = await this.TradeApi.Challenge(request);
                if (!reply.HasError)
                {
                    // The computed answer is stored here and sent with the next request.
                    this._challengeCode = this.CalcCode(
                        reply.Response.AlgoIndex,
                        reply.Response.ChallengeCode
                    );
                    // Fires at half the granted minutes. For example, ChallengeTimes 10 gives 10 *
                    // 60 / 2 * 1000 = 300000 ms, so the next challenge comes after five minutes.
                    this._challengeTimer.Interval = reply.Response.ChallengeTimes * 60 / 2 * 1000;
                    this._challengeTimer.Enabled = true;
                }
                else if (reply.ErrorNo == -999)
                {
                    // Only error -999 is shown to the user. On any error the timer is not
                    // re-enabled, so periodic challenges stop until Challenge is called again.
                    Notification.Warn(reply.ErrorInfo);
                }
            }
        }

        /// <summary>
        /// 挑战计时到期
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Challenge_UserCountChanged(object sender, ElapsedEventArgs e)
        {
            // The timer is disabled before re-challenging so that it cannot fire again while the
            // async request is pending; the success branch turns it back on.
            this._challengeTimer.Enabled = false;
            this.Challenge();
        }

        /// <summary>
        /// 重连时
        /// </summary>
        /// <param name="message"></param>
        private async void User_ConnectionChanged(ReconnectMessage message)
        {
            // The flag is checked and set under a lock, so only one of several messages arriving
            // together on background threads can pass.
            bool acquired;
            lock (this._reconnectLock)
            {
                acquired = !this._reconnecting;
                this._reconnecting = true;
            }
            if (acquired)
            {
                bool success = false;

                // Batch state is cleared before any login attempt, whether or not the reconnect
                // later succeeds.
                this.ClearBatchModels();

                for (int i = 0; i < 3; ++i)
                {
                    // Each attempt waits five seconds first, so three failures hold this
                    // background thread for at least fifteen seconds plus login time.
                    Thread.Sleep(5000);

                    Reply reply = await this.ReLogin();
                    success = !reply.HasError;
                    if (success)
                        break;
                }

                // Queries are re-run only if a login succeeded; each failed login has already told
                // the user.
                if (success)
                    this.ReQuery();

                // The flag is cleared after all attempts, so a message that arrived during the
                // retries was dropped, while later messages start a new reconnect.
                this._reconnecting = false;
            }
        }

        /// <summary>
        /// This and the next two methods are empty hooks for derived users to override.
        /// </summary>
        public virtual void LoadData()
        {
        }

        public virtual void SaveData()
        {
        }

        public virtual void Logout()
        {
        }
    }
}
