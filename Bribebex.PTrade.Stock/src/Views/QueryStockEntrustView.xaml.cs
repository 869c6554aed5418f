/*
 * WPF user control code-behind; the constructor just builds the control from its XAML markup.
 */
using System.Windows.Controls;
using Bribebex.PTrade.Core;
using TORREBEX.WPF.Controls;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// Interaction logic for QueryStockEntrustView.xaml
    /// </summary>
    public partial class QueryStockEntrustView : UserControl
    {
        public QueryStockEntrustView()
        {
            // Creates the elements declared in the XAML; without this call the control shows
            // nothing.
            InitializeComponent();
        }
    }
}
