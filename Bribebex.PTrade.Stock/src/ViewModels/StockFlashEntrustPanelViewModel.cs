using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 股票闪电交易界面
    /// </summary>
    public class StockFlashEntrustPanelViewModel : StockEntrustPanelViewModel
    {
        /// <summary>
        /// 设置闪电交易参数
        /// </summary>
        public void SetFlashTradeParam(FlashTradeData tradeData)
        {
            // Options and values are reset before the prefill so leftovers from a previous open do
            // not survive.
            this.InitialOptions();
            this.InitialValues();
            this.StockCode = tradeData.Quote.ProdCode;
            this.QuoteCode = tradeData.Quote;
            this.EntrustBS = tradeData.EntrustBs;
            // Price is set only after the quote selection completes, because selecting a quote can
            // reset the price; this continues on the caller's context.
            this.ApplyFlashQuoteAndPrice(tradeData);
        }

        /// <summary>
        /// 选择行情后设置委托价格
        /// </summary>
        private async void ApplyFlashQuoteAndPrice(FlashTradeData tradeData)
        {
            await this.OnQuoteCodeSelected();
            this.EntrustPrice = tradeData.EntrustPrice;
        }

        /// <summary>
        /// 画面显示
        /// </summary>
        public override void OnOpened()
        {
        }

        /// <summary>
        /// 初始化选项
        /// </summary>
        protected override void InitialOptions()
        {
            base.InitialOptions();
            // The flash screen offers entry by quantity or by amount only.
            this.EntrustAmountTypeList = new ObservableCollection<EntrustAmountType>()
            {
                EntrustAmountType.FixedAmount,
                EntrustAmountType.FixedBalance
            };
        }

        /// <summary>
        /// 快捷键消息处理
        /// </summary>
        private async void OnShortcutMessage(ShortcutMessage msg)
        {
            // async void: exceptions thrown by HandleShortcut are not returned to the sender.
            await this.HandleShortcut(msg.Shortcut);
        }

        /// <summary>
        /// 股票市场信息变更
        /// </summary>
        private void OnStockMarketMessage(StockMarketMessage se)
        {
            this.HandleStockMarketMessage(se);
        }
    }
}
