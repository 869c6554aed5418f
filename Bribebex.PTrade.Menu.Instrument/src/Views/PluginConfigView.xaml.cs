/*
 * Window code-behind that only loads its XAML-defined layout and sets no data context of its own.
 */
using Bribebex.WPF.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Menu.Instrument.Views
{
    /// <summary>
    /// PluginConfigView.xaml 的互動邏輯
    /// </summary>
    public partial class PluginConfigView : CWindow
    {
        /// <summary>
        /// PluginConfigView()
        /// </summary>
        public PluginConfigView()
        {
            InitializeComponent();
        }

    }
}
