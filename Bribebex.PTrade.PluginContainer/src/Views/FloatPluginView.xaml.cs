/*
 * Code-behind for a floating plugin window based on CWindow, which only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.PluginContainer.Views
{
    /// <summary>
    /// FloatPluginView.xaml 的交互逻辑
    /// </summary>
    public partial class FloatPluginView : Bribebex.WPF.Controls.CWindow
    {
        public FloatPluginView()
        {
            InitializeComponent();
        }
    }
}
