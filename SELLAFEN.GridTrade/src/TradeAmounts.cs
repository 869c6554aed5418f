namespace SELLAFEN.GridTrade
{
    /// <summary>A trigger's fills summed: buy and sell volume, rotation lots, and the buy (limit) and sell (stop) turnover.</summary>
    public class TradeAmounts
    {
        private double limitPrice;
        private double stopPrice;

        public double BuyAmount { get; set; }

        public double SellAmount { get; set; }

        public double RotationNumber { get; set; }

        public double GetLimitPrice() => limitPrice;

        public void SetLimitPrice(double value) => limitPrice = value;

        public double GetStopPrice() => stopPrice;

        public void SetStopPrice(double value) => stopPrice = value;
    }
}
