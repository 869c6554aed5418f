/*
 * Code-behind for a WPF user control that only loads its XAML layout when constructed.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Windows.Controls;

using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Margin;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginNewShareGetQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginNewShareGetQueryView : UserControl
    {
        public MarginNewShareGetQueryView()
        {
            // Must run before any named element is touched.
            InitializeComponent();
        }
    }
}
