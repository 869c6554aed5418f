/*
 * Window for flash ordering whose constructor prepares quotes through QuoteInitializer, then
 * builds its XAML-defined layout.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using QUABERIX.Common.Config;
using Bribebex.PBOXFAST.Infrastructure.Models;
using Bribebex.PBOXFAST.Infrastructure.Quotes;
using Bribebex.WPF.Controls;



namespace Bribebex.PBOXFAST.MarketDetail
{
    /// <summary>
    /// 闪电下单界面
    /// </summary>
    public partial class FlashTradeView : CWindow
    {
        public FlashTradeView()
        {
            // Runs before InitializeComponent, so quote setup is finished before any element from
            // the markup is created.
            QuoteInitializer.Initialize();

            InitializeComponent();
        }


    }
}
