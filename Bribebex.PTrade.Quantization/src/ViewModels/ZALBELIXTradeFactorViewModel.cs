/*
 * Turns a two-element string parameter into parameter arrays for a buy wizard and a sell wizard
 * factor plugin. The constructor fetches both wizard plugins. UpdateParam builds two 18-slot
 * templates that differ only at indices 8 and 15. It fills slots 5, 6 and either 10 or 11 from
 * whichever input is non-empty, then forwards each array to its own plugin.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 成交因子
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ZALBELIXTradeFactorViewModel", typeof(IPlugin))]
    public class ZALBELIXTradeFactorViewModel : Plugin
    {
        public ZALBELIXTradeFactorViewModel()
        {
            BuyWizardFactorPlugin = IoC.Get<IPlugin>("ZALBELIXWizardFactorViewModel");
            SellWizardFactorPlugin = IoC.Get<IPlugin>("ZALBELIXWizardFactorViewModel");
        }

        public override void OnOpened()
        {
        }

        /// <summary>
        /// Only a string array of exactly two elements is handled; an array of any other length is
        /// ignored. Input that is not a string array makes `as` yield null, so datas.Length throws.
        /// </summary>
        public override void UpdateParam(object param)
        {
            string[] datas = param as string[];
            if (datas.Length == 2)
            {
                string[] buyParam = new string[] { "策略", "买入因子", "指标分类", "初始条件", "策略", "买入因子", "指标分类", "交易指令", "均线", "", "", "", "策略", "触发条件", "触发比较", "均线", "", "" };
                string[] sellparam = new string[] { "策略", "买入因子", "指标分类", "初始条件", "策略", "买入因子", "指标分类", "交易指令", "持仓数", "", "", "", "策略", "触发条件", "触发比较", "持仓数", "", "" };
                // The first element wins: if both are non-empty, only datas[0] is used, going into
                // slot 10 with "强弱因子". datas[1] goes into slot 11 with "收盘价" only when datas[0] is
                // empty. For example, {"", "5"} gives buyParam[5] = "收盘价" and buyParam[11] = "5".
                // If both are empty, the templates are sent unchanged.
                if (datas[0] != "")
                {
                    buyParam[5] = "强弱因子"; buyParam[6] = "BIAS"; buyParam[10] = datas[0];
                    sellparam[5] = "强弱因子"; sellparam[6] = "BIAS"; sellparam[10] = datas[0];
                }
                else if (datas[1] != "")
                {
                    buyParam[5] = "收盘价"; buyParam[6] = "BIAS"; buyParam[11] = datas[1];
                    sellparam[5] = "收盘价"; sellparam[6] = "BIAS"; sellparam[11] = datas[1];
                }
                BuyWizardFactorPlugin.UpdateParam(buyParam);
                SellWizardFactorPlugin.UpdateParam(sellparam);
            }
        }

        /// <summary>
        /// 买入向导
        /// </summary>
        public IPlugin BuyWizardFactorPlugin
        {
            get { return GetValue(() => BuyWizardFactorPlugin); }
            set { SetValue(() => BuyWizardFactorPlugin, value); }
        }

        /// <summary>
        /// 卖出向导
        /// </summary>
        public IPlugin SellWizardFactorPlugin
        {
            get { return GetValue(() => SellWizardFactorPlugin); }
            set { SetValue(() => SellWizardFactorPlugin, value); }
        }
    }
}
