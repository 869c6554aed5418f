using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.PluginContainer.ViewModels
{
    /// <summary>
    /// The host of a menu's plug-ins: each LazyPlugin is a tab of PluginContainerView, whose
    /// plug-in is made when the tab is first shown.
    /// </summary>
    [Export(typeof(IPluginContainer))]
    [Export("main", typeof(IPluginContainer))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PluginContainerViewModel : Screen, IPluginContainer
    {
        public PluginContainerViewModel()
        {
            Plugins = new ObservableCollection<LazyPlugin>();
            FloatItems = new ObservableCollection<LazyPlugin>();
            IsIdle = true;
        }

        public int GroupId
        {
            get { return GetValue<int>(() => GroupId); }
            private set { SetValue(() => GroupId, value); }
        }

        public string Title
        {
            get { return GetValue<string>(() => Title); }
            set { SetValue(() => Title, value); }
        }

        public bool IsIdle
        {
            get { return GetValue<bool>(() => IsIdle); }
            set { SetValue(() => IsIdle, value); }
        }

        public int TradeMenuId
        {
            get { return GetValue<int>(() => TradeMenuId); }
            set { SetValue(() => TradeMenuId, value); }
        }

        public void UpdateGroup(int groupId)
        {
            GroupId = groupId;
        }

        public void UpdateParam(object param)
        {
        }

        public void UpdateMenu(int menuid)
        {
            TradeMenuId = menuid;
        }

        public ICommand ConfigPluginCommand { get; set; }

        public IEnumerable Menus
        {
            get { return GetValue<IEnumerable>(() => Menus); }
            set { SetValue(() => Menus, value); }
        }

        public ObservableCollection<LazyPlugin> Plugins
        {
            get { return GetValue<ObservableCollection<LazyPlugin>>(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        public LazyPlugin Plugin
        {
            get { return GetValue<LazyPlugin>(() => Plugin); }
            set { SetValue(() => Plugin, value); }
        }

        /// <summary>
        /// The tabs in the order the user left them, as the view reports it; null until then.
        /// </summary>
        public IEnumerable SortedItems { get; set; }

        public IList FloatItems { get; private set; }

        public double PlaceHolderHeight
        {
            get { return GetValue<double>(() => PlaceHolderHeight); }
            set { SetValue(() => PlaceHolderHeight, value); }
        }

        public bool IsRoot { get; set; }

        public bool EnableContextMenus
        {
            get { return GetValue<bool>(() => EnableContextMenus); }
            set { SetValue(() => EnableContextMenus, value); }
        }

        public bool EnableQuantizationContextMenus
        {
            get { return GetValue<bool>(() => EnableQuantizationContextMenus); }
            set { SetValue(() => EnableQuantizationContextMenus, value); }
        }

        /// <summary>
        /// A tab asked for by code; the view selects it if the current one lets it go.
        /// </summary>
        public LazyPlugin AttemptSelectedPlugin
        {
            get { return GetValue<LazyPlugin>(() => AttemptSelectedPlugin); }
            set { SetValue(() => AttemptSelectedPlugin, value); }
        }

        public bool IsTryClose { get; set; }
    }
}
