/*
 * A view-backed plugin that hosts other plugins as LazyPlugin entries, with a single Plugin and an
 * AttemptSelectedPlugin alongside it. It also exposes menus and a config command, read-only
 * SortedItems and FloatItems, a placeholder height, root and context-menu flags, and an IsTryClose
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    public interface IPluginContainer : IPlugin, IViewAware {
        ICommand ConfigPluginCommand { get; set; }
        IEnumerable Menus { get; set; }
        ObservableCollection<LazyPlugin> Plugins { get; set; }
        LazyPlugin Plugin { get; set; }
        IEnumerable SortedItems { get; }
        IList FloatItems { get; }
        Double PlaceHolderHeight { get; set; }
        Boolean IsRoot { get; set; }
        Boolean EnableContextMenus { get; set; }
        Boolean EnableQuantizationContextMenus { get; set; }
        LazyPlugin AttemptSelectedPlugin { get; set; }
        bool IsTryClose { get; set; }
    }
}
