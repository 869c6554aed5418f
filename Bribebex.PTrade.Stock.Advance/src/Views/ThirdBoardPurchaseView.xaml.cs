/*
 * Code-behind for a view defined in XAML; its constructor does nothing beyond loading that markup.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// Interaction logic for ThirdBoardPurchaseView.xaml
    /// </summary>
    public partial class ThirdBoardPurchaseView
    {
        public ThirdBoardPurchaseView()
        {
            // Creates the elements described in the paired XAML and assigns their named fields.
            InitializeComponent();
        }

    }
}
