/*
 * Backs the older strategy mall menu page, which hosts a single trade plugin resolved from the IoC
 * container. The plugin is resolved immediately when the quant platform context is already logged
 * in. Otherwise the page shows a login prompt, waits for a non-backtest login message and starts
 * an automatic login with the current account.
 */
using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Menu.StrategyMall.ViewModels {
    public class StrategyMallViewModel : Plugin {

        public StrategyMallViewModel() {
            if (!Global.QuantizationContext.IsLogin) {
                this.IsLogin = false;
                this.PromptMsg = "请先登录米筐量化平台账号！";

                // Registered before AutoLogin so that the outcome of that attempt is handled;
                // success clears the prompt and resolves the plugin, and failure shows the
                // message.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Subscribe((e) => {
                    if (e.IsBackTest) return;
                    if (e.IsLogin) {
                        IsLogin = true;
                        PromptMsg = string.Empty;
                        this.QueryPluginOfType();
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

        public IPlugin StrategyMallPlugin {
            get { return GetValue(() => StrategyMallPlugin); }
            set { SetValue(() => StrategyMallPlugin, value); }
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
                // In backtest run mode StrategyMallPlugin is left unset, so the page hosts no
                // trade plugin.
                if (this.Global.RunMode != RunMode.BackTest) {
                    StrategyMallPlugin = IoC.Get<IPlugin>("StrategyMallTradeViewModel");
                }

            } catch (Exception e) {
                LogHelper.LogException(e);
            }
        }
    }
}
