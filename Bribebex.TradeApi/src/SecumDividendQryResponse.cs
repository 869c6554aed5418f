/*
 * Mutable record derived from Response, made only of auto-properties and holding no logic or
 * validation.
 */
namespace Bribebex.TradeApi
{
    public class SecumDividendQryResponse : Response
    {
        public string FundAccount { get; set; }
        public string ProdCode { get; set; }
        public string ProdtaNo { get; set; }
        public string ProdAccount { get; set; }
        public int BranchNo { get; set; }
        public string TransAccount { get; set; }
        /// <summary>
        /// DividendWay holds one char, not a string, so any mapping of it must match a single
        /// character.
        /// </summary>
        public char DividendWay { get; set; }
        public int BusinessFlag { get; set; }
        public string PositionStr { get; set; }
    }
}
