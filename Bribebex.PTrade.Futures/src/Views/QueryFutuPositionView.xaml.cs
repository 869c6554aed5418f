/*
 * Code-behind for the futures position query view, holding no logic beyond its constructor.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// Interaction logic for QueryFutuPositionView.xaml
    /// </summary>
    public partial class QueryFutuPositionView : UserControl
    {
        public QueryFutuPositionView()
        {
            // Loads the XAML-defined layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
