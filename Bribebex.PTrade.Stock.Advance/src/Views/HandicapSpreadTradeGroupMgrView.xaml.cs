/*
 * Code-behind for a CWindow; everything it shows comes from the XAML loaded in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    public partial class HandicapSpreadTradeGroupMgrView : CWindow
    {
        public HandicapSpreadTradeGroupMgrView()
        {
            this.InitializeComponent();
        }
    }
}
