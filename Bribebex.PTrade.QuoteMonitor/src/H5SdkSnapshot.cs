/*
 * Holds one instrument's quote state as a mutable object made of text fields, floating-point
 * prices and ratios, integer counts and dates, 64-bit values, one H5SdkMarketInfo reference and
 * two lists of H5SdkBidGroup. Every property is a get/set pair over its own private field, and its
 * accessors are marked NoInlining, so each read or write stays a real method call instead of being
 * folded into the caller by the JIT. Nothing is computed, checked or kept in step here: reading a
 * property returns exactly the last value assigned, or the type default if none was. No call order
 * is required, and all fields are per instance, though a stored list or MarketInfo object is
 * shared with whoever assigned it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
#pragma warning disable 1591

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// With no constructor, a new instance starts with null strings, references and lists and with
    /// zero in every number. Equals and GetHashCode are not overridden, so two instances holding
    /// identical values still compare unequal. No accessor takes a lock, so callers that read and
    /// write one instance from several threads must coordinate those threads themselves.
    /// </summary>
    public class H5SdkSnapshot
    {
        /// <summary>
        /// Within this class, each backing field is read or written only by its own accessor pair.
        /// Logic added to a setter therefore sees every assignment made through the property.
        /// </summary>
        private string prodCode;
        public string ProdCode {
            // NoInlining stops the JIT from inlining this accessor, so the call keeps its own
            // frame in stack traces and profilers. It has no effect on the value stored or
            // returned; removing it changes only how the call is compiled.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return prodCode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { prodCode = value; }
        }
        private string prodName;
        public string ProdName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return prodName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { prodName = value; }
        }
        private string marketCode;
        public string MarketCode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return marketCode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { marketCode = value; }
        }
        private string mic;
        public string Mic {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mic; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { mic = value; }
        }
        /// <summary>
        /// The getter hands back the same object reference that was stored, not a copy. Changes
        /// made through MarketInfo.* therefore alter the object this snapshot holds. A snapshot
        /// that was never assigned one returns null, so callers must check before dereferencing.
        /// </summary>
        private H5SdkMarketInfo marketInfo;
        public H5SdkMarketInfo MarketInfo {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return marketInfo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { marketInfo = value; }
        }
        /// <summary>
        /// Unset double fields read as 0.0. By value alone, a price that was never assigned cannot
        /// be told apart from a real zero.
        /// </summary>
        private double w52HighPrice;
        public double W52HighPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return w52HighPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { w52HighPrice = value; }
        }
        private double w52LowPrice;
        public double W52LowPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return w52LowPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { w52LowPrice = value; }
        }
        private double exercisePrice;
        public double ExercisePrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return exercisePrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { exercisePrice = value; }
        }
        private double avgPrice;
        public double AvgPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return avgPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { avgPrice = value; }
        }
        private double wAvgPrice;
        public double WAvgPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return wAvgPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { wAvgPrice = value; }
        }
        /// <summary>
        /// No rule ties LastPrice to HighPrice or LowPrice. For example, a LastPrice of 12.0 with a
        /// HighPrice of 11.5 is stored exactly as given, and so is any negative value.
        /// </summary>
        private double lastPrice;
        public double LastPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return lastPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { lastPrice = value; }
        }
        private double closePrice;
        public double ClosePrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return closePrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { closePrice = value; }
        }
        private double highPrice;
        public double HighPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return highPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { highPrice = value; }
        }
        private double openPrice;
        public double OpenPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return openPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { openPrice = value; }
        }
        /// <summary>
        /// DownPrice and UpPrice are stored independently. The class does not require DownPrice to
        /// be at or below UpPrice, nor that other prices fall between them.
        /// </summary>
        private double downPrice;
        public double DownPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return downPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { downPrice = value; }
        }
        private double upPrice;
        public double UpPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return upPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { upPrice = value; }
        }
        /// <summary>
        /// PreClose is a plain stored value. Assigning it does not update Change, ChangePct or any
        /// other field that might relate to it.
        /// </summary>
        private double preClose;
        public double PreClose {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return preClose; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { preClose = value; }
        }
        private double wAvgBidPrice;
        public double WAvgBidPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return wAvgBidPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { wAvgBidPrice = value; }
        }
        private double wAvgOfferPrice;
        public double WAvgOfferPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return wAvgOfferPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { wAvgOfferPrice = value; }
        }
        private string marketName;
        public string MarketName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return marketName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { marketName = value; }
        }
        /// <summary>
        /// FallCount and RiseCount are signed ints, so a negative count is accepted and kept
        /// unchanged.
        /// </summary>
        private int fallCount;
        public int FallCount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fallCount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fallCount = value; }
        }
        /// <summary>
        /// BusinessCount is a uint, unlike the neighbouring int counts, so assigning an int needs a
        /// cast. In an unchecked context, (uint)-1 becomes 4294967295 rather than raising an error.
        /// Values above 2147483647 also do not fit back into an int without a cast.
        /// </summary>
        private uint businessCount;
        public uint BusinessCount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return businessCount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { businessCount = value; }
        }
        private int riseCount;
        public int RiseCount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return riseCount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { riseCount = value; }
        }
        /// <summary>
        /// The after-market amount and balance are kept apart from TotalAmount and TotalBalance.
        /// Setting one pair never adds into or subtracts from the other.
        /// </summary>
        private double businessAmountAfterMarket;
        public double BusinessAmountAfterMarket {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return businessAmountAfterMarket; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { businessAmountAfterMarket = value; }
        }
        private double businessBalanceAfterMarket;
        public double BusinessBalanceAfterMarket {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return businessBalanceAfterMarket; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { businessBalanceAfterMarket = value; }
        }
        private double businessFinalPrice;
        public double BusinessFinalPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return businessFinalPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { businessFinalPrice = value; }
        }
        private double specialClosePrice;
        public double SpecialClosePrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return specialClosePrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { specialClosePrice = value; }
        }
        /// <summary>
        /// Like the other date-like fields, this is a bare int with no parsing or range check. Any
        /// int, including 0 and negatives, is stored, and comparing two such fields is plain
        /// integer comparison.
        /// </summary>
        private int businessLastClosedate;
        public int BusinessLastClosedate {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return businessLastClosedate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { businessLastClosedate = value; }
        }
        /// <summary>
        /// Gamma, and Delta further down, are doubles with no bounds. Negative values, NaN and
        /// infinities are stored as given.
        /// </summary>
        private double gamma;
        public double Gamma {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return gamma; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { gamma = value; }
        }
        /// <summary>
        /// MemberCount is not clamped, so 0 and negative numbers read back unchanged.
        /// </summary>
        private int memberCount;
        public int MemberCount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return memberCount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { memberCount = value; }
        }
        /// <summary>
        /// Underlying and ContractCode are free text. Nothing here checks that they match ProdCode
        /// or any other field in the snapshot.
        /// </summary>
        private string underlying;
        public string Underlying {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return underlying; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { underlying = value; }
        }
        /// <summary>
        /// ExerciseDate, StartTradeDate, ExpireDate and EndTradeDate are independent ints. An
        /// EndTradeDate below StartTradeDate is accepted without complaint.
        /// </summary>
        private int exerciseDate;
        public int ExerciseDate {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return exerciseDate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { exerciseDate = value; }
        }
        private int contractUnit;
        public int ContractUnit {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return contractUnit; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { contractUnit = value; }
        }
        private string contractCode;
        public string ContractCode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return contractCode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { contractCode = value; }
        }
        /// <summary>
        /// CallPut accepts any string, including null and empty. Callers comparing it must handle
        /// both and must choose their own case rule.
        /// </summary>
        private string callPut;
        public string CallPut {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return callPut; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { callPut = value; }
        }
        private int startTradeDate;
        public int StartTradeDate {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return startTradeDate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { startTradeDate = value; }
        }
        private int expireDate;
        public int ExpireDate {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return expireDate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { expireDate = value; }
        }
        /// <summary>
        /// TickSize is an int while the prices are doubles. Nothing converts or scales between
        /// them, so any relation between the two must be applied by the code that uses them.
        /// </summary>
        private int tickSize;
        public int TickSize {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return tickSize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { tickSize = value; }
        }
        private int securityStatusFlag;
        public int SecurityStatusFlag {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return securityStatusFlag; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { securityStatusFlag = value; }
        }
        private int endTradeDate;
        public int EndTradeDate {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return endTradeDate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { endTradeDate = value; }
        }
        private double delta;
        public double Delta {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return delta; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { delta = value; }
        }
        /// <summary>
        /// A ratio stored here can be NaN, which compares unequal to every value, itself included.
        /// A check such as EntrustRate == EntrustRate returns false in that case, and sorting by
        /// this field then gives unstable results.
        /// </summary>
        private double entrustRate;
        public double EntrustRate {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return entrustRate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { entrustRate = value; }
        }
        private double volRatio;
        public double VolRatio {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return volRatio; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { volRatio = value; }
        }
        /// <summary>
        /// Large totals are held as double, which represents integers exactly only up to 2^53. For
        /// example, 9007199254740993 is stored as 9007199254740992, so very large amounts may lose
        /// their last units.
        /// </summary>
        private double totalBalance;
        public double TotalBalance {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return totalBalance; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { totalBalance = value; }
        }
        private double totalAmount;
        public double TotalAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return totalAmount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { totalAmount = value; }
        }
        private double currentAmount;
        public double CurrentAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return currentAmount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { currentAmount = value; }
        }
        private double amplitude;
        public double Amplitude {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return amplitude; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { amplitude = value; }
        }
        private double turnoverRatio;
        public double TurnoverRatio {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return turnoverRatio; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { turnoverRatio = value; }
        }
        /// <summary>
        /// ChangePctMin5, ChangePct and Change are each set on their own. With LastPrice 10.5 and
        /// PreClose 10.0, Change still returns whatever was last assigned to it, not 0.5, unless a
        /// caller stores that value.
        /// </summary>
        private double changePctMin5;
        public double ChangePctMin5 {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return changePctMin5; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { changePctMin5 = value; }
        }
        private double changePct;
        public double ChangePct {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return changePct; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { changePct = value; }
        }
        private double change;
        public double Change {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return change; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { change = value; }
        }
        /// <summary>
        /// SharesPerHand defaults to 0. Integer division by an unset value throws
        /// DivideByZeroException, while dividing a double by it gives infinity or NaN.
        /// </summary>
        private int sharesPerHand;
        public int SharesPerHand {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sharesPerHand; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sharesPerHand = value; }
        }
        /// <summary>
        /// TradeMinutes is a signed int with no range check, so any int value, including a negative
        /// one, is stored.
        /// </summary>
        private int tradeMinutes;
        public int TradeMinutes {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return tradeMinutes; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { tradeMinutes = value; }
        }
        /// <summary>
        /// TradeStatus is an unchecked string. Its contents, null included, are returned exactly as
        /// assigned.
        /// </summary>
        private string tradeStatus;
        public string TradeStatus {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return tradeStatus; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { tradeStatus = value; }
        }
        /// <summary>
        /// TimeStamp is a long, so values past int's 2147483647 limit fit without overflow. The
        /// class applies no unit or epoch to it.
        /// </summary>
        private long timeStamp;
        public long TimeStamp {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return timeStamp; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { timeStamp = value; }
        }
        /// <summary>
        /// MarketDate is stored separately from TimeStamp. Nothing keeps the two consistent with
        /// each other.
        /// </summary>
        private int marketDate;
        public int MarketDate {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return marketDate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { marketDate = value; }
        }
        private double lowPrice;
        public double LowPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return lowPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { lowPrice = value; }
        }
        /// <summary>
        /// TotalOffer, and TotalBid further down, are doubles kept apart from OfferInfos and
        /// BidInfos. Changing a list does not update these totals, and setting a total does not
        /// touch the lists.
        /// </summary>
        private double totalOffer;
        public double TotalOffer {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return totalOffer; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { totalOffer = value; }
        }
        private double entrustDiff;
        public double EntrustDiff {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return entrustDiff; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { entrustDiff = value; }
        }
        private double totalOfferBalance;
        public double TotalOfferBalance {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return totalOfferBalance; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { totalOfferBalance = value; }
        }
        /// <summary>
        /// IOPV is stored as a plain double with no derivation from the prices around it.
        /// </summary>
        private double iopv;
        public double IOPV {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return iopv; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { iopv = value; }
        }
        /// <summary>
        /// AmountDelta and Position are 64-bit signed values. They can be negative and can exceed
        /// int range, so narrowing them to int needs an explicit cast that can wrap.
        /// </summary>
        private long amountDelta;
        public long AmountDelta {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return amountDelta; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { amountDelta = value; }
        }
        private long position;
        public long Position {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return position; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { position = value; }
        }
        /// <summary>
        /// PreSettlementPrice and SettlementPrice are independent. Setting one leaves the other,
        /// and the close prices, unchanged.
        /// </summary>
        private double preSettlementPrice;
        public double PreSettlementPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return preSettlementPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { preSettlementPrice = value; }
        }
        private double settlementPrice;
        public double SettlementPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return settlementPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { settlementPrice = value; }
        }
        /// <summary>
        /// BPS and EPS are ints while PB, TTMPE and PE are doubles. Storing a fractional value in
        /// an int property needs an explicit cast, which truncates toward zero: (int)1.9 gives 1
        /// and (int)-1.9 gives -1.
        /// </summary>
        private int bps;
        public int BPS {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return bps; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { bps = value; }
        }
        private int eps;
        public int EPS {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return eps; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { eps = value; }
        }
        private double pb;
        public double PB {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return pb; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { pb = value; }
        }
        private double ttmPe;
        public double TTMPE {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ttmPe; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ttmPe = value; }
        }
        private double pe;
        public double PE {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return pe; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { pe = value; }
        }
        /// <summary>
        /// CirculationValue, TotalShares, MarketValue and CirculationShares are each stored as
        /// given. The class does not multiply shares by a price or check that the values agree.
        /// </summary>
        private double circulationValue;
        public double CirculationValue {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return circulationValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { circulationValue = value; }
        }
        private double totalBid;
        public double TotalBid {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return totalBid; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { totalBid = value; }
        }
        private double totalShares;
        public double TotalShares {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return totalShares; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { totalShares = value; }
        }
        private double marketValue;
        public double MarketValue {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return marketValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { marketValue = value; }
        }
        private double totalBidBalance;
        public double TotalBidBalance {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return totalBidBalance; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { totalBidBalance = value; }
        }
        private double circulationShares;
        public double CirculationShares {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return circulationShares; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { circulationShares = value; }
        }
        /// <summary>
        /// OutAmount and InAmount are separate doubles. The class never checks their sum against
        /// TotalAmount.
        /// </summary>
        private double outAmount;
        public double OutAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return outAmount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { outAmount = value; }
        }
        private double inAmount;
        public double InAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return inAmount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { inAmount = value; }
        }
        /// <summary>
        /// The setter stores the caller's list reference rather than a copy. After assignment,
        /// items added or removed through either reference are seen by both. Until assigned,
        /// OfferInfos is null, not empty, so iterating it directly throws NullReferenceException.
        /// </summary>
        private List<H5SdkBidGroup> offerInfos;
        public List<H5SdkBidGroup> OfferInfos {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return offerInfos; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { offerInfos = value; }
        }
        /// <summary>
        /// BidInfos has the same element type as OfferInfos but is stored separately. Nothing links
        /// the two lists' lengths or order, and assigning the same list to both makes them share
        /// one list.
        /// </summary>
        private List<H5SdkBidGroup> bidInfos;
        public List<H5SdkBidGroup> BidInfos {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return bidInfos; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { bidInfos = value; }
        }
    }
}
#pragma warning restore 1591
