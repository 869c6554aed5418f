/*
 * Code-behind for the trade menu that binds the view to a new TradeViewModel after loading its
 * XAML.
 */
using System.Windows;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using Bribebex.PTrade.Menu.Trade.ViewModels;

namespace Bribebex.PTrade.Menu.Trade.Views
{
    /// <summary>
    /// TradeView.xaml 的互动逻辑
    /// </summary>
    public partial class TradeView : HsMenuBase
    {
        public TradeView()
        {
            InitializeComponent();

            DataContext = new TradeViewModel();
        }
    }
}
