using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace TORREBEX.WPF.Controls
{
    /// <summary>
    /// One entry of the main menu: its ID and name, the assembly and class of its HsMenuBase page,
    /// and the data context of its header.
    /// </summary>
    public class HsMenuItem
    {
        public string MenuID { get; set; }

        public string MenuName { get; set; }

        public string DllName { get; set; }

        public string ClassFullName { get; set; }

        public object HeaderDataContext { get; set; }

        public bool DefaultOpen { get; set; }
    }

    public class MenuItemsCollection : ObservableCollection<HsMenuItem>
    {
        /// <summary>
        /// Removes every item that matches.
        /// </summary>
        public void Remove(Func<HsMenuItem, bool> match)
        {
            foreach (var item in this.Where(match).ToList())
                base.Remove(item);
        }
    }

    /// <summary>
    /// A main-menu page shown in a window of its own.
    /// </summary>
    public class HsMenuFloatWnd : HsWindow
    {
    }
}
