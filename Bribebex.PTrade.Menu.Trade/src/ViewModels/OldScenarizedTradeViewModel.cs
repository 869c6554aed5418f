/*
 * Opens four plugins as soon as the view model is constructed. Each is resolved from IoC by key
 * and handed as the sole argument to UcfContext.PluginOper.OpenPlugin, with the same first two
 * arguments and a distinct third. The bound OpenPluginCommand has an empty handler, so invoking it
 * does nothing.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Menu.Trade.Views;
using Bribebex.WPF.Core;

using TORREBEX.WPF.Core;

using System.Windows.Input;

namespace Bribebex.PTrade.Menu.Trade.ViewModels
{
    public class OldScenarizedTradeViewModel : BindableBase
    {
        public OldScenarizedTradeViewModel()
        {
            var pl = IoC.Get<IPlugin>(StringResources.Get(774));
            // The four calls run in this order, one after another; a throw from any of them leaves
            // the later ones unopened and fails the constructor.
            UcfContext.PluginOper.OpenPlugin(StringResources.Get(822), StringResources.Get(878),
                StringResources.Get(990), new object[] { pl });

            var pl1 = IoC.Get<IPlugin>(StringResources.Get(998));
            UcfContext.PluginOper.OpenPlugin(StringResources.Get(822), StringResources.Get(878),
                StringResources.Get(1044), new object[] { pl1 });

            var pl2 = IoC.Get<IPlugin>(StringResources.Get(1052));
            UcfContext.PluginOper.OpenPlugin(StringResources.Get(822), StringResources.Get(878),
                StringResources.Get(1100), new object[] { pl2 });

            var pl3 = IoC.Get<IPlugin>(StringResources.Get(1108));
            UcfContext.PluginOper.OpenPlugin(StringResources.Get(822), StringResources.Get(878),
                StringResources.Get(1156), new object[] { pl3 });

        }

        #region 界面绑定命令

        public ICommand OpenPluginCommand
        {
            get
            {
                return new DelegateCommand(OnOpenPlugin);
            }
        }

        private void OnOpenPlugin()
        {
        }
        #endregion

    }
}
