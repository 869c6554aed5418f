/*
 * Code-behind for a CWindow whose constructor just builds the window's XAML-defined content by
 * calling InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// AIPersonalCenterView.xaml 的交互逻辑
    /// </summary>
    public partial class AIPersonalCenterView : CWindow
    {
        public AIPersonalCenterView()
        {
            InitializeComponent();
        }
    }
}
