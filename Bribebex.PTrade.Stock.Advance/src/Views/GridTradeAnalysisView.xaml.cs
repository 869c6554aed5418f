/*
 * CWindow-derived view whose code-behind only loads its XAML-defined interface at construction.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GridTradeAnalysisView.xaml 的交互逻辑
    /// </summary>
    public partial class GridTradeAnalysisView : CWindow
    {
        public GridTradeAnalysisView()
        {
            // Named elements are null until this runs.
            InitializeComponent();
        }
    }
}
