/*
 * Window code-behind for basket settings. This part only loads the XAML and adds no state or event
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Grid;
using TORREBEX;
using QUABERIX.Common;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// BasketSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class BasketSettingView : CWindow
    {
        #region Constructors

        public BasketSettingView()
        {
            // Creates the named elements declared in the XAML.
            InitializeComponent();
        }
        #endregion
    }
}
