/*
 * Code-behind for a WPF view whose constructor only loads its XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Option.Views
{
    public partial class QueryOptionCombSplitEntrustView
    {
        public QueryOptionCombSplitEntrustView()
        {
            
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
