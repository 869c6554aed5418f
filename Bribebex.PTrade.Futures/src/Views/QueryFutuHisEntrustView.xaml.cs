/*
 * Code-behind for the historical entrust query view, holding no logic beyond its constructor.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// Interaction logic for QueryFutuHisEntrustView.xaml
    /// </summary>
    public partial class QueryFutuHisEntrustView : UserControl
    {
        public QueryFutuHisEntrustView()
        {
            // Loads the XAML-defined layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
