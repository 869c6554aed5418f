/*
 * Code-behind for the urgent stock order entry view control; its constructor only loads its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// UrgentStockEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class UrgentStockEntrustView : UserControl
    {
        public UrgentStockEntrustView()
        {
            this.InitializeComponent();
        }
    }
}
