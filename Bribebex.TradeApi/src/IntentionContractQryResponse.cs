/*
 * Holds one record from an intention-contract query as a plain data object derived from Response.
 * Each property is a settable wrapper over its own private field, except three read-only flags
 * that are worked out from ContractStatus. Nothing here parses or checks input: other code fills
 * the record through the setters. The flags reread ContractStatus on every access and cache
 * nothing, so they always follow the latest assignment. Every accessor is marked
 * MethodImplOptions.NoInlining, so the JIT keeps each get and set as a separate call.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Adds only query-result data and status checks to Response; it defines no constructor, so a
    /// new instance starts with every field at its default.
    /// </summary>
    public class IntentionContractQryResponse : Response 
    {
        /// <summary>
        /// Backing storage for the properties below. Until a setter runs, strings are null, numbers
        /// are 0 or 0.0 and chars are '\0', so an unfilled record cannot be told apart from one
        /// that really holds zeros.
        /// </summary>
        private string stockAccount; private int businessDate; private string businessId; private string contractNoS; private string contractNoSOld; private string stockCode; private char contractType; private int orderSide; private int contractAmount; private int contractTerm; private double contractRate; private char contractStatus; private int endDate; private char extendStatus; private string conferNo; private string contractNo; private string contractNoT; private string positionStr; private int createDate; private char cashgroupProp; private char refcompactType; private string exchangeType; private double compactBalance; private double preInterest; private double refoccupedRate; private double refpreendRate; private int postponeTimes; private int validDate; private int beginDate; private string remark; private string stockName; private double compactInterest; private double returnAmount; private double usedAmount; private double preFine; private double refcUsedRate; private char tradeType; private int availableExtensionAmount;
        /// <summary>
        /// Each setter stores the value as given, with no trimming, range check or null check; the
        /// other plain properties work the same way.
        /// </summary>
        public string StockAccount { [MethodImpl(MethodImplOptions.NoInlining)] get { return stockAccount; } [MethodImpl(MethodImplOptions.NoInlining)] set { stockAccount = value; } }
        public int BusinessDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return businessDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { businessDate = value; } }
        public string BusinessId { [MethodImpl(MethodImplOptions.NoInlining)] get { return businessId; } [MethodImpl(MethodImplOptions.NoInlining)] set { businessId = value; } }
        public string ContractNoS { [MethodImpl(MethodImplOptions.NoInlining)] get { return contractNoS; } [MethodImpl(MethodImplOptions.NoInlining)] set { contractNoS = value; } }
        public string ContractNoSOld { [MethodImpl(MethodImplOptions.NoInlining)] get { return contractNoSOld; } [MethodImpl(MethodImplOptions.NoInlining)] set { contractNoSOld = value; } }
        public string StockCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return stockCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { stockCode = value; } }
        /// <summary>
        /// A single-character code, stored as is; any char is accepted.
        /// </summary>
        public char ContractType { [MethodImpl(MethodImplOptions.NoInlining)] get { return contractType; } [MethodImpl(MethodImplOptions.NoInlining)] set { contractType = value; } }
        public int OrderSide { [MethodImpl(MethodImplOptions.NoInlining)] get { return orderSide; } [MethodImpl(MethodImplOptions.NoInlining)] set { orderSide = value; } }
        /// <summary>
        /// Whole-number quantity, unlike the balances and interest amounts further down, which are
        /// doubles.
        /// </summary>
        public int ContractAmount { [MethodImpl(MethodImplOptions.NoInlining)] get { return contractAmount; } [MethodImpl(MethodImplOptions.NoInlining)] set { contractAmount = value; } }
        public int ContractTerm { [MethodImpl(MethodImplOptions.NoInlining)] get { return contractTerm; } [MethodImpl(MethodImplOptions.NoInlining)] set { contractTerm = value; } }
        public double ContractRate { [MethodImpl(MethodImplOptions.NoInlining)] get { return contractRate; } [MethodImpl(MethodImplOptions.NoInlining)] set { contractRate = value; } }
        /// <summary>
        /// Drives CanConfirm, CanExtend0 and CanExtend1, so assigning a new status changes what
        /// those flags return at once.
        /// </summary>
        public char ContractStatus { [MethodImpl(MethodImplOptions.NoInlining)] get { return contractStatus; } [MethodImpl(MethodImplOptions.NoInlining)] set { contractStatus = value; } }
        public int EndDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return endDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { endDate = value; } }
        public char ExtendStatus { [MethodImpl(MethodImplOptions.NoInlining)] get { return extendStatus; } [MethodImpl(MethodImplOptions.NoInlining)] set { extendStatus = value; } }
        public string ConferNo { [MethodImpl(MethodImplOptions.NoInlining)] get { return conferNo; } [MethodImpl(MethodImplOptions.NoInlining)] set { conferNo = value; } }
        public string ContractNo { [MethodImpl(MethodImplOptions.NoInlining)] get { return contractNo; } [MethodImpl(MethodImplOptions.NoInlining)] set { contractNo = value; } }
        public string ContractNoT { [MethodImpl(MethodImplOptions.NoInlining)] get { return contractNoT; } [MethodImpl(MethodImplOptions.NoInlining)] set { contractNoT = value; } }
        public string PositionStr { [MethodImpl(MethodImplOptions.NoInlining)] get { return positionStr; } [MethodImpl(MethodImplOptions.NoInlining)] set { positionStr = value; } }
        /// <summary>
        /// Read-only and without a backing field; it has no setter, so it cannot be assigned and
        /// always reflects ContractStatus.
        /// </summary>
        public bool CanConfirm
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ContractStatus.ToString() gives a one-character string, and string.Contains
                // tests it ordinally against "0". The result is true only for the status '0': '0'
                // gives true, while '2' or the default '\0' give false.
                return "0".Contains(ContractStatus.ToString());
            }
        }
        /// <summary>
        /// Read-only like CanConfirm and recomputed from ContractStatus on each access.
        /// </summary>
        public bool CanExtend0
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // True only when the status is one of '2', '3', '4' or '8'. For example, '3' gives
                // true and '0' gives false, so no status passes both this check and CanConfirm.
                return "2348".Contains(ContractStatus.ToString());
            }
        }
        /// <summary>
        /// Has no link to AvailableExtensionAmount or PostponeTimes; it reads ContractStatus alone.
        /// </summary>
        public bool CanExtend1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Uses the same character set as CanExtend0, so the two flags return the same
                // value for every status. Editing the set in one place leaves the other unchanged.
                return "2348".Contains(ContractStatus.ToString());
            }
        }
        /// <summary>
        /// Dates here and in BusinessDate, EndDate, ValidDate and BeginDate are held as plain ints,
        /// with no conversion to or from DateTime.
        /// </summary>
        public int CreateDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return createDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { createDate = value; } }
        public char CashgroupProp { [MethodImpl(MethodImplOptions.NoInlining)] get { return cashgroupProp; } [MethodImpl(MethodImplOptions.NoInlining)] set { cashgroupProp = value; } }
        public char RefcompactType { [MethodImpl(MethodImplOptions.NoInlining)] get { return refcompactType; } [MethodImpl(MethodImplOptions.NoInlining)] set { refcompactType = value; } }
        public string ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)] get { return exchangeType; } [MethodImpl(MethodImplOptions.NoInlining)] set { exchangeType = value; } }
        /// <summary>
        /// The monetary and rate values from here on are doubles, so sums of them can carry binary
        /// rounding error.
        /// </summary>
        public double CompactBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return compactBalance; } [MethodImpl(MethodImplOptions.NoInlining)] set { compactBalance = value; } }
        public double PreInterest { [MethodImpl(MethodImplOptions.NoInlining)] get { return preInterest; } [MethodImpl(MethodImplOptions.NoInlining)] set { preInterest = value; } }
        public double RefoccupedRate { [MethodImpl(MethodImplOptions.NoInlining)] get { return refoccupedRate; } [MethodImpl(MethodImplOptions.NoInlining)] set { refoccupedRate = value; } }
        public double RefpreendRate { [MethodImpl(MethodImplOptions.NoInlining)] get { return refpreendRate; } [MethodImpl(MethodImplOptions.NoInlining)] set { refpreendRate = value; } }
        /// <summary>
        /// A plain counter that none of the flags reads.
        /// </summary>
        public int PostponeTimes { [MethodImpl(MethodImplOptions.NoInlining)] get { return postponeTimes; } [MethodImpl(MethodImplOptions.NoInlining)] set { postponeTimes = value; } }
        public int ValidDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return validDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { validDate = value; } }
        public int BeginDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return beginDate; } [MethodImpl(MethodImplOptions.NoInlining)] set { beginDate = value; } }
        public string Remark { [MethodImpl(MethodImplOptions.NoInlining)] get { return remark; } [MethodImpl(MethodImplOptions.NoInlining)] set { remark = value; } }
        public string StockName { [MethodImpl(MethodImplOptions.NoInlining)] get { return stockName; } [MethodImpl(MethodImplOptions.NoInlining)] set { stockName = value; } }
        public double CompactInterest { [MethodImpl(MethodImplOptions.NoInlining)] get { return compactInterest; } [MethodImpl(MethodImplOptions.NoInlining)] set { compactInterest = value; } }
        public double ReturnAmount { [MethodImpl(MethodImplOptions.NoInlining)] get { return returnAmount; } [MethodImpl(MethodImplOptions.NoInlining)] set { returnAmount = value; } }
        public double UsedAmount { [MethodImpl(MethodImplOptions.NoInlining)] get { return usedAmount; } [MethodImpl(MethodImplOptions.NoInlining)] set { usedAmount = value; } }
        public double PreFine { [MethodImpl(MethodImplOptions.NoInlining)] get { return preFine; } [MethodImpl(MethodImplOptions.NoInlining)] set { preFine = value; } }
        public double RefcUsedRate { [MethodImpl(MethodImplOptions.NoInlining)] get { return refcUsedRate; } [MethodImpl(MethodImplOptions.NoInlining)] set { refcUsedRate = value; } }
        /// <summary>
        /// A single-character code like ContractType, stored without validation.
        /// </summary>
        public char TradeType { [MethodImpl(MethodImplOptions.NoInlining)] get { return tradeType; } [MethodImpl(MethodImplOptions.NoInlining)] set { tradeType = value; } }
        /// <summary>
        /// Neither CanExtend0 nor CanExtend1 reads this value, so a caller that needs both the
        /// status check and a remaining amount must test this separately.
        /// </summary>
        public int AvailableExtensionAmount { [MethodImpl(MethodImplOptions.NoInlining)] get { return availableExtensionAmount; } [MethodImpl(MethodImplOptions.NoInlining)] set { availableExtensionAmount = value; } }
    }
}
