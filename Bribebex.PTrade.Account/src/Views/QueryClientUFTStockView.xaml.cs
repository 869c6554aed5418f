/*
 * A WPF user control whose code-behind does nothing but load the layout from its paired XAML.
 */
using Bribebex.PTrade.Account.Models;
using System.Windows.Controls;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Account.ViewModels;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// QueryClientUFTStockView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryClientUFTStockView : UserControl
    {
        public QueryClientUFTStockView()
        {
            // This must run first so that the elements defined in XAML exist.
            InitializeComponent();
        }
    }
}
