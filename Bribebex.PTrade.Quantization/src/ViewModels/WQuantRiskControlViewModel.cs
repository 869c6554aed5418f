/*
 * Backs a MEF-exported, per-request plugin screen that edits a strategy's black-list or white-list
 * risk flag and hosts a nested template view model for the rest of the risk settings. UpdateParam
 * has to run first, because it resolves the template that InitInterface and SaveInterface call
 * into. InitInterface stores the strategy id and model type, loads the saved flag through the API,
 * and then initializes the template. SaveInterface sends the flag back and appends the template's
 * save result. Two commands publish WQuantMessage events for other modules.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("WQuantRiskControlViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WQuantRiskControlViewModel : Plugin
    {
        /// <summary>
        /// 控制类型
        /// 1：黑名单
        /// 2：白名单
        /// </summary>
        public int RiskControlType { get => GetValue(() => RiskControlType); set => SetValue(() => RiskControlType, value); }
        public WQuantTemplateViewModel WQuantRiskTemplatePlugin { get => GetValue(() => WQuantRiskTemplatePlugin); set => SetValue(() => WQuantRiskTemplatePlugin, value); }

        private string _id;
        private string _type;

        public WQuantRiskControlViewModel()
        {
            // Same default as InitInterface's type parameter, so QueryInterface has a type even
            // before InitInterface runs.
            _type = "notebook";

            RiskControlType = 1;
        }

        public override void OnOpened()
        {
        }

        public override void UpdateParam(object param)
        {
            // The template is resolved only here; InitInterface and SaveInterface dereference it
            // and would throw NullReferenceException if called before UpdateParam.
            WQuantRiskTemplatePlugin = IoC.Get<WQuantTemplateViewModel>("WQuantTemplateViewModel");
            var dt = new string[] { "2", "20", "" };
            WQuantRiskTemplatePlugin.UpdateParam(dt);
        }

        /// <summary>
        /// A new DelegateCommand is built on each read of the property.
        /// </summary>
        public ICommand PreviousCommand => new DelegateCommand(() =>
        {
            var msg = new WQuantMessage
            {
                Type = "风控配置保存成功",
                Id = "WQuantDesktopModule"
            };

            EventAggregator.GetEvent<PubSubEvent<WQuantMessage>>().Publish(msg);
        });

        public ICommand BackTestCommand => new DelegateCommand(() =>
        {
            // Answering No returns before anything is published.
            if (MessageBox.Confirm("是否确定提交策略风控配置？", "提示") == MessageBoxResult.No)
            {
                return;
            }

            var msg = new WQuantMessage
            {
                Type = "策略参数保存提交事件",
                Id = ""
            };

            EventAggregator.GetEvent<PubSubEvent<WQuantMessage>>().Publish(msg);
        });

        /// <summary>
        /// 查询风控配置
        /// </summary>
        private void QueryInterface()
        {
            // Reset first so a missing id, a failed query or a null payload all leave 1 rather
            // than a previous strategy's value.
            RiskControlType = 1;
            if (string.IsNullOrEmpty(_id))
            {
                return;
            }


            var result = QuantizationStatic.GetApi().WQuantQuery(_type, "白名单_黑名单", _id);
            if (result.ErrorNo == 0)
            {
                var item = Newtonsoft.Json.JsonConvert.DeserializeObject<WQuantRiskControlInfo>(result.Result);
                if (item != null)
                {
                    // risk_flag "0" maps to 1; any other value, including null, maps to 2.
                    // SaveInterface reverses this: 1 becomes "0", anything else "1".
                    RiskControlType = item.risk_flag == "0" ? 1 : 2;
                }
            }
        }



        /// <summary>
        /// 初始化风控配置
        /// </summary>
        /// <param name="id">策略ID</param>
        /// <param name="type">模型类型</param>
        public void InitInterface(string id = null, string type = "notebook")
        {
            _id = id;
            _type = type;

            QueryInterface();

            // Runs after the flag query, with the same id and type.
            WQuantRiskTemplatePlugin.InitInterface(_id, _type);
        }

        /// <summary>
        /// 保存风控配置
        /// </summary>
        public string SaveInterface()
        {
            var text = "";
            var item = new WQuantRiskControlInfo()
            {
                risk_flag = RiskControlType == 1 ? "0" : "1"
            };

            var content = Newtonsoft.Json.JsonConvert.SerializeObject(item);
            var result = QuantizationStatic.GetApi().WQuantModify("白名单_黑名单", content);
            // On failure the reason is kept, and the template save still runs; on success text
            // stays empty, so only the template's text is returned.
            if (result.ErrorNo != 0)
            {
                text = string.Format("白名单黑名单保存失败，原因：{0}，", result.ErrorInfo);
            }
            text += WQuantRiskTemplatePlugin.SaveInterface();

            return text;
        }
    }
}
