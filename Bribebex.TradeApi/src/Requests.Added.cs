namespace Bribebex.TradeApi
{
    /// <summary>
    /// Fields that 019's auto-import basket screen sets on requests that lack them (another
    /// version's requests). Their requests' packers send the fields they always sent; these are
    /// carried with the request.
    /// </summary>
    public partial class MarginCompactApplyRequest
    {
        public string EntrustNo { get; set; }

        public string StockCode { get; set; }

        public int EntrustAmount { get; set; }

        public string QuoteNo { get; set; }

        public string TunnelProfLink { get; set; }

        /// <summary>The report sequence the screen reads back after the call.</summary>
        public int ReportSeq { get; set; }
    }

    public partial class ExtfinBprEntrustRequest
    {
        public string CsdcCbsFare { get; set; }

        public string Repo { get; set; }

        public string OptionalReprice { get; set; }

        public string CorrectEntrust { get; set; }
    }

    public partial class BondBidAnsEntrustRequest
    {
        /// <summary>The bid the auto import's answer row names by its number: the bid id the answer sends.</summary>
        public string OrigEntrustNo { get => BidId; set => BidId = value; }

        public int JoinInitDate { get; set; }
    }

    public partial class BondInquiryEntrustRequest
    {
        public string ReportType { get; set; }
    }
}
