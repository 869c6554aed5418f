/*
 * Code-behind for the margin capital query view; it adds no logic beyond loading the XAML markup.
 */
using Newtonsoft.Json.Linq;
using System.Windows;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginCapitalView.xaml的交互逻辑
    /// </summary>
    public partial class QueryMarginCapitalView
    {
        public QueryMarginCapitalView()
        {
            // Without this call the XAML is not loaded, and named elements remain null.
            InitializeComponent();
        }
    }
}
