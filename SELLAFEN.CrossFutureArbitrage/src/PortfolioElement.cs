/*
 * Describes one entry of a Portfolio's element collection: its identifiers plus numeric trading
 * settings such as amount, price, weight, multiplier and tick size, kept as Setting-backed
 * properties.
 */
namespace SELLAFEN.CrossFutureArbitrage
{
    public class PortfolioElement : Setting
    {
        public string Code { get { return GetValue(() => Code); } set { SetValue(() => Code, value); } }

        /// <summary>
        /// Unlike every other property here, OrderCode is a plain auto-property, so its value
        /// bypasses Setting's GetValue/SetValue storage.
        /// </summary>
        public string OrderCode { get; set; }
        public string Market { get { return GetValue(() => Market); } set { SetValue(() => Market, value); } }
        public int Amount { get { return GetValue(() => Amount); } set { SetValue(() => Amount, value); } }
        public double LastPrice { get { return GetValue(() => LastPrice); } set { SetValue(() => LastPrice, value); } }
        public double WeightRatio { get { return GetValue(() => WeightRatio); } set { SetValue(() => WeightRatio, value); } }
        public int Multiplier { get { return GetValue(() => Multiplier); } set { SetValue(() => Multiplier, value); } }
        public double PriceTick { get { return GetValue(() => PriceTick); } set { SetValue(() => PriceTick, value); } }
    }
}
