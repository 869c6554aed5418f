/*
 * User control code-behind whose only work here is loading its XAML content. Unlike the query
 * view, it derives from UserControl rather than CWindow.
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
using QUABERIX.Core;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// BasketAutoImportView.xaml 的交互逻辑
    /// </summary>
    public partial class BasketAutoImportView : UserControl
    {
        #region Constructors

        public BasketAutoImportView()
        {
            // Builds the visual tree declared in XAML before any named element can be used.
            InitializeComponent();
        }
        #endregion
    }
}
