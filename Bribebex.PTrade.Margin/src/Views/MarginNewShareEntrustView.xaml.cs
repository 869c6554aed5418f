/*
 * Code-behind for a WPF user control whose layout and bindings come from its paired XAML markup.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Margin;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginNewShareEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginNewShareEntrustView : UserControl
    {
        public MarginNewShareEntrustView()
        {
            // Loads that markup; named elements stay null until this returns.
            InitializeComponent();
        }
    }
}
