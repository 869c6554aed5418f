/*
 * Holds one row of a margin order query as an object a view can bind to, tick, and test for
 * whether the order may still be cancelled. Most values are stored through BindableBase's GetValue
 * and SetValue, keyed by a lambda that names the property. A smaller set are plain auto-properties
 * that bypass that store. Two members are computed rather than stored. BusinessType joins three
 * order codes into one string, and CanCancel checks EntrustStatus against a list held in
 * EntrustStatusConfig. Reading CanCancel can clear IsChecked, so the value a view sees for
 * IsChecked can depend on whether CanCancel has been read yet.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The class has no constructor or field initializers. Auto-properties start at their type
    /// defaults: zero, '\0', false or null. GetValue-backed properties return whatever the base
    /// class gives for a key that was never set.
    /// </summary>
    public class MarginEntrustQryResponse : BindableBase, IEntrustQryResponse
    {
        /// <summary>
        /// A plain auto-property, unlike most below. Setting it does not go through SetValue, and
        /// it raises no change notice of its own.
        /// </summary>
        public int RequestId{get;set;}
        /// <summary>
        /// Each property of this form passes a lambda that refers to itself, so the base class
        /// holds the value rather than a field here. Because the lambda names the property
        /// directly, a rename keeps the key and the property in step.
        /// </summary>
        public int InitDate { get { return GetValue(() => InitDate); } set { SetValue(() => InitDate, value); } }
        public int CurrDate { get { return GetValue(() => CurrDate); } set { SetValue(() => CurrDate, value); } }
        public int CurrTime { get { return GetValue(() => CurrTime); } set { SetValue(() => CurrTime, value); } }
        /// <summary>
        /// Two order numbers sit side by side: Pt_EntrustNo as an int and EntrustNo as a string.
        /// Nothing in this class derives one from the other, so whoever fills the row must set each
        /// separately.
        /// </summary>
        public int Pt_EntrustNo { get { return GetValue(() => Pt_EntrustNo); } set { SetValue(() => Pt_EntrustNo, value); } }
        public string EntrustNo { get { return GetValue(() => EntrustNo); } set { SetValue(() => EntrustNo, value); } }
        public int OpBranchNo { get { return GetValue(() => OpBranchNo); } set { SetValue(() => OpBranchNo, value); } }
        public int OperatorNo { get { return GetValue(() => OperatorNo); } set { SetValue(() => OperatorNo, value); } }
        /// <summary>
        /// Code fields typed as char hold one character. If one is left at '\0', that character is
        /// copied as-is into any string built from it, as BusinessType does with EntrustBS and
        /// EntrustType.
        /// </summary>
        public char OpEntrustWay { get { return GetValue(() => OpEntrustWay); } set { SetValue(() => OpEntrustWay, value); } }
        public string OpStation { get { return GetValue(() => OpStation); } set { SetValue(() => OpStation, value); } }
        public int BatchNo { get { return GetValue(() => BatchNo); } set { SetValue(() => BatchNo, value); } }
        public int BranchNo { get { return GetValue(() => BranchNo); } set { SetValue(() => BranchNo, value); } }
        public string FundAccount { get { return GetValue(() => FundAccount); } set { SetValue(() => FundAccount, value); } }
        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        public string StockType { get { return GetValue(() => StockType); } set { SetValue(() => StockType, value); } }
        public char EntrustBS { get { return GetValue(() => EntrustBS); } set { SetValue(() => EntrustBS, value); } }
        public int EntrustAmount { get { return GetValue(() => EntrustAmount); } set { SetValue(() => EntrustAmount, value); } }
        public double EntrustPrice { get { return GetValue(() => EntrustPrice); } set { SetValue(() => EntrustPrice, value); } }
        public char EntrustType { get { return GetValue(() => EntrustType); } set { SetValue(() => EntrustType, value); } }
        public string EntrustProp { get { return GetValue(() => EntrustProp); } set { SetValue(() => EntrustProp, value); } }
        public int BusinessAmount { get { return GetValue(() => BusinessAmount); } set { SetValue(() => BusinessAmount, value); } }
        public int WithdrawAmount { get { return GetValue(() => WithdrawAmount); } set { SetValue(() => WithdrawAmount, value); } }
        public char CashGroupProp { get { return GetValue(() => CashGroupProp); } set { SetValue(() => CashGroupProp, value); } }
        public double BusinessPrice { get { return GetValue(() => BusinessPrice); } set { SetValue(() => BusinessPrice, value); } }
        public double BusinessBalance { get { return GetValue(() => BusinessBalance); } set { SetValue(() => BusinessBalance, value); } }
        public double PrevBalance { get { return GetValue(() => PrevBalance); } set { SetValue(() => PrevBalance, value); } }
        public int ErrorNo { get { return GetValue(() => ErrorNo); } set { SetValue(() => ErrorNo, value); } }
        /// <summary>
        /// Unlike its neighbours, this setter calls OnPropertyChanged with the property name after
        /// SetValue, so a notice named EntrustStatus is raised here whatever SetValue does itself.
        /// Nothing here raises a notice named CanCancel, even though CanCancel is recomputed from
        /// this value on each read.
        /// </summary>
        public char EntrustStatus { get { return GetValue(() => EntrustStatus); } set { SetValue(() => EntrustStatus, value); OnPropertyChanged("EntrustStatus"); } }
        public string OrigOrderId { get { return GetValue(() => OrigOrderId); } set { SetValue(() => OrigOrderId, value); } }
        public string PositionStr { get { return GetValue(() => PositionStr); } set { SetValue(() => PositionStr, value); } }
        public string SubStockType { get { return GetValue(() => SubStockType); } set { SetValue(() => SubStockType, value); } }
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
        public string ClientName { get { return GetValue(() => ClientName); } set { SetValue(() => ClientName, value); } }
        /// <summary>
        /// The row's tick state. Besides any outside caller, the CanCancel getter may set it to
        /// false, but it never sets it to true.
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }
        public int EntrustTime { get { return GetValue(() => EntrustTime); } set { SetValue(() => EntrustTime, value); } }
        /// <summary>
        /// Rebuilt on every read by joining EntrustBS, EntrustType and EntrustProp with no
        /// separator, and never stored. With EntrustBS '1', EntrustType '0' and EntrustProp "0" the
        /// result is "100". A null EntrustProp adds nothing, giving "10". It has no setter and
        /// raises no notice of its own.
        /// </summary>
        public string BusinessType { get { return String.Format("{0}{1}{2}", EntrustBS, EntrustType, EntrustProp); } }
        public bool IsUpdate { get { return GetValue(() => IsUpdate); } set { SetValue(() => IsUpdate, value); } }
        /// <summary>
        /// A getter with a side effect: reading this property unticks the row when it finds the
        /// order can no longer be cancelled. A binding that only reads the value can therefore
        /// change IsChecked. The statuses that end an order ('5' part cancelled, '6' cancelled,
        /// '8' filled, '9' refused) block cancelling, and every other character, including the
        /// default '\0', allows it.
        /// </summary>
        public bool CanCancel { get { bool canCancel = !EntrustStatusConfig.CannotCancelStatus.Contains(EntrustStatus.ToString()); if(!canCancel && IsChecked) { IsChecked = false; } return canCancel; } }
        /// <summary>
        /// OrderId, QuoteNo and IsGetResponse are plain auto-properties. They keep their value in a
        /// compiler-made field and raise no change notice when set.
        /// </summary>
        public string OrderId { get; set; }
        public string QuoteNo { get; set; }
        public bool IsGetResponse { get; set; }
        /// <summary>
        /// The GetValue/SetValue form resumes from StockAccount through CancelFlag, so these values
        /// live in the base class store like those above.
        /// </summary>
        public string StockAccount { get { return GetValue(() => StockAccount); } set { SetValue(() => StockAccount, value); } }
        public int ReportNo { get { return GetValue(() => ReportNo); } set { SetValue(() => ReportNo, value); } }
        public int ReportTime { get { return GetValue(() => ReportTime); } set { SetValue(() => ReportTime, value); } }
        public int EntrustDate { get { return GetValue(() => EntrustDate); } set { SetValue(() => EntrustDate, value); } }
        public string CancelInfo { get { return GetValue(() => CancelInfo); } set { SetValue(() => CancelInfo, value); } }
        public int CancelFlag { get { return GetValue(() => CancelFlag); } set { SetValue(() => CancelFlag, value); } }
        /// <summary>
        /// EntrustReference is another plain auto-property placed inside the GetValue-backed run.
        /// Its setter therefore does not pass through SetValue.
        /// </summary>
        public string EntrustReference { get; set; }
        /// <summary>
        /// CompactId returns to the GetValue/SetValue form and is the last such property before the
        /// long run of auto-properties that follows.
        /// </summary>
        public string CompactId { get { return GetValue(() => CompactId); } set { SetValue(() => CompactId, value); } }
        /// <summary>
        /// The Trans strings sit beside the codes they are named after, such as EntrustStatus,
        /// EntrustProp and EntrustType. Nothing in this class fills or refreshes them, so setting
        /// EntrustStatus leaves EntrustStatusTrans unchanged.
        /// </summary>
        public string EntrustStatusTrans { get; set; }
        public string EntrustPropTrans { get; set; }
        public string EntrustTypeTrans { get; set; }
        public string ExchangeTypeTrans { get; set; }
        public string EntrustBSTrans { get; set; }
        /// <summary>
        /// EntrustOC is a string, while the buy/sell and type codes above are char. Code that
        /// compares or copies between these kinds of fields must convert between char and string.
        /// </summary>
        public string EntrustOC { get; set; }
        public string EntrustOCTrans { get; set; }
        public string CoveredFlag { get; set; }
        public string CoveredFlagTrans { get; set; }
        public string HedgeType { get; set; }
        public int FexMinVolume { get; set; }
        public string AccountCode { get; set; }
        public string AssetNo { get; set; }
        public string OfferType { get; set; }
        /// <summary>
        /// AssetProp is a char auto-property, so until it is set it reads as '\0'.
        /// </summary>
        public char AssetProp { get; set; }
        public string CbpconferID { get; set; }
        public string RefTerm { get; set; }
        public string SchemeCode { get; set; }
        public string ExportTime { get; set; }
        /// <summary>
        /// From here down to CompoFlag the members are plain auto-properties holding strings, apart
        /// from the int CreateTime. None of them is read by any other member of this class.
        /// </summary>
        public string HashValue { get; set; }
        public int CreateTime { get; set; }
        public string SettleWay { get; set; }
        public string OppoTraderId { get; set; }
        public string OppoBondInvestorId { get; set; }
        public string TradeReportType { get; set; }
        public string MeetingSeq { get; set; }
        public string CompoFlag { get; set; }
        /// <summary>
        /// From here to the end the properties go back to the GetValue/SetValue form. Quantities
        /// are typed int, prices, sums, costs and ratios are double, and MarketNo is the one
        /// string.
        /// </summary>
        public double BuyPrice { get { return GetValue(() => BuyPrice); } set { SetValue(() => BuyPrice, value); } }
        public double BuySum { get { return GetValue(() => BuySum); } set { SetValue(() => BuySum, value); } }
        public int CollatNewAmount { get { return GetValue(() => CollatNewAmount); } set { SetValue(() => CollatNewAmount, value); } }
        /// <summary>
        /// Quantities such as EnableRedemptionQty and EnableSaleAmount are plain ints. Nothing in
        /// this class checks their range, so a negative or zero value is stored and returned as
        /// given.
        /// </summary>
        public int EnableRedemptionQty { get { return GetValue(() => EnableRedemptionQty); } set { SetValue(() => EnableRedemptionQty, value); } }
        public int EnableSaleAmount { get { return GetValue(() => EnableSaleAmount); } set { SetValue(() => EnableSaleAmount, value); } }
        public int EntrustSale { get { return GetValue(() => EntrustSale); } set { SetValue(() => EntrustSale, value); } }
        public int EntrustSaleReal { get { return GetValue(() => EntrustSaleReal); } set { SetValue(() => EntrustSaleReal, value); } }
        public int HistoryAmount { get { return GetValue(() => HistoryAmount); } set { SetValue(() => HistoryAmount, value); } }
        public int HistoryReal { get { return GetValue(() => HistoryReal); } set { SetValue(() => HistoryReal, value); } }
        public double IncomeBalance { get { return GetValue(() => IncomeBalance); } set { SetValue(() => IncomeBalance, value); } }
        public double IncompenseChargeSum { get { return GetValue(() => IncompenseChargeSum); } set { SetValue(() => IncompenseChargeSum, value); } }
        public double IncompenseCompSum { get { return GetValue(() => IncompenseCompSum); } set { SetValue(() => IncompenseCompSum, value); } }
        public double KeepCost { get { return GetValue(() => KeepCost); } set { SetValue(() => KeepCost, value); } }
        public double LastSellPrice { get { return GetValue(() => LastSellPrice); } set { SetValue(() => LastSellPrice, value); } }
        public double MaintenanceRet { get { return GetValue(() => MaintenanceRet); } set { SetValue(() => MaintenanceRet, value); } }
        public double MarketIncome { get { return GetValue(() => MarketIncome); } set { SetValue(() => MarketIncome, value); } }
        /// <summary>
        /// MarketNo is stored apart from ExchangeType, and nothing in this class keeps the two in
        /// step or derives one from the other.
        /// </summary>
        public string MarketNo { get { return GetValue(() => MarketNo); } set { SetValue(() => MarketNo, value); } }
        public double MarketValue { get { return GetValue(() => MarketValue); } set { SetValue(() => MarketValue, value); } }
        /// <summary>
        /// Ratio fields such as PledgeAssureRatio and PledgeOutRatio are stored as given. This
        /// class does no scaling or rounding on them.
        /// </summary>
        public double PledgeAssureRatio { get { return GetValue(() => PledgeAssureRatio); } set { SetValue(() => PledgeAssureRatio, value); } }
        public int PledgeInQty { get { return GetValue(() => PledgeInQty); } set { SetValue(() => PledgeInQty, value); } }
        public int PledgeOutQty { get { return GetValue(() => PledgeOutQty); } set { SetValue(() => PledgeOutQty, value); } }
        public double PledgeOutRatio { get { return GetValue(() => PledgeOutRatio); } set { SetValue(() => PledgeOutRatio, value); } }
        public double PmtHoldCost { get { return GetValue(() => PmtHoldCost); } set { SetValue(() => PmtHoldCost, value); } }
        public int PmtHoldExeAmount { get { return GetValue(() => PmtHoldExeAmount); } set { SetValue(() => PmtHoldExeAmount, value); } }
        public double PmtHoldExeCost { get { return GetValue(() => PmtHoldExeCost); } set { SetValue(() => PmtHoldExeCost, value); } }
        public int RealBuyAmount { get { return GetValue(() => RealBuyAmount); } set { SetValue(() => RealBuyAmount, value); } }
        public int RealSellAmount { get { return GetValue(() => RealSellAmount); } set { SetValue(() => RealSellAmount, value); } }
        public double SellPrice { get { return GetValue(() => SellPrice); } set { SetValue(() => SellPrice, value); } }
        public double SellSum { get { return GetValue(() => SellSum); } set { SetValue(() => SellSum, value); } }
        public int TodayAmount { get { return GetValue(() => TodayAmount); } set { SetValue(() => TodayAmount, value); } }
        public int TodayBuyAmount { get { return GetValue(() => TodayBuyAmount); } set { SetValue(() => TodayBuyAmount, value); } }
        public double TodayCost { get { return GetValue(() => TodayCost); } set { SetValue(() => TodayCost, value); } }
        public int TodayReal { get { return GetValue(() => TodayReal); } set { SetValue(() => TodayReal, value); } }
        public int TodaySellAmount { get { return GetValue(() => TodaySellAmount); } set { SetValue(() => TodaySellAmount, value); } }
        public double TotalCost { get { return GetValue(() => TotalCost); } set { SetValue(() => TotalCost, value); } }
        public double TotalIncome { get { return GetValue(() => TotalIncome); } set { SetValue(() => TotalIncome, value); } }
        /// <summary>
        /// The last stored value. The class defines no methods, so totals such as TotalCost,
        /// TotalIncome and TotalMarketIncome are whatever the code filling the row sets, not sums
        /// of the other properties here.
        /// </summary>
        public double TotalMarketIncome { get { return GetValue(() => TotalMarketIncome); } set { SetValue(() => TotalMarketIncome, value); } }
    }
}
