/*
 * User control code-behind for the basket monitor view. Here it only loads its XAML content and
 * adds no handlers or fields.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Bribebex.PBOXFAST.Infrastructure;
using TORREBEX;
using QUABERIX.Common.Models;
using System.Linq.Expressions;
using Bribebex.TradeApi;
using QUABERIX.Common;
using System.Data.Common;
using TORREBEX.WPF;
using TORREBEX.Log;
using System.Collections.Concurrent;
using QUABERIX.Core;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    public partial class BasketMonitorView : UserControl
    {
        #region Constructors

        public BasketMonitorView()
        {
            // Builds the visual tree declared in XAML.
            InitializeComponent();
        }
        #endregion
    }
}
