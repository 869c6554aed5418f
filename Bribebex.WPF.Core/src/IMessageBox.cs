/*
 * Text, caption, buttons and icon of a message box.
 */
using System.Windows;

namespace Bribebex.WPF.Core {
    public interface IMessageBox {
        string Message { get; set; }
        string Caption { get; set; }
        /// <summary>
        /// Resolves to this namespace's MessageBoxButton, since enclosing-namespace types win over
        /// using directives.
        /// </summary>
        MessageBoxButton Button { get; set; }
        MessageBoxImage Icon { get; set; }
    }
}
