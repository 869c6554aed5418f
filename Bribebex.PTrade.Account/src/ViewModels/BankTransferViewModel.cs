/*
 * Hosts two child plugins looked up from the IoC container by export name and exposes them through
 * the Plugins collection. When the host opens, each child gets its title and group 185 and is
 * added to the collection. Setting Plugin also calls UpdateParam(1) on it through the SetValue
 * callback.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Account.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for every import, so each host has its own Plugins
    /// list.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("BankTransferViewModel", typeof(IPlugin))]
    public class BankTransferViewModel : Plugin
    {
        public ObservableCollection<IPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        public IPlugin Plugin
        {
            get { return GetValue(() => Plugin); }
            set { SetValue(() => Plugin, value, () => { Plugin.UpdateParam(1); }); }
        }

        public BankTransferViewModel()
        {
            Plugins = new ObservableCollection<IPlugin>();
        }

        /// <summary>
        /// 打开页面
        /// </summary>
        public override void OnOpened()
        {
            // Plugins is never cleared, so every OnOpened call appends another pair of children.
            var plugin = IoC.Get<IPlugin>("BankTransferTradeViewModel");
            plugin.Title = "转账";
            plugin?.UpdateGroup(185);
            Plugins.Add(plugin);

            // Being added second, this plugin always follows the transfer plugin in Plugins.
            var plugin1 = IoC.Get<IPlugin>("BankTransfer2"); plugin1.Title = "转托管";
            plugin1?.UpdateGroup(185);
            Plugins.Add(plugin1);
        }
    }
}
