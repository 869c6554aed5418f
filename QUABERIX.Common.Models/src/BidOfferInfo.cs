namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 盘口的一档：价格与委托量（手）。
    /// </summary>
    public class BidOfferInfo
    {
        /// <summary>档位序号，从 0 起</summary>
        public int No { get; set; }
        /// <summary>档位，从 1 起</summary>
        public int Index { get { return No + 1; } }
        public decimal Price { get; set; }
        public long Amount { get; set; }

        public BidOfferInfo Clone()
        {
            return (BidOfferInfo)MemberwiseClone();
        }
    }
}
