using Newtonsoft.Json;
using QUABERIX.Common.Models;

namespace SELLAFEN
{
    /// <summary>
    /// Order-book level an order is priced at: a fixed level of the bids (Buy) or offers (Sell), the
    /// last price, the day's limits, or, for Handicap1 to Handicap5, the n-th level of the side
    /// that the order trades against (the offers for a buy, the bids for a sell).
    /// </summary>
    public enum Handicap
    {
        LastPrice,
        Buy1, 买一 = Buy1,
        Buy2,
        Buy3,
        Buy4,
        Buy5,
        Sell1, 卖一 = Sell1,
        Sell2,
        Sell3,
        Sell4,
        Sell5,
        Handicap1,
        Handicap2,
        Handicap3,
        Handicap4,
        Handicap5,
        UpPrice,
        DownPrice,
        Manual,
    }

    /// <summary>
    /// Order-book level a futures order is priced at. ActiveBuy and FIVE_BUY take the first offer,
    /// PassiveBuy and FIVE_OFR the first bid, final_price the last price.
    /// </summary>
    public enum FutureHandicap
    {
        LastPrice, final_price = LastPrice,
        BuyPrice,
        SellPrice,
        ActiveBuy, FIVE_BUY = ActiveBuy,
        PassiveBuy, FIVE_OFR = PassiveBuy,
        SingFivePlus,
        Manual,
    }

    /// <summary>Bid level a suspended stock is bought at; the value is the level's index in the bids.</summary>
    public enum BuyHandicap
    {
        Buy1,
        Buy2,
        Buy3,
        Buy4,
        Buy5,
    }

    /// <summary>Offer level a suspended stock is sold at; the value is the level's index in the offers.</summary>
    public enum SellHandicap
    {
        Sell1,
        Sell2,
        Sell3,
        Sell4,
        Sell5,
    }

    /// <summary>Told when the quote connection is lost.</summary>
    public delegate void QuoteLostConnectHandler();

    /// <summary>How a price or amount offset is expressed: none, an absolute value (in price ticks for prices), or a percentage.</summary>
    public enum OffsetType
    {
        None,
        Value, Price = Value, Point = Value, Amount = Value,
        Percent, PERCENT = Percent, Ratio = Percent, Rate = Percent, OffsetRatio = Percent, 百分比 = Percent,
        毫秒,
    }

    /// <summary>A security's code and market; set from a quote, it takes the quote's code and market.</summary>
    public class FullCode
    {
        private QuoteSnapshot quoteCode;

        public string ProdCode { get; set; }

        public string Market { get; set; }

        [JsonIgnore]
        public QuoteSnapshot QuoteCode
        {
            get { return quoteCode; }
            set
            {
                quoteCode = value;
                if (value != null)
                {
                    ProdCode = value.ProdCode;
                    Market = value.MarketCode;
                }
            }
        }

        public override string ToString()
        {
            return ProdCode;
        }
    }

    /// <summary>A stock index that index futures are priced against: its code and market, the futures kind, multiplier and price tick.</summary>
    public class Index
    {
        public string ContractType { get; set; }

        public string IndexCode { get; set; }

        public string IndexName { get; set; }

        public string ContractMarket { get; set; }

        public string MarketCode { get; set; }

        public int Multiplier { get; set; }

        public double PriceTick { get; set; }
    }
}
