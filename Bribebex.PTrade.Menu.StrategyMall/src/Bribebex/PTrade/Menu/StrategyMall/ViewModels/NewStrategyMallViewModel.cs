/*
 * Backs the strategy mall menu page by resolving up to three child plugins by name from the IoC
 * container, but only after the quant platform login has succeeded. If the login context is
 * already logged in, the plugins are resolved at once. Otherwise the page shows a login prompt,
 * subscribes to login messages and starts an automatic login with the current user's fund account
 * and password. The expert-advisor plugin is resolved only when the IsShowExpertAdvisor setting is
 * true. Nothing is resolved in backtest run mode.
 */
using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Menu.StrategyMall.ViewModels {
    public class NewStrategyMallViewModel : Plugin {
        public NewStrategyMallViewModel() {
            // Read before any QueryPluginOfType call, because that method checks this flag to
            // decide whether to resolve the expert-advisor plugin.
            IsShowExpertAdvisor = SettingService.Read<bool>("IsShowExpertAdvisor");
            if (!Global.QuantizationContext.IsLogin) {
                this.IsLogin = false;
                this.PromptMsg = "请先登录米筐量化平台账号！";

                // Subscribed before AutoLogin starts, so a login result published for that attempt
                // reaches this handler; backtest login messages are ignored.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Subscribe((e) => {
                    if (e.IsBackTest) return;
                    if (e.IsLogin) {
                        IsLogin = true;
                        PromptMsg = string.Empty;
                        QueryPluginOfType();
                    } else {
                        // A failed login leaves the plugins unresolved and appends an instruction
                        // to restart the client before logging in again.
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
        public bool IsShowExpertAdvisor {
            get { return GetValue(() => IsShowExpertAdvisor); }
            set { SetValue(() => IsShowExpertAdvisor, value); }
        }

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

        public IPlugin ExpertAdvisorQueryPlugin {
            get { return GetValue(() => ExpertAdvisorQueryPlugin); }
            set { SetValue(() => ExpertAdvisorQueryPlugin, value); }
        }
        

        public IPlugin MyStrategyMallOrderQueryPlugin {
            get { return GetValue(() => MyStrategyMallOrderQueryPlugin); }
            set { SetValue(() => MyStrategyMallOrderQueryPlugin, value); }
        }
        #endregion

        private void QueryPluginOfType() {
            try {
                if (this.Global.RunMode != RunMode.BackTest) {
                    //策略市场
                    StrategyMallPlugin = IoC.Get<IPlugin>("StrategyMallTradeViewModel");
                    //专家顾问
                    if (IsShowExpertAdvisor) {
                        ExpertAdvisorQueryPlugin = IoC.Get<IPlugin>("PTrade.Menu.StrategyMall.ExpertAdvisorQueryPlugin");
                    }
                    //我购买的策略
                    MyStrategyMallOrderQueryPlugin = IoC.Get<IPlugin>("QueryMyStrategyMallOrderViewModel");
                }
            } catch (Exception e) {
                // Steps already done are not rolled back: if StrategyMallPlugin resolves and the
                // expert-advisor lookup then throws, MyStrategyMallOrderQueryPlugin stays unset.
                LogHelper.LogException(e);
            }
        }


    }
}
