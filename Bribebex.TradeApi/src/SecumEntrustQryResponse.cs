/*
 * Data holder derived from Response, made of settable auto-properties with no logic.
 */
namespace Bribebex.TradeApi
{
    public class SecumEntrustQryResponse : Response
    {
        public string ProdtaNo { get; set; }
        public string SecumAccount { get; set; }
        public string AllotNo { get; set; }
        public string ProdCode { get; set; }
        public string ProdName { get; set; }
        public int BusinessFlag { get; set; }
        /// <summary>
        /// InitDate and EntrustTime are plain ints, so any date or time parsing happens outside
        /// this type.
        /// </summary>
        public int InitDate { get; set; }
        public int EntrustTime { get; set; }
        /// <summary>
        /// Amounts and prices are double, so comparing or summing them carries floating-point
        /// rounding.
        /// </summary>
        public double EntrustBalance { get; set; }
        public int EntrustAmount { get; set; }
        public double EntrustPrice { get; set; }
        public int EntrustNo { get; set; }
        public string SwitchProdCode { get; set; }
        public string TransAccount { get; set; }
        public string BusinessName { get; set; }
        public string PositionStr { get; set; }
        public string EntrustName { get; set; }
        public string SwitchProdName { get; set; }
        public char ProdEntrustsrcType { get; set; }
        public string RelationNo { get; set; }
        /// <summary>
        /// Unlike the int BusinessFlag, this is a string, so comparing the two needs a conversion.
        /// </summary>
        public string SwitchBusinessFlag { get; set; }
        public string Remark { get; set; }
    }
}
