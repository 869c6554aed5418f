namespace SELLAFEN.ETFArbitrage
{
    /// <summary>The manual actions on a basket's orders, by the text that ETFTradeMonitorItem.Withdraw reads.</summary>
    public class TradeType
    {
        public static readonly TradeType SELL = new TradeType("WithdrawManual");
        public static readonly TradeType BUY = new TradeType("RedeemManual");
        public static readonly TradeType SELLTOBUY = new TradeType("WithdrawRedeemManual");

        private TradeType(string displayText)
        {
            DisplayText = displayText;
        }

        public string DisplayText { get; }
    }
}
