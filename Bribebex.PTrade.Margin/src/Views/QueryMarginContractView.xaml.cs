/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Margin.Views
{
    public partial class QueryMarginContractView : UserControl
    {
        public QueryMarginContractView()
        {
            // Named controls from the markup stay null until this runs.
            InitializeComponent();
        }
    }
}
