/*
 * Code-behind for a WPF UserControl whose constructor only builds its XAML-declared content
 * through InitializeComponent.
 */
using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// LockView.xaml 的交互逻辑
    /// </summary>
    public partial class LockView : System.Windows.Controls.UserControl
    {
        public LockView()
        {
            InitializeComponent();
        }
    }
}
