using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORREBEX.WPF.Controls
{
    /// <summary>
    /// The shell's main menu: one tab for each HsMenuItem, whose page (HsMenuBase) is made from
    /// the item's assembly and class when the menu is first shown.
    /// </summary>
    public class HsMenuControl : TabControl
    {
        public static readonly DependencyProperty MenuActivedCommandProperty =
            DependencyProperty.Register("MenuActivedCommand", typeof(ICommand), typeof(HsMenuControl));

        private readonly Dictionary<HsMenuItem, HsMenuBase> pages = new Dictionary<HsMenuItem, HsMenuBase>();

        /// <summary>
        /// Executed with the page each time a menu is shown.
        /// </summary>
        public ICommand MenuActivedCommand
        {
            get { return (ICommand)GetValue(MenuActivedCommandProperty); }
            set { SetValue(MenuActivedCommandProperty, value); }
        }

        /// <summary>
        /// Shows the menu with this ID; an unknown ID leaves the current menu shown.
        /// </summary>
        public void ActiveMenu(string id)
        {
            HsMenuItem item = Items.OfType<HsMenuItem>().FirstOrDefault(m => m.MenuID == id);
            if (item != null)
            {
                SelectedItem = item;
            }
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is TabItem tab && item is HsMenuItem menu)
            {
                tab.Header = menu.MenuName;
                if (item == SelectedItem)
                {
                    tab.Content = GetPage(menu);
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            foreach (HsMenuItem item in e.RemovedItems.OfType<HsMenuItem>())
            {
                if (pages.TryGetValue(item, out HsMenuBase page))
                {
                    page.SetActived(false);
                }
            }
            foreach (HsMenuItem item in e.AddedItems.OfType<HsMenuItem>())
            {
                HsMenuBase page = GetPage(item);
                if (ItemContainerGenerator.ContainerFromItem(item) is TabItem tab)
                {
                    tab.Content = page;
                }
                page.SetActived(true);
                if (MenuActivedCommand != null && MenuActivedCommand.CanExecute(page))
                {
                    MenuActivedCommand.Execute(page);
                }
            }
            base.OnSelectionChanged(e);
        }

        private HsMenuBase GetPage(HsMenuItem item)
        {
            if (!pages.TryGetValue(item, out HsMenuBase page))
            {
                page = (HsMenuBase)Activator.CreateInstance(Assembly.Load(item.DllName).GetType(item.ClassFullName, true));
                page.MenuID = item.MenuID;
                pages.Add(item, page);
            }
            return page;
        }
    }
}
