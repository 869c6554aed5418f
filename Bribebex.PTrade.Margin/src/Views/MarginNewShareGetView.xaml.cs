/*
 * Code-behind for a WPF user control whose content is defined in its XAML markup.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Windows.Controls;

using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Margin;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginNewShareGetView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginNewShareGetView : UserControl
    {
        public MarginNewShareGetView()
        {
            // Builds the element tree and connects named fields from that markup.
            InitializeComponent();
        }
    }
}
