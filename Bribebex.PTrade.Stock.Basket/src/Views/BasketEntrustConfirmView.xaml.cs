/*
 * Window code-behind for the basket entrust confirmation view. This part holds no state and only
 * loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using System.Windows.Controls.Primitives;
using QUABERIX.Common;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// BasketEntrustConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class BasketEntrustConfirmView : CWindow
    {
        #region Constructors

        public BasketEntrustConfirmView()
        {
            // Creates the XAML-declared elements of the window.
            InitializeComponent();
        }
        #endregion
    }
}
