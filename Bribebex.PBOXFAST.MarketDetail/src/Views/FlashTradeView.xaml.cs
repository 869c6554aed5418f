/*
 * Window code-behind deriving from CWindow; its constructor calls QuoteInitializer before building
 * its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure.Quotes;

namespace Bribebex.PBOXFAST.MarketDetail.Views
{
    /// <summary>
    /// FlashTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class FlashTradeView : CWindow
    {
        public FlashTradeView()
        {
            // Called before InitializeComponent, so whatever it sets up is in place before the
            // XAML elements are created.
            QuoteInitializer.Initialize();

            InitializeComponent();
        }
    }
}
