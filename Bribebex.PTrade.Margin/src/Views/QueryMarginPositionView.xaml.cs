/*
 * Code-behind for a WPF user control whose content is declared entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginPositionView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryMarginPositionView : UserControl
    {
        public QueryMarginPositionView()
        {
            // Builds the XAML-declared elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
