/*
 * A UserControl whose constructor builds the content declared in its XAML and adds nothing
 * further.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    public partial class GridTradePlusView : UserControl
    {
        public GridTradePlusView()
        {
            InitializeComponent();
        }
    }
}
