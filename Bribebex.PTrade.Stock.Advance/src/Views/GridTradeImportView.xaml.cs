/*
 * Code-behind for GridTradeImportView, whose content all comes from XAML loaded in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Controls;
using System.Windows.Controls.Primitives;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GridTradeImportView.xaml 的交互逻辑
    /// </summary>
    public partial class GridTradeImportView
    {
        public GridTradeImportView()
        {
            // Loads the markup, so no named element can be used before this call.
            InitializeComponent();
        }
    }
}
