/*
 * Code-behind for the stock position user control. Its constructor does nothing beyond loading the
 * paired XAML through InitializeComponent.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core.Models;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PTradeStockPositionView.xaml 的交互逻辑
    /// </summary>
    public partial class PTradeStockPositionView : UserControl
    {
        public PTradeStockPositionView()
        {
            InitializeComponent();
        }
    }
}
