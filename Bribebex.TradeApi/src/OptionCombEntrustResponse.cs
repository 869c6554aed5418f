/*
 * Holds the result of placing an option combination order. The date, order number, report number,
 * batch number and time are plain auto-properties with their own backing fields. Every property
 * from RealStockCode onward instead reads and writes through the base class GetValue and SetValue,
 * each passing a lambda that names the property itself.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权组合下单
    /// </summary>
    public class OptionCombEntrustResponse : Response
    {
        /// <summary>
        /// 委托日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }

        /// <summary>
        /// 申报号
        /// </summary>
        public int ReportNo { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public int BatchNo { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime { get; set; }
        /// <summary>
        /// When adding a property in this style, name the same property in both the getter and
        /// setter lambdas, as every line below does.
        /// </summary>
        public string RealStockCode { get { return GetValue(() => RealStockCode); } set { SetValue(() => RealStockCode, value); } }
        /// <summary>
        /// ExchangeType is a char here but a string in OptionQryCombHoldResponse, so moving the
        /// value between the two needs a conversion.
        /// </summary>
        public char ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }
        public int DateType { get { return GetValue(() => DateType); } set { SetValue(() => DateType, value); } }
        public char OptEntrustProp { get { return GetValue(() => OptEntrustProp); } set { SetValue(() => OptEntrustProp, value); } }
        public string ClientId { get { return GetValue(() => ClientId); } set { SetValue(() => ClientId, value); } }
        public string StockAccount { get { return GetValue(() => StockAccount); } set { SetValue(() => StockAccount, value); } }
        public char EntrustDirection { get { return GetValue(() => EntrustDirection); } set { SetValue(() => EntrustDirection, value); } }
        public char OptHoldType { get { return GetValue(() => OptHoldType); } set { SetValue(() => OptHoldType, value); } }
        public string OptCombCode { get { return GetValue(() => OptCombCode); } set { SetValue(() => OptCombCode, value); } }
        public string OptCombId { get { return GetValue(() => OptCombId); } set { SetValue(() => OptCombId, value); } }
        /// <summary>
        /// The two legs follow the same pattern: an option code paired with a single-char hold
        /// type, first leg here and second leg two lines down.
        /// </summary>
        public string FirstOptionCode { get { return GetValue(() => FirstOptionCode); } set { SetValue(() => FirstOptionCode, value); } }
        public char FirstOptHoldType { get { return GetValue(() => FirstOptHoldType); } set { SetValue(() => FirstOptHoldType, value); } }
        public string SecondOptionCode { get { return GetValue(() => SecondOptionCode); } set { SetValue(() => SecondOptionCode, value); } }
        public char SecondOptHoldType { get { return GetValue(() => SecondOptHoldType); } set { SetValue(() => SecondOptHoldType, value); } }
        /// <summary>
        /// The price is kept as a string, so callers must parse it before doing arithmetic.
        /// </summary>
        public string EntrustPrice { get { return GetValue(() => EntrustPrice); } set { SetValue(() => EntrustPrice, value); } }
        public char EntrustStatus { get { return GetValue(() => EntrustStatus); } set { SetValue(() => EntrustStatus, value); } }
        public char CombBS { get { return GetValue(() => CombBS); } set { SetValue(() => CombBS, value); } }
    }
}
