/*
 * Backs the AI tool menu: it exposes a bound page property and a test command that opens an AI
 * float window.
 */
using System.Windows.Input;

using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Menu.Trade.Views;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Menu.Trade.ViewModels
{
    public class AIToolViewModel : Plugin
    {
        #region 界面绑定属性
        public IPage WebPagePlugin
        {
            get { return GetValue(() => WebPagePlugin); }
            set { SetValue(() => WebPagePlugin, value); }
        }
        #endregion

        #region 界面绑定命令

        private void GetAIPlugin()
        {
            // Each run builds a fresh AIFloatViewModel rather than taking the shared export, so
            // its constructor resolves a page, sets its URL and subscribes to hide messages again.
            AIFloatViewModel win = new AIFloatViewModel();
            WindowManager.ShowWindow(win, null, true, true, false, false);
        }

        public ICommand TestCommand
        {
            get
            {
                return new DelegateCommand(GetAIPlugin);
            }
        }
        #endregion
        public AIToolViewModel()
        {
        }

        public override void OnOpened()
        {
            base.OnOpened();
        }
    }
}
