/*
 * Gathers two transfer-related child plugins into one container plugin. When the container is
 * opened, it resolves each child from the IoC container by contract name, sets its title, calls
 * UpdateGroup(186) on it and appends it to Plugins. Plugin is a separate single-plugin slot.
 */
namespace Bribebex.PTrade.Account.ViewModels {
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.WPF.Core;

    [Export("OneKeyTransferViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]

    public class OneKeyTransferViewModel : Plugin {
        public ObservableCollection < IPlugin > Plugins {
            get {
                return GetValue(() => Plugins);
            }
            set {
                SetValue(() => Plugins, value);
            }
        }

        public IPlugin Plugin {
            get {
                return GetValue(() => Plugin);
            }
            set {
                SetValue(() => Plugin, value);
            }
        }

        /// <summary>
        /// The collection is created here so that OnOpened can add to it straight away.
        /// </summary>
        public OneKeyTransferViewModel() {
            Plugins = new ObservableCollection < IPlugin >();
        }

        public override void OnOpened() {
            IPlugin plugin = IoC.Get < IPlugin >("AAB");
            plugin.Title = @"银证转账";
            if (plugin != null) {
                plugin.UpdateGroup(186);
            }
            // The order of Add calls decides the order of Plugins.
            Plugins.Add(plugin);
            IPlugin plugin3 = IoC.Get < IPlugin >("FundsGroupUserControl");
            plugin3.Title = @"资金调拨";
            if (plugin3 != null) {
                plugin3.UpdateGroup(186);
            }
            Plugins.Add(plugin3);
        }
    }
}
