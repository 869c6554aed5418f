/*
 * Represents a futures trading account on top of the shared User base, keeping the session values
 * returned by login and the client identification fields sent to the broker. LoadData picks a
 * trade data implementation from the runtime type of Api, and the timed ReQuery then drives that
 * object's queries. For a CTPApi, each Connected event logs in again and refreshes the session
 * values. Logout records a login log entry through the API. LoadData must run before ReQuery,
 * because TradeData stays null until then.
 */
using System;
using TORREBEX.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class FutuUser : User
    {
        /// <summary>
        /// API
        /// </summary>
        public new IFutuApi Api
        {
            // The explicit cast throws InvalidCastException when the underlying TradeApi is set
            // but does not implement IFutuApi.
            get => (IFutuApi)TradeApi;
            set => TradeApi = value;
        }

        /// <summary>
        /// For a CTPApi, this value and the two below are replaced after each successful relogin on
        /// reconnect.
        /// </summary>
        public int FrontId { get; set; }

        public int SessionId { get; set; }

        public string MaxOrderRef { get; set; }

        public bool RequireConfirmSettlement { get; set; }

        public FutuTradeData TradeData { get; private set; }

        /// <summary>
        /// 登录站点(开户集中交易,支持竞彩竞足网站)
        /// (可选) PC, Android_Phone, PC_Web, H5, IOS_Phone, Android_Pad, IOS_Pad, Mpc（微信）
        /// </summary>
        public string LoginStation { get; set; }

        /// <summary>
        /// 客户端操作系统类型(建议PC应用使用非加密方式采集) linux/unix windows macos android ios (建议PC应用使用非加密方式采集)
        /// </summary>
        public string ClientOsType { get; set; }

        /// <summary>
        /// 客户端硬盘等计算机设备信息加密字符串，linux是sn，win是CPUID + 硬盘序列号，安卓：序列号加IMSI，IOS：设备id加序列号加IMSI
        /// </summary>
        public string ClientCompName { get; set; }

        /// <summary>
        /// 终端版本号，包含系统名称
        /// </summary>
        public string TerminalVersion { get; set; }

        /// <summary>
        /// 客户端相关系统信息，格式由对应期货贸易商统一制定，登记终端识别码。json格式字符串。
        /// </summary>
        public string AppSysInfo { get; set; }

        /// <summary>
        /// 应用系统信息完整性，Y：完整；N：不完整
        /// </summary>
        public string AppSysInfoIntegrity { get; set; }

        /// <summary>
        /// 客户端应用软件异常标识，Y：异常；N：未见异常。
        /// </summary>
        public char AppAbnormalType { get; set; }

        /// <summary>
        /// 终端软件包名
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// 柜台标识
        /// </summary>
        public string FutureCounterType { get; set; }

        public override void LoadData()
        {
            // CTPApi is tested first; any API that is neither CTPApi nor FutuPTradeApi falls
            // through to the UFT data implementation.
            if (Api is CTPApi)
            {
                (Api as CTPApi).Connected += FutuUser_Connected;
                TradeData = new FutuTradeData(this);
            }
            else if (Api is FutuPTradeApi)
            {
                TradeData = new FutuPTradeData(this);
            }
            else
            {
                TradeData = new FutuUFTTradeData(this);
            }
            // Initialisation runs on whichever implementation was chosen above.
            TradeData.InitData();
        }

        #region 事件方法
        /// <summary>
        /// Runs on every Connected event and logs in again with the stored broker, account and
        /// password; as an async void handler it reports failures rather than throwing them to the
        /// caller.
        /// </summary>
        private async void FutuUser_Connected()
        {
            Reply<FutuLoginResponse> reply = await (Api as CTPApi).Relogin(new FutuLoginRequest
            {
                BrokerId = this.BrokerId,
                FundAccount = this.FundAccount,
                Password = this.Password,
            });
            if (reply.HasError)
            {
                // Message template 1108 is filled with the error text, then shown to the user and
                // written to the log.
                string msg = string.Format(MessageCenter.Get("1108"), reply.ErrorInfo);
                Notification.Error(msg);
                UcfContext.LogError(msg);
            }
            else
            {
                // On success the session identifiers from the new login overwrite the previous
                // ones.
                FutuLoginResponse rsp = reply.Response;
                FrontId = rsp.FrontId;
                SessionId = rsp.SessionId;
                MaxOrderRef = rsp.MaxOrderRef;
            }
        }
        #endregion

        /// <summary>
        /// 定时重新查询
        /// </summary>
        protected async override void ReQuery()
        {
            // Each query awaits the previous one, so they run one after another starting with the
            // balance, never in parallel.
            await TradeData.QueryBalanceInfo();//查账户资金
            await TradeData.QueryContractCode();//查合约
            await TradeData.QueryDealInfo();//查询成交
            await TradeData.QueryEntrustInfo();//查委托
            await TradeData.QueryHoldInfo();//查询持仓
        }

        public async override void Logout()
        {
            // The logout entry reuses the same client identification fields that are set on this
            // user.
            FutuLoginLogInsertRequest reqq = new FutuLoginLogInsertRequest(this)
            {
                LoginStation = LoginStation,
                ClientOsType = ClientOsType,
                ClientCompName = ClientCompName,
                ClientIP = ClientIP,
                ClientMAC = ClientMAC,
                TerminalVersion = TerminalVersion,
                LoginType = 'O',
            };
            Reply<FutuLoginLogInsertResponse> req = await Api.FutuLoginLogInsert(reqq);
            if (req.HasError)
            {
                // A failed insert is only logged with message 1140; Logout does not retry or
                // throw.
                UcfContext.LogError(req.ErrorInfo, MessageCenter.Get("1140"));
            }
        }
    }
}
