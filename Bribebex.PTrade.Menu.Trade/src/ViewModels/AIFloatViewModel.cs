/*
 * Drives a floating AI page as a shared plugin: the constructor resolves the page, gives it its
 * URL from settings and subscribes to hide messages. OnClick toggles the page between shown and
 * reset, and the page's own IsVisible flag holds the toggle state. A HideAIViewMessage resets the
 * page the same way and also hides this plugin's window. Because the part is shared, every
 * importer of this export gets the same instance, page and flag.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;

using TORREBEX.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Menu.Trade.Views;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Menu.Trade.ViewModels
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export("AIFloatViewModel", typeof(IPlugin))]
    public class AIFloatViewModel : Plugin
    {
        IPage _aiPluginPage;

        public AIFloatViewModel()
        {

            // 初始化子页面,注意要设置URL属性
            _aiPluginPage = IoC.Get<IPage>(StringResources.Get(624));
            // The URL has to be in place here, before OnClick first shows the page.
            _aiPluginPage.Url = SettingService.Read<string>(StringResources.Get(672));

            EventAggregator.GetEvent<PubSubEvent<HideAIViewMessage>>().Subscribe(OnHideAIView);
        }


        /// <summary>
        /// 显示命令
        /// </summary>
        public ICommand ShowCommand
        {
            get
            {
                return new DelegateCommand(OnClick);
            }
        }

        /// <summary>
        /// 显示界面
        /// </summary>
        public void OnClick()
        {
            if (!_aiPluginPage.IsVisible)
            {
                WindowManager.ShowWindow(_aiPluginPage, null, true, true, false, true);

                _aiPluginPage.IsVisible = true;
                MenuOperationService.AddMenuOperation(StringResources.Get(742),
                    StringResources.Get(756), 0, 0);
            }
            else
            {
                _aiPluginPage.Reset();
                _aiPluginPage.IsVisible = false;
            }
        }
        /// <summary>
        /// 退出卡密
        /// </summary>
        private void ExitKami()
        {
            _aiPluginPage.Reset();
            _aiPluginPage.IsVisible = false;

            if (View is Window window)
            {
                window.Hide();
                // The view re-shows itself on main-window minimize only while IsIdle is true, so
                // clearing it keeps the hidden window down.
                IsIdle = false;
            }
        }

        private void OnHideAIView(HideAIViewMessage e)
        {
            ExitKami();
        }
    }
}
