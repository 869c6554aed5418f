/*
 * Holds one row of an enable-buy query answer. Reply<T>.ReadRows fills each writable property
 * whose type T2FieldCodes.FieldType maps from the column that its name translates to, so renaming
 * a property changes the column it is read from. Four amounts pass a lambda naming the property
 * itself to the base class's GetValue and SetValue; the rest are plain auto-properties.
 */
namespace Bribebex.TradeApi
{
    public class EnableBuyQryResponse : Response
    {
        /// <summary>
        /// enableAmount
        /// </summary>
        public int EnableAmount
        {
            // Integer columns are read with GetInt64 and narrowed by Convert.ChangeType, so a
            // value above int.MaxValue, such as 3000000000, throws OverflowException instead of
            // wrapping.
            get { return GetValue<int>(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }
        /// <summary>
        /// enableBuyAmount
        /// </summary>
        public int EnableBuyAmount
        {
            get { return GetValue<int>(() => EnableBuyAmount); }
            set { SetValue(() => EnableBuyAmount, value); }
        }
        /// <summary>
        /// enableSellAmount
        /// </summary>
        public int EnableSellAmount
        {
            get { return GetValue<int>(() => EnableSellAmount); }
            set { SetValue(() => EnableSellAmount, value); }
        }
        /// <summary>
        /// enableBalance
        /// </summary>
        public double EnableBalance
        {
            // Read with GetDouble, as every double property here is.
            get { return GetValue<double>(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }
        /// <summary>
        /// Char properties are read with GetChar and string ones with GetStr.
        /// </summary>
        public char EligInvestkindFlag { get; set; }
        public char EligRiskFlag { get; set; }
        public double EntrustPrice { get; set; }
        public string ErrorInfo { get; set; }
        public int ErrorNo { get; set; }
        public string ExchangeType { get; set; }
        public string ExhangeName { get; set; }
        public int FreezeAssetType { get; set; }
        public string Funcid { get; set; }
        public string FundAccount { get; set; }
        public double FundBalance { get; set; }
        public char GtInFlag { get; set; }
        public int HighAmount { get; set; }
        public string OfundCode { get; set; }
        public double PosiPrice { get; set; }
        public int PtradePromptType { get; set; }
        public double SecuMarketvalue { get; set; }
        public char SellStandingFlg { get; set; }
        public string SharesType { get; set; }
        public string StockAccount { get; set; }
        public string StockCode { get; set; }
        public int StockError { get; set; }
        public string StockName { get; set; }
        public string StockOwner { get; set; }
        public string StockType { get; set; }
        public int TradeAmount { get; set; }
        public char TradeStandingFlag { get; set; }
    }
}
