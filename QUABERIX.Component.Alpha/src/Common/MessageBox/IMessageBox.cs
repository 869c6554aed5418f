/*
 * Message box abstraction: AlphaMessageType sets the severity (Success, Info, Warn or Error). The
 * Show overloads add a caption, an owner window and buttons in turn, and each returns a nullable
 * bool.
 */
using System.Windows;

namespace QUABERIX.Component.Alpha.Common.MessageBox
{
    public enum AlphaMessageType
    {
        Success,
        Info,
        Warn,
        Error
    }
    public interface IMessageBox
    {
        bool? Show(string message);
        bool? Show(AlphaMessageType type, string message);
        bool? Show(AlphaMessageType type, string message, Window owner);
        bool? Show(string message, Window owner);
        bool? Show(AlphaMessageType type, string caption, string message);
        bool? Show(AlphaMessageType type, string caption, string message, Window owner);

        /// <summary>
        /// This is the only overload that accepts a MessageBoxButton choice.
        /// </summary>
        bool? Show(AlphaMessageType type, string caption, string message, Window MainWindow,
                   MessageBoxButton MessageBoxButton);
    }
}
