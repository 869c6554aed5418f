/*
 * Button and result enums numbered like WPF's own, so casts between them keep their meaning.
 */
using System.Windows;

namespace Bribebex.WPF.Core {
    public enum MessageBoxResult {
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
        None = 0
    }

    public enum MessageBoxButton {
        YesNoCancel = 3,
        YesNo = 4,
        OK = 0,
        OKCancel = 1
    }
}
