/*
 * Code-behind for a WPF user control; construction just loads the layout declared in its XAML.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Windows.Controls;

using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginNewShareShellView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginNewShareShellView : UserControl
    {
        public MarginNewShareShellView()
        {
            // Named elements are unset until this call.
            InitializeComponent();
        }
    }
}
