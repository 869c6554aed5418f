using QUABERIX.QueryModules.Common;
using Newtonsoft.Json.Linq;
using System.Windows;
using Bribebex.Core.Logger;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Controllers;
using Bribebex.PTrade.Core.Messaging;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginCashFlowView.xaml的交互逻辑
    /// </summary>
    public partial class QueryMarginCashFlowView
    {
        public QueryMarginCashFlowView()
        {
            // InitializeComponent must run first; the named grid, view and column fields stay null
            // until it builds them from the XAML.
            InitializeComponent();
        }
    }
}
