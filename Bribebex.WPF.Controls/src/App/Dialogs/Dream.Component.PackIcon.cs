/*
 * Holds two boolean permission flags, copy and close, kept in the base class's value store rather
 * than in fields.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Core;


namespace App.Dialogs
{
    class CopyClosePermissions : BindableBase
    {
        public bool EnableCopy
        {
            // The lambda names the property, so getter and setter share one stored entry.
            get { return GetValue<bool>(() => EnableCopy); }
            set { SetValue<bool>(() => EnableCopy, value); }
        }

        public bool EnableClose
        {
            get { return GetValue<bool>(() => EnableClose); }
            set { SetValue<bool>(() => EnableClose, value); }
        }

    }
}
