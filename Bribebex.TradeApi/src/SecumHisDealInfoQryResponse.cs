/*
 * Holds one record of a historical deal query reply as plain get/set properties on top of the
 * Response base type, with no validation or conversion, so callers receive values exactly as they
 * were assigned.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 历史成交查询应答
    /// </summary>
    public class SecumHisDealInfoQryResponse : Response
    {
        /// <summary>
        /// Dates are plain ints, and this class applies no date type or format check.
        /// </summary>
        public int InitDate { get; set; }

        public string AllotNo { get; set; }

        public int BusinessFlag { get; set; }

        public string BusinessName { get; set; }

        public double EntrustBalance { get; set; }

        /// <summary>
        /// Amounts are whole-number ints, while balances, prices and fees are doubles, so money
        /// values can carry binary rounding error.
        /// </summary>
        public int EntrustAmount { get; set; }

        public int EntrustDate { get; set; }

        public double BusinessBalance { get; set; }

        public int BusinessAmount { get; set; }

        public double BusinessPrice { get; set; }

        public string SwitchProdCode { get; set; }

        public string SecumAccount { get; set; }

        public string TransAccount { get; set; }

        public string ProdtaNo { get; set; }

        public string ProdCode { get; set; }

        public string ProdName { get; set; }

        public double FareSx { get; set; }

        public double TaFare { get; set; }

        public double Fare1 { get; set; }

        public string PositionStr { get; set; }

        public double SwitchBalance { get; set; }

        public double SwitchNav { get; set; }

        /// <summary>
        /// Being a char, an unset value reads as '\0' rather than null.
        /// </summary>
        public char ProdEntrustsrcType { get; set; }

        public string RelationNo { get; set; }

        public string SwitchBusinessFlag { get; set; }

    }
}
