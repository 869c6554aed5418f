using System.Windows;

namespace QUABERIX.Component.Alpha.Common.Control
{
    /// <summary>
    /// The default window type that WindowHelper.ShowDialog builds around a dialog's content.
    /// </summary>
    public class AlphaWindows : Window
    {
    }
}
