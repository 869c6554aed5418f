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
    /// QueryMarginCapitalView.xaml的交互逻辑
    /// </summary>
    public partial class QueryMarginCapitalView
    {
        public QueryMarginCapitalView()
        {
            // InitializeComponent builds every back-office grid from the XAML; all of them occupy
            // the same cell, stacked over each other.
            InitializeComponent();
        }
    }
}
