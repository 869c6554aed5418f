using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.WPF.Shell.Common
{
    /// <summary>
    /// Helpers that plug-in views call on themselves.
    /// </summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// A view that holds one layout per back-office node type names them "container" and
        /// "&lt;NodeType&gt;container" (e.g. "XTPcontainer"): shows the layout for the node type of
        /// the account that the view's plug-in needs, or "container" where the view has none for it.
        /// </summary>
        public static void CheckWindowType(this UserControl view)
        {
            var user = NeededUser(view.DataContext);
            var layout = user == null ? null : view.FindName(user.NodeType + "container") as FrameworkElement;
            foreach (NodeType nodeType in Enum.GetValues(typeof(NodeType)))
            {
                if (view.FindName(nodeType + "container") is FrameworkElement other)
                {
                    other.Visibility = other == layout ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            if (view.FindName("container") is FrameworkElement common)
            {
                common.Visibility = layout == null ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The logged-in account of the kind named by the plug-in's NeedUser attribute; the
        /// securities account when it names none.
        /// </summary>
        private static User NeededUser(object plugin)
        {
            if (plugin == null)
            {
                return null;
            }
            var need = plugin.GetType().GetCustomAttributes(typeof(NeedUserAttribute), true).Cast<NeedUserAttribute>().FirstOrDefault();
            var global = (Global)IoC.Get<IGlobal>();
            switch (need == null ? UserType.None : need.UserType)
            {
                case UserType.Futu: return global.FutuUser;
                case UserType.Option: return global.OptionUser as User;
                case UserType.Credit: return global.CreUser as User;
                case UserType.Swap: return global.SwapUser;
                case UserType.OTCSwap: return global.OTCSwapUser as User;
                default: return global.SecuUser;
            }
        }
    }
}
