/*
 * Window code-behind for the auto-import query view. Its constructor only loads the XAML, and this
 * part adds no handlers or state.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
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
    /// BasketAutoImportQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class BasketAutoImportQueryView : CWindow
    {
        #region Constructors

        public BasketAutoImportQueryView()
        {
            // Builds the visual tree declared in XAML. Named elements are null until this returns.
            InitializeComponent();
        }
        #endregion
    }
}
