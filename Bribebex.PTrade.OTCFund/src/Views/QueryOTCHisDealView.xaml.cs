/*
 * Holds no logic of its own: the constructor loads the XAML-declared UserControl and nothing more.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// QueryOTCHisDealView
    /// </summary>
    public partial class QueryOTCHisDealView : System.Windows.Controls.UserControl
    {
        public QueryOTCHisDealView()
        {
            this.InitializeComponent();
        }
    }
}
