namespace Bribebex.TradeApi
{
    /// <summary>
    /// One row of a fund account lookup result; PositionStr presumably marks where the next page of
    /// results starts.
    /// </summary>
    public class SecumAcctQryResponse : Response
    {
        public string ProdtaNo { get; set; }
        public string SecumAccount { get; set; }
        public string FundAccount { get; set; }
        public string ClientId { get; set; }
        public char ProdholderStatus { get; set; }
        public int OpenDate { get; set; }
        public string TransAccount { get; set; }
        public string ClientName { get; set; }
        public string PositionStr { get; set; }
        public char ProdholderKind { get; set; }
    }
}
