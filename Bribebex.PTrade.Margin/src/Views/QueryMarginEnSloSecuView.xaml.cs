/*
 * WPF user control code-behind whose constructor only builds the visual tree from the paired XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// Interaction logic for QueryMarginEnSloSecuView.xaml
    /// </summary>
    public partial class QueryMarginEnSloSecuView : UserControl
    {
        public QueryMarginEnSloSecuView()
        {
            // Named XAML elements stay null until this call has run.
            InitializeComponent();
        }
    }
}
