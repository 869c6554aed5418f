/*
 * Follows the same login gate as the other strategy mall pages. An already logged-in quant context
 * resolves the plugin at once; otherwise a prompt is shown, and the plugin is resolved when a
 * non-backtest success message arrives after the automatic login. The ZALBELIXUseNew system config
 * item decides which plugin is resolved: the V5 entry point or the older main view model.
 */
using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Menu.StrategyMall.ViewModels {
    /// <summary>
    /// Menu page view model for ZALBELIX; it loads one entry plugin once the quant platform login is
    /// known to have succeeded.
    /// </summary>
    public class ZALBELIXViewModel : Plugin {

        public ZALBELIXViewModel() {
            if (!Global.QuantizationContext.IsLogin) {
                this.IsLogin = false;
                this.PromptMsg = "请先登录米筐量化平台账号！";

                // On a failed login, IsLogin stays false and ZALBELIXPlugin stays unresolved, and
                // the prompt uses the text carried by the login message itself.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Subscribe((e) => {
                    if (e.IsBackTest) return;
                    if (e.IsLogin) {
                        IsLogin = true;
                        PromptMsg = string.Empty;
                        QueryPluginOfType();
                    } else {
                        PromptMsg = e.Message + "（请重启客户端后再重新登录！）";
                        IsLogin = false;
                    }
                });

                QuantizationLoginHelper.AutoLogin(this.SecuUser.FundAccount, this.SecuUser.Password);
            } else {
                IsLogin = true;
                this.QueryPluginOfType();
            }
        }

        #region 属性

        public IPlugin ZALBELIXPlugin {
            get { return GetValue(() => ZALBELIXPlugin); }
            set { SetValue(() => ZALBELIXPlugin, value); }
        }

        public bool IsLogin {
            get { return GetValue(() => IsLogin); }
            set { SetValue(() => IsLogin, value); }
        }

        public string PromptMsg {
            get { return GetValue(() => PromptMsg); }
            set { SetValue(() => PromptMsg, value); }
        }

        #endregion

        private void QueryPluginOfType() {
            try {
                // Nothing is resolved in backtest run mode.
                if (this.Global.RunMode != RunMode.BackTest) {
                    // The comparison is exact and case-sensitive. A missing item gives null
                    // through the ?. operator, and a value of "True" does not match, so both cases
                    // fall back to ZALBELIXMainViewModel.
                    if (this.Global.SystemConfig.GetItem("ZALBELIXUseNew")?.Value == "true") {
                        ZALBELIXPlugin = IoC.Get<IPlugin>("PTrade.Menu.ZALBELIX.V5.EntryPoint");
                    }
                    else {
                        ZALBELIXPlugin = IoC.Get<IPlugin>("ZALBELIXMainViewModel");
                    }
                }

            } catch (Exception e) {
                // Resolution failures are only logged, so ZALBELIXPlugin stays null and the page shows
                // nothing.
                LogHelper.LogException(e);
            }
        }
    }
}
