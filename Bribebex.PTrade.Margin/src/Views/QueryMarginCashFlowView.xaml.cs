/*
 * Code-behind for the margin cash flow query view; it adds no logic beyond loading the XAML
 * markup.
 */
using Newtonsoft.Json.Linq;
using System.Windows;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginCashFlowView.xaml的交互逻辑
    /// </summary>
    public partial class QueryMarginCashFlowView
    {
        public QueryMarginCashFlowView()
        {
            // Without this call the XAML is not loaded, and named elements remain null.
            InitializeComponent();
        }
    }
}
