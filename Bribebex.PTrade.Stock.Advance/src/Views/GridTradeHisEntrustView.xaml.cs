/*
 * Code-behind for a CWindow that, when constructed, builds its interface from the associated XAML
 * markup.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GridTradeHisEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class GridTradeHisEntrustView : CWindow
    {
        public GridTradeHisEntrustView()
        {
            // Parses the XAML and connects the named elements.
            InitializeComponent();
        }
    }
}
