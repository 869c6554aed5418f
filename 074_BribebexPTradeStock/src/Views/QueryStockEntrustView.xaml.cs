using System.Windows.Controls;
using PTrade.Stock.ViewModel;
using PTrade.Core.Adapter;
using Bribebex.PTrade.Core;
using PTrade.Stock.Class;
using PTrade.Core.Models;
using QUABERIX.Common.Models.Enums;
using TORREBEX.WPF.Controls;
using Bribebex.Core;
using QUABERIX.Core.WordBook;
using QUABERIX.Common.Models.Models;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// Interaction logic for QueryStockEntrustView.xaml
    /// </summary>
    public partial class QueryStockEntrustView : UserControl
    {
        /// <summary>
        /// Holds every backend's detail and summary grids in one view.
        /// </summary>
        public QueryStockEntrustView()
        {
            // Loads the XAML and assigns the named grids and views; until this runs, those fields
            // are null.
            InitializeComponent();
        }
    }
}
