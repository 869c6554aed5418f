/*
 * A WPF user control whose code-behind only builds the layout declared in its paired XAML.
 */
using System.Windows.Controls;
using Bribebex.PTrade.Account.Models;
using Bribebex.PTrade.Account.ViewModels;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;


namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// QueryClientUFTCapitalView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryClientUFTCapitalView : UserControl
    {
        public QueryClientUFTCapitalView()
        {
            // Loads the XAML layout; named elements stay unset until this call runs.
            InitializeComponent();
        }
    }
}
