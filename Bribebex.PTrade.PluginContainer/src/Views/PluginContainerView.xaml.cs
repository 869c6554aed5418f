/*
 * Code-behind for the plugin container's UserControl, which only loads its XAML content and adds
 * no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.PluginContainer.Views
{
    /// <summary>
    /// PluginContainerView.xaml 的交互逻辑
    /// </summary>
    public partial class PluginContainerView : UserControl
    {
        public PluginContainerView()
        {
            InitializeComponent();
        }
    }
}
