/*
 * Code-behind for a plain WPF UserControl; the constructor only builds the XAML-declared content
 * through InitializeComponent and adds no handlers.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.Core;
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// BottomView.xaml 的交互逻辑
    /// </summary>
    public partial class BottomView : System.Windows.Controls.UserControl
    {
        public BottomView()
        {
            InitializeComponent();
        }
    }
}
