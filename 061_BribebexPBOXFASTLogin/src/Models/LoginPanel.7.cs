using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Quotes;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Adapter.Quote;
using TORREBEX.Tools;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.License;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using DevExpress.Xpf.Core;
using TORREBEX.WPF.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Login.Models
{
    /// <summary>
    /// 登录面板viewmodel
    /// </summary>
    public partial class LoginPanel : Plugin, IBoot
    {
        #region 方法
        /// <summary>
        /// 组织交易请求中的机构序列号
        /// </summary>
        /// <param name="assetProp"></param>
        /// <returns></returns>
        public async Task<System.Tuple<bool, string, string>> GetOrgAcctInfo(char assetProp)
        {
            string orgAcctInfo = "";
            // A SectionNo that is already set, whether typed or restored from the last user, skips
            // the branch query and builds the info from SectionNo and OperatorNo.
            if (string.IsNullOrEmpty(SectionNo))
            {
                var qry = new PTradeApi();
                var qryBranchRequest = new QueryBranchInfoRequest() { FundAccount = OperatorNo };
                var result = await qry.QueryBranchInfo(qryBranchRequest);
                if (result.HasError)
                {
                    // Each failure returns (false, empty info, message). Callers read Item1 before
                    // using Item2.
                    return Tuple.Create(false, "", EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10490));
                }

                // The asset property char is compared as a string, so '1' matches a branch whose
                // AssetProp is "1".
                var branchList = result.Result.Where(bi => bi.AssetProp == (assetProp).ToString()).ToList();
                // More than one matching branch means the user must pick a section. The full query
                // result is bound, not only the filtered matches. The section selector is shown
                // and the call returns false so the login stops here.
                if (branchList.Count > 1)
                {
                    BindNode(result.Result);

                    IShowSectionNo = true;

                    return Tuple.Create(false, "", EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10532));
                }
                else if (branchList.Count == 0)
                {
                    return Tuple.Create(false, "", EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10594));
                }
                else
                {
                    var branchInfo = branchList.FirstOrDefault();

                    // Exactly one branch matched here, so branchInfo is not null.
                    orgAcctInfo = string.Format(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10644), branchInfo?.Orgid, branchInfo?.BranchNo, this.OperatorNo);
                }
            }
            else
            {
                orgAcctInfo = string.Format(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10666), this.SectionNo, this.OperatorNo);
            }

            return Tuple.Create(true, orgAcctInfo, "");
        }

        /// <summary>
        /// 登录交易请求
        /// </summary>
        /// <param name="isShowMac2">是否显示设置线路的窗口</param>
        /// <returns></returns>
        public async void LoginTransaction(bool isShowMac2 = false)
        {
            if (this.IsCloudUnityMode)
            {
                //云统一模式下弹出选择云节点窗口
                LoginCloudStation();
            }
            
            if (IsFirst)
            {
                this.InitUIStyle();

                QuoteInitializer.Initialize();
                
                Version = AppEnvironment.AppVersion; //取发布程序的版本
                if (Global.UserConfig.HasItem(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10348)))
                {
                    var tradeStyleKey = Global.UserConfig.GetItem(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10348)).Value;
                    //验证这个通道是否存在
                    var configItem = TradeStyles.FirstOrDefault(t => t.Key == tradeStyleKey);
                    if (configItem != null)
                    {
                        this.TradeStyle = configItem;
                    }
                    else
                    {
                        // The saved channel key no longer matches any configured channel, so the
                        // first one is used. This requires TradeStyles to be non-empty.
                        this.TradeStyle = TradeStyles[0];
                    }

                }
                else
                {
                    this.TradeStyle = TradeStyles[0];
                }

                // On a re-login the account fields already on the panel are kept and not
                // overwritten from the saved user.
                if (!IsReLogin)
                {
                    //获取上一个记录的用户
                    var lastUser = Global.UserConfig.GetItem(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(6492));
                    if (lastUser == null)
                    {
                        this.OperatorNo = string.Empty;
                        this.Focus(() => this.OperatorNo);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(lastUser.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(9694))))
                        {
                            // Enum.Parse throws if the stored attribute is not a NodeType member
                            // name.
                            if ((NodeType)Enum.Parse(typeof(NodeType), lastUser.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(9694))) == NodeType.ACCOUNT_NODE)
                            {
                                // A section number is restored only for account nodes. It is the
                                // two stored attributes joined with no separator. Once set,
                                // GetOrgAcctInfo skips the branch query.
                                this.SectionNo = lastUser.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(6798)) + lastUser.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(6816));
                            }
                        }
                       

                        this.OperatorNo = lastUser.Value;
                        this.Focus(() => this.Password);
                    }
                }

                this.IsCheckedPrivacyAgreement = this.StartOemAgreement();

                if (this.IsShowDpiWarn()
                    && MessageBox.Confirm(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10724), EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10790)) == MessageBoxResult.Yes)
                {
                    this.ShowDpiSettingWindow(false);
                }

                //自动更新
                AutoUpdateService();
            }
            else
            {
                // After the first run only the auto-login setting is refreshed. UI style, quote
                // setup, channel and update check run only once.
                this.IsAutoLogin = SettingService.Read<bool>(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(7446)); //自动登录
            }

            //初始化认证授权码
            TerminalAuthService.Init();

            this.IsIdle = true;

            if (this.IsReLogin) //重新登录
            {
                // A re-login submits straight away. IsIdle is set first so the submit runs in the
                // idle state.
                await this.DoSubmit();
            }
                
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 连接行情服务器
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> ConnectQuote()
        {
            this.quoteReply = new Reply();
            this.Message = EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11208);
            this.quoteSettingEnabled = ConfigHelper.Read<bool>(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(4000), EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(4018), true, false);

            var l1QuoteStations = this.GetL1QuoteStations();
            // With no level-1 stations there is nothing to connect to, so the login fails. Level-2
            // is optional.
            if (l1QuoteStations == null)
            {
                this.quoteReply = new Reply(-1, EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11232));
                return this.quoteReply;
            }

            var l2QuoteStation = this.GetL2QuoteStation();
            if (l2QuoteStation != null)
            {
                var serverInfo = new ServerInfo()
                {
                    Name = l2QuoteStation.Name,
                    IP = l2QuoteStation.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(3466)),
                    Port = ushort.Parse(l2QuoteStation.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(3484)))
                };
                QuaberixContext.QuoteAdapter.ServerTest(ref serverInfo, null);
                if (!serverInfo.IsConnected)
                {
                    // An unreachable level-2 server lets the user either stop the login (No) or
                    // continue with level-1 only.
                    if (MessageBox.Confirm(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11264), EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(4376)) == MessageBoxResult.No)
                    {
                        this.quoteReply = new Reply(-1, EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(7376));
                        return this.quoteReply;
                    }

                    // A null station tells SetQuoteServers to skip level-2.
                    l2QuoteStation = null;
                }
            }

            // This runs on a worker thread because WaitOne blocks until quoteConnectedEvent is
            // signalled. If the event is never set, the task never completes.
            return await Task.Run(() =>
            {
                this.Message = EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10876);
                try
                {
                    var config = AdapterConfig.Load(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(3858));
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10904), DateTime.Now);
                    this.SetQuoteServers(config, l1QuoteStations, l2QuoteStation);
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10988), DateTime.Now);
                    QuaberixContext.QuoteAdapter.Init(config);
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11050), DateTime.Now);
                    QuaberixContext.QuoteAdapter.Connect(10);
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11104), DateTime.Now);
                    this.quoteConnectedEvent.WaitOne();
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11154), DateTime.Now);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, null);
                    // Any exception from config load, init or connect is logged and turned into a
                    // -1 reply. It does not propagate.
                    this.quoteReply = new Reply(-1, EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(7338));
                }

                // The reply returned is whatever quoteReply holds once the wait ends, starting
                // from the empty Reply set at the top.
                return this.quoteReply;
            });
        }

        /// <summary>
        /// 在后台线程执行
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> RunWorkAsync()
        {
            // DoWork is moved off the calling thread so the UI stays responsive.
            return await Task.Run(() => this.DoWork());
        }

        #endregion
    }
}
