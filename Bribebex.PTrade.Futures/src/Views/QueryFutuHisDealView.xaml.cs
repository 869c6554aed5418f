/*
 * Code-behind for the historical deal query view, holding no logic beyond its constructor.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// Interaction logic for QueryFutuHisDealView.xaml
    /// </summary>
    public partial class QueryFutuHisDealView : UserControl
    {
        public QueryFutuHisDealView()
        {
            // Loads the XAML-defined layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
