/*
 * Hosts flash trading: UpdateParam stores the incoming FlashTradeData, InitialPanels creates the
 * flash entrust panel and a quotation panel, and OnOpened hands the stored data to that panel.
 * UpdateParam therefore has to run before OnOpened for the panel to receive real trade data.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 股票闪电交易
    /// </summary>
    [Export("StockFlashTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockFlashTradeViewModel : TradePlugin
    {
        public StockFlashTradeViewModel()
            : base()
        {
            this.UpdateGroup(154);
        }

        private FlashTradeData _tradeData;
        public override void UpdateParam(object param)
        {
            // A param that is not FlashTradeData leaves the field null, and SetFlashTradeParam
            // then dereferences it when the view opens.
            _tradeData = param as FlashTradeData;
        }

        protected override void InitialPanels()
        {
            this.EntrustPanel = new StockFlashEntrustPanelViewModel();
            this.QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;
        }

        /// <summary>
        /// 画面显示
        /// </summary>
        public override void OnOpened()
        {
            (this.EntrustPanel as StockFlashEntrustPanelViewModel).SetFlashTradeParam(_tradeData);
        }

        public override void OnClosed()
        {
            // The entrust panel is closed before the base plugin's own closing logic runs.
            this.EntrustPanel.OnClosed();
            base.OnClosed();
        }
    }
}
