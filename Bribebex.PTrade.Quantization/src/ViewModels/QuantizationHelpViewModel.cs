/*
 * View model for the quantization help panel. OnOpened takes the named browser page from IoC,
 * points it at the server's help index and subscribes to relogin messages. RefreshCommand and the
 * relogin handler both rebuild the help URL from the server address before resetting the page. The
 * handler only acts on a successful, non-backtest relogin, and it takes the new address from the
 * global quantization context.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using QUABERIX.Core;
using QUABERIX.Tool.CodeEditor;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using TORREBEX.WPF.Controls;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 量化帮助视图模型类
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QuantizationHelpViewModel", typeof(IPlugin))]
    public class QuantizationHelpViewModel : QuantizationPlugin
    {
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // A new command is built on each read; the URL is rebuilt from the current Server
                // first, so Reset loads a changed address.
                return new DelegateCommand(() =>
                {
                    // 服务地址可能会有变化
                    if (this.Server != null)
                    {
                        // For a Server value S this gives "S/web/help/index.html".
                        base.Page.Url = String.Format("{0}/web/help/index.html", this.Server);
                    }
                    // Reset runs even when Server is null, reloading the existing Url.
                    base.Page.Reset();
                });
            }
        }

        /// <summary>
        /// 当插件创建完成时触发
        /// </summary>
        public override void OnOpened()
        {
            // 页面实例
            base.Page = IoC.Get<IPage>("QuantizationBrowserPageViewModel");
            
            // 这里要显式指定url，否则“服务是否可用”已经变成true就不会创建
            if (this.Server != null)
            {
                // Builds the same string as RefreshCommand and the relogin handler; a null Server
                // leaves the page's Url untouched.
                base.Page.Url = String.Format("{0}/web/help/index.html", this.Server);
            }

            // 监听事件
            IEventAggregator eventAggregator = IoC.Get<IEventAggregator>(null);
            // 订阅【重连服务地址消息】
            eventAggregator.GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Subscribe(this.OnQuantizationReLoginMessageReceive);
        }

        // 构造
        public QuantizationHelpViewModel()
        {
        }

        /// <summary>
        /// 接收量化用户信息通知
        /// </summary>
        void OnQuantizationReLoginMessageReceive(QuantizationReLoginMessage msg)
        {
            // 非回测模式
            if (!msg.IsBackTest && msg.IsSucceed)
            {
                // 取得量化服务地址
                this.Server = base.Global.QuantizationContext.Server;
                // 更新 URL
                base.Page.Url = String.Format("{0}/web/help/index.html", this.Server);
                // 重新加载
                base.Page.Reset();
            }
        }
    }

}//endof namespace
