using System.Windows;

namespace TORREBEX.WPF.Controls
{
    public static class HsMessageBox
    {
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK)
        {
            return owner == null
                ? MessageBox.Show(messageBoxText, caption, button)
                : MessageBox.Show(owner, messageBoxText, caption, button);
        }
    }
}
