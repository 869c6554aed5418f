/*
 * Code-behind for a query user control; it only loads its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Stock.Basket;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// BasketEntrustDetailQueryView.xaml 棰勭粨鏋滆祫浜ф煡璇㈣鍥?
    /// </summary>
    public partial class BasketEntrustDetailQueryView : UserControl
    {
        public BasketEntrustDetailQueryView()
        {
            InitializeComponent();
        }

    }
}
