/*
 * Window with no behaviour of its own; the constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// NewStockQueryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewStockQueryWindow : TORREBEX.WPF.Controls.HsWindow
    {
        public NewStockQueryWindow()
        {
            InitializeComponent();
        }
    }
}
