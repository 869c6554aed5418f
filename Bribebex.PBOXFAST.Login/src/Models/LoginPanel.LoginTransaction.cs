/*
 * Builds the organization and account prefix for trade requests, and runs the login panel's
 * startup steps before a login. GetOrgAcctInfo returns a tuple of success flag, formatted text and
 * failure message. It queries branch data only when no section number is set. LoginTransaction
 * does theme, quote, trade style, remembered-user, agreement, DPI and update setup when IsFirst is
 * set, and otherwise only reloads the auto-login flag. It then initializes terminal authorization,
 * marks the panel idle, and on re-login awaits Login.
 */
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
            // Without a section number, the branch is looked up by passing the operator number as
            // the fund account.
            if (string.IsNullOrEmpty(SectionNo))
            {
                var qry = new PTradeApi();
                var qryBranchRequest = new QueryBranchInfoRequest() { FundAccount = OperatorNo };
                var result = await qry.QueryBranchInfo(qryBranchRequest);
                // A failed query returns false with a message and leaves the panel's state
                // unchanged.
                if (result.HasError)
                {
                    return Tuple.Create(false, "", EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10490));
                }

                // Branches are filtered by asset property; results with properties '0', '0', '1'
                // and assetProp '0' leave two entries, which takes the section-selection path.
                var branchList = result.Result.Where(bi => bi.AssetProp == assetProp).ToList();
                if (branchList.Count > 1)
                {
                    // The section list is built from the whole unfiltered result. The section
                    // selector is then shown and false is returned. Once a section is chosen and
                    // SectionNo is set, a later call takes the else path and skips the query.
                    LoadSectionInfo(result.Result);

                    IShowSectionNo = true;

                    return Tuple.Create(false, "", EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10532));
                }
                else if (branchList.Count == 0)
                {
                    return Tuple.Create(false, "", EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10594));
                }
                else
                {
                    // Exactly one branch matched here, so branchInfo is not null; the
                    // null-conditionals only guard the format call.
                    var branchInfo = branchList.FirstOrDefault();

                    orgAcctInfo = string.Format(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10644), branchInfo?.Orgid, branchInfo?.BranchNo, this.OperatorNo);
                }
            }
            else
            {
                // With a section number already set, no query is made; only section and operator
                // number are formatted.
                orgAcctInfo = string.Format(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10666), this.SectionNo, this.OperatorNo);
            }

            // On success the message item is empty.
            return Tuple.Create(true, orgAcctInfo, "");
        }

        /// <summary>
        /// 登录交易请求
        /// </summary>
        /// <param name="isShowMac2">是否显示设置线路的窗口</param>
        /// <returns></returns>
        public async void LoginTransaction(bool isShowMac2 = false)
        {
            // Cloud station selection runs before any of the setup below.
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
                // A saved trade style key is used only if it still matches an entry in
                // TradeStyles. Otherwise the first entry is used, so TradeStyles must not be
                // empty.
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
                        this.TradeStyle = TradeStyles[0];
                    }

                }
                else
                {
                    this.TradeStyle = TradeStyles[0];
                }

                // On re-login the current operator number is kept and not replaced by the
                // remembered user.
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
                            // Enum.Parse throws if the stored node type text is not a NodeType
                            // name. For a broker move user, SectionNo is the two stored attributes
                            // joined end to end.
                            if ((NodeType)Enum.Parse(typeof(NodeType), lastUser.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(9694))) == NodeType.BrokerMoveUser)
                            {
                                this.SectionNo = lastUser.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(6798)) + lastUser.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(6816));
                            }
                        }
                       

                        this.OperatorNo = lastUser.Value;
                        // The user is already known, so focus goes straight to the password.
                        this.Focus(() => this.Password);
                    }
                }

                this.IsCheckedPrivacyAgreement = this.StartOemAgreement();

                // Because of short-circuit evaluation, the confirmation only appears when the DPI
                // warning applies.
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
                this.IsAutoLogin = SettingService.Read<bool>(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(7446)); //自动登录
            }

            //初始化认证授权码
            TerminalAuthService.Init();

            // The panel becomes idle only after authorization init, before any re-login starts.
            this.IsIdle = true;

            // As an async void method, callers cannot await this login or catch its exceptions.
            if (this.IsReLogin) //重新登录
            {
                await this.Login();
            }
                
        }

        #endregion

        #region 私有方法

        #endregion
    }
}
