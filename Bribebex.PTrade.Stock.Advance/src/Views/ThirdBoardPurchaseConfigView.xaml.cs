/*
 * Code-behind for a XAML-defined view; this part holds only a constructor that loads the markup.
 */
using TORREBEX.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// Interaction logic for ThirdBoardPurchaseConfigView.xaml
    /// </summary>
    public partial class ThirdBoardPurchaseConfigView
    {
        public ThirdBoardPurchaseConfigView()
        {
            // Loads the paired XAML and connects its named elements; code using them must run
            // afterwards.
            InitializeComponent();
        }
    }
}
