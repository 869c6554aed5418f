using Bribebex.WPF.Controls;
using System.Windows.Controls;
using Bribebex.PTrade.Stock.Models;
using System.Windows;
using Bribebex.PTrade.Stock.ViewModels;
using QUABERIX.Adapter.Quote;
using DevExpress.Xpf.Grid;
using Bribebex.Core;
using System.Windows.Threading;
using Bribebex.PTrade.Core;
using System.Windows.Markup;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// FutuFlashTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class FutuFlashTradeView : CWindow
    {

        /// <summary>
        /// Code-behind for the window declared in FutuFlashTradeView.xaml; it only loads the markup
        /// and adds no logic of its own.
        /// </summary>
        public FutuFlashTradeView()
        {
            
            // Must run first, because TradeGrid, QuaberixQuoteKeyboardWizard and EntrustBtn stay null
            // until the markup is loaded.
            InitializeComponent();
        }
    }
}
