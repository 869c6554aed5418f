/*
 * Holds the balance, margin, risk and account values of an option asset query reply as one object
 * derived from Response. Two storage styles sit side by side. Most properties pass a lambda naming
 * themselves to the inherited GetValue and SetValue, so their values live wherever the base class
 * keeps them. The rest read and write private fields declared at the top of the class. No method
 * here computes anything: every property is a plain get and set, and no order of calls is
 * required.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Each public property carries one value of the reply, and the class adds no constructor or
    /// logic. A new instance starts with its field-backed members at their type defaults. The
    /// others report whatever GetValue returns before any SetValue has been made for them.
    /// </summary>
    public class OptionQryAssetResponse : Response
    {
        /// <summary>
        /// Each of the twenty private fields below backs exactly one property further down. That
        /// property reads and writes the field directly instead of calling GetValue or SetValue, so
        /// a fresh object reports 0.0 for each of these doubles until it is set.
        /// </summary>
        private double uncomeBalance;
        private double repoBalance;
        private double fundBalance;
        private double hkEnableBalance;
        private double prodMarketValue;
        private double marketValue;
        private double hedgeExchRiskDegree;
        private double shortBalance;
        private double combBailBalance;
        private double splitMargin;
        private double realCombBailBalance;
        private double realSplitMargin;
        private double splitRiskDegree;
        private double realSplitRiskDegree;
        private double sseRiskDegree;
        private double realSseRiskDegree;
        private double szseRiskDegree;
        private double realSzseRiskDegree;
        private double marginInclRlt;
        /// <summary>
        /// Char field behind AssetProp. Like every char field it starts as '\0', so a reply that
        /// never sets it reads back as the null character.
        /// </summary>
        private char assetProp;

        /// <summary>
        /// Pattern for most properties: the lambda names this same property, and it is the only
        /// argument that tells GetValue or SetValue which value is meant. Both get and set must
        /// name their own property. A line copied with the old name left in its lambda would make
        /// two properties share one value. NoInlining stops the JIT from inlining these accessors.
        /// </summary>
        public double TotalAsset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => TotalAsset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => TotalAsset, value); } }
        public double FundAsset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FundAsset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FundAsset, value); } }
        public double EnableBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => EnableBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => EnableBalance, value); } }
        public double EnableBailBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => EnableBailBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => EnableBailBalance, value); } }
        public double FrozenBailBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FrozenBailBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FrozenBailBalance, value); } }
        public double UsedBailBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => UsedBailBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => UsedBailBalance, value); } }
        public double IncomeBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => IncomeBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => IncomeBalance, value); } }
        /// <summary>
        /// RiskDegree and RealRiskDegree are kept exactly as given. No ratio is calculated here
        /// from margin or equity, so both hold only what a caller has set.
        /// </summary>
        public double RiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => RiskDegree); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => RiskDegree, value); } }
        public double RealRiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => RealRiskDegree); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => RealRiskDegree, value); } }
        public double RealUsedBail { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => RealUsedBail); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => RealUsedBail, value); } }
        /// <summary>
        /// UncomeBalance differs from its neighbours: it uses the uncomeBalance field, so its
        /// writes skip whatever SetValue does. Setting 12.5 and reading back returns 12.5 straight
        /// from the field, and an untouched instance returns 0.0. UncomeAssetBalance further down
        /// is a separate, GetValue-backed value.
        /// </summary>
        public double UncomeBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return uncomeBalance; } [MethodImpl(MethodImplOptions.NoInlining)] set { uncomeBalance = value; } }
        public double FetchBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FetchBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FetchBalance, value); } }
        /// <summary>
        /// FundAccount is a string held through GetValue. Nothing here checks it for null or empty,
        /// so callers get whatever GetValue yields for it unchanged.
        /// </summary>
        public string FundAccount { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FundAccount); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FundAccount, value); } }
        /// <summary>
        /// The Yd-prefixed values and their counterparts, such as YdFundEquity beside FundEquity,
        /// are independent properties. Nothing here derives one from the other or keeps them in
        /// step.
        /// </summary>
        public double YdBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => YdBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => YdBalance, value); } }
        public double YdPositionMargin { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => YdPositionMargin); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => YdPositionMargin, value); } }
        public double YdFundEquity { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => YdFundEquity); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => YdFundEquity, value); } }
        public double FundEquity { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FundEquity); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FundEquity, value); } }
        public double OptionsMarketValue { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => OptionsMarketValue); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => OptionsMarketValue, value); } }
        /// <summary>
        /// Equity, Margin, Premium, Commission and the other amounts around here are stored as
        /// given. None is computed from the frozen or profit values beside it, so any total a
        /// caller needs has to be built outside this class.
        /// </summary>
        public double Equity { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => Equity); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => Equity, value); } }
        public double WithdrawBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => WithdrawBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => WithdrawBalance, value); } }
        public double Margin { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => Margin); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => Margin, value); } }
        public double FrozenMargin { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FrozenMargin); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FrozenMargin, value); } }
        public double ExerciseFrozenMargin { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => ExerciseFrozenMargin); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => ExerciseFrozenMargin, value); } }
        public double Premium { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => Premium); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => Premium, value); } }
        public double FrozenPremium { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FrozenPremium); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FrozenPremium, value); } }
        public double Commission { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => Commission); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => Commission, value); } }
        public double FrozenCommission { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FrozenCommission); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FrozenCommission, value); } }
        /// <summary>
        /// The ByDate profit values sit beside CloseProfit and PositionProfit as separate slots, so
        /// setting one leaves the other unchanged.
        /// </summary>
        public double CloseProfit { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => CloseProfit); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => CloseProfit, value); } }
        public double PositionProfit { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => PositionProfit); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => PositionProfit, value); } }
        public double CloseProfitByDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => CloseProfitByDate); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => CloseProfitByDate, value); } }
        public double PositionProfitByDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => PositionProfitByDate); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => PositionProfitByDate, value); } }
        public double Deposit { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => Deposit); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => Deposit, value); } }
        public double Withdraw { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => Withdraw); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => Withdraw, value); } }
        public double FundMortgage { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FundMortgage); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FundMortgage, value); } }
        public double WarrantMortgage { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => WarrantMortgage); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => WarrantMortgage, value); } }
        /// <summary>
        /// FrozenBalance and UnfrozenBalance are separate from OccurFrozenBalance, UnFrozenBalanceT
        /// and the business frozen values further down. Each has its own lambda key, so none
        /// overwrites another.
        /// </summary>
        public double FrozenBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FrozenBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FrozenBalance, value); } }
        public double UnfrozenBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => UnfrozenBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => UnfrozenBalance, value); } }
        /// <summary>
        /// FundBalance and RepoBalance switch back to field storage, even though FundAsset and
        /// RepoAsset go through GetValue. Anything that depends on GetValue or SetValue being
        /// called does not see these two.
        /// </summary>
        public double FundBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return fundBalance; } [MethodImpl(MethodImplOptions.NoInlining)] set { fundBalance = value; } }
        public double RepoBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return repoBalance; } [MethodImpl(MethodImplOptions.NoInlining)] set { repoBalance = value; } }
        /// <summary>
        /// MoneyType is a string rather than a char, so whatever form the reply uses is kept as
        /// text without validation.
        /// </summary>
        public string MoneyType { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => MoneyType); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => MoneyType, value); } }
        /// <summary>
        /// HedgeRiskDegree is GetValue-backed, while HedgeExchRiskDegree a few lines down is
        /// field-backed. The two are not linked in any way.
        /// </summary>
        public double HedgeRiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => HedgeRiskDegree); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => HedgeRiskDegree, value); } }
        /// <summary>
        /// From HkEnableBalance to MarginInclRlt, every property reads and writes its matching
        /// private field. This whole block starts at 0.0 on a new instance and never goes through
        /// SetValue. Each Real-prefixed value is its own field, not derived from the one without
        /// the prefix.
        /// </summary>
        public double HkEnableBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return hkEnableBalance; } [MethodImpl(MethodImplOptions.NoInlining)] set { hkEnableBalance = value; } }
        public double ProdMarketValue { [MethodImpl(MethodImplOptions.NoInlining)] get { return prodMarketValue; } [MethodImpl(MethodImplOptions.NoInlining)] set { prodMarketValue = value; } }
        public double MarketValue { [MethodImpl(MethodImplOptions.NoInlining)] get { return marketValue; } [MethodImpl(MethodImplOptions.NoInlining)] set { marketValue = value; } }
        public double HedgeExchRiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return hedgeExchRiskDegree; } [MethodImpl(MethodImplOptions.NoInlining)] set { hedgeExchRiskDegree = value; } }
        public double ShortBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return shortBalance; } [MethodImpl(MethodImplOptions.NoInlining)] set { shortBalance = value; } }
        public double CombBailBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return combBailBalance; } [MethodImpl(MethodImplOptions.NoInlining)] set { combBailBalance = value; } }
        public double SplitMargin { [MethodImpl(MethodImplOptions.NoInlining)] get { return splitMargin; } [MethodImpl(MethodImplOptions.NoInlining)] set { splitMargin = value; } }
        public double RealCombBailBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return realCombBailBalance; } [MethodImpl(MethodImplOptions.NoInlining)] set { realCombBailBalance = value; } }
        public double RealSplitMargin { [MethodImpl(MethodImplOptions.NoInlining)] get { return realSplitMargin; } [MethodImpl(MethodImplOptions.NoInlining)] set { realSplitMargin = value; } }
        public double SplitRiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return splitRiskDegree; } [MethodImpl(MethodImplOptions.NoInlining)] set { splitRiskDegree = value; } }
        public double RealSplitRiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return realSplitRiskDegree; } [MethodImpl(MethodImplOptions.NoInlining)] set { realSplitRiskDegree = value; } }
        /// <summary>
        /// The Sse and Szse risk degrees are four separate fields. No relation is enforced between
        /// them, for example between SseRiskDegree and RealSseRiskDegree.
        /// </summary>
        public double SseRiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return sseRiskDegree; } [MethodImpl(MethodImplOptions.NoInlining)] set { sseRiskDegree = value; } }
        public double RealSseRiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return realSseRiskDegree; } [MethodImpl(MethodImplOptions.NoInlining)] set { realSseRiskDegree = value; } }
        public double SzseRiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return szseRiskDegree; } [MethodImpl(MethodImplOptions.NoInlining)] set { szseRiskDegree = value; } }
        public double RealSzseRiskDegree { [MethodImpl(MethodImplOptions.NoInlining)] get { return realSzseRiskDegree; } [MethodImpl(MethodImplOptions.NoInlining)] set { realSzseRiskDegree = value; } }
        public double MarginInclRlt { [MethodImpl(MethodImplOptions.NoInlining)] get { return marginInclRlt; } [MethodImpl(MethodImplOptions.NoInlining)] set { marginInclRlt = value; } }
        /// <summary>
        /// The GetValue pattern resumes here for the opening and current balances and the per-class
        /// asset values, FutuAsset through OtherAsset. TotalAsset at the top is not their sum,
        /// since nothing here adds them up.
        /// </summary>
        public double BeginBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => BeginBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => BeginBalance, value); } }
        public double AssetBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AssetBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => AssetBalance, value); } }
        public double CurrentBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => CurrentBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => CurrentBalance, value); } }
        public double NetAsset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => NetAsset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => NetAsset, value); } }
        public double FutuAsset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FutuAsset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FutuAsset, value); } }
        public double StockAsset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => StockAsset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => StockAsset, value); } }
        public double BondAsset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => BondAsset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => BondAsset, value); } }
        public double RepoAsset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => RepoAsset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => RepoAsset, value); } }
        public double OptionAsset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => OptionAsset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => OptionAsset, value); } }
        public double OtherAsset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => OtherAsset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => OtherAsset, value); } }
        /// <summary>
        /// AccountCode and AssetNo are strings held through GetValue, separate from FundAccount and
        /// AccountName. Several identifiers can therefore be present on one reply, and none is
        /// filled from another.
        /// </summary>
        public string AccountCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AccountCode); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => AccountCode, value); } }
        public string AssetNo { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AssetNo); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => AssetNo, value); } }
        public double OccurFrozenBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => OccurFrozenBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => OccurFrozenBalance, value); } }
        public double UnFrozenBalanceT { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => UnFrozenBalanceT); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => UnFrozenBalanceT, value); } }
        public double BusinessFrozenBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => BusinessFrozenBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => BusinessFrozenBalance, value); } }
        public double BusinessUnfrozenBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => BusinessUnfrozenBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => BusinessUnfrozenBalance, value); } }
        public double UncomeAssetBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => UncomeAssetBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => UncomeAssetBalance, value); } }
        public double AssureRealBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AssureRealBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => AssureRealBalance, value); } }
        public double ExelockBailBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => ExelockBailBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => ExelockBailBalance, value); } }
        /// <summary>
        /// ExelockBailBalance and ExefrozenBalance are separate slots, as are FrozenExecCash and
        /// FrozenExecFee below. Nothing sums them into ExerciseFrozenMargin or any other property.
        /// </summary>
        public double ExefrozenBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => ExefrozenBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => ExefrozenBalance, value); } }
        public double OptadvanceBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => OptadvanceBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => OptadvanceBalance, value); } }
        public double DebitInterest { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => DebitInterest); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => DebitInterest, value); } }
        public double CompactInterest { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => CompactInterest); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => CompactInterest, value); } }
        public double ClearBalance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => ClearBalance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => ClearBalance, value); } }
        public double WithholdingAmount { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => WithholdingAmount); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => WithholdingAmount, value); } }
        public double FrozenExecCash { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FrozenExecCash); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FrozenExecCash, value); } }
        public double FrozenExecFee { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => FrozenExecFee); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => FrozenExecFee, value); } }
        public double PayLater { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => PayLater); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => PayLater, value); } }
        public double PreadvaPay { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => PreadvaPay); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => PreadvaPay, value); } }
        public double OrigBanlance { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => OrigBanlance); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => OrigBanlance, value); } }
        public double DepositWithdraw { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => DepositWithdraw); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => DepositWithdraw, value); } }
        public double TradeNetting { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => TradeNetting); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => TradeNetting, value); } }
        /// <summary>
        /// ForceFreezeAmount is the last GetValue-backed double before AssetProp. Every property
        /// from the top of the class to AssetProp carries NoInlining on both accessors.
        /// </summary>
        public double ForceFreezeAmount { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => ForceFreezeAmount); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => ForceFreezeAmount, value); } }
        /// <summary>
        /// AssetProp is the last field-backed property. Its char defaults to '\0' through the
        /// assetProp field, unlike PrimaryAssetProperty below, which comes from GetValue.
        /// </summary>
        public char AssetProp { [MethodImpl(MethodImplOptions.NoInlining)] get { return assetProp; } [MethodImpl(MethodImplOptions.NoInlining)] set { assetProp = value; } }
        /// <summary>
        /// From InitDate onward the accessors carry no MethodImpl attribute, so the JIT may inline
        /// them. They still pass a self-naming lambda to GetValue and SetValue exactly as the
        /// earlier ones do. InitDate and BranchNo are ints, so the type alone cannot tell a missing
        /// value apart from zero.
        /// </summary>
        public int InitDate { get { return GetValue(() => InitDate); } set { SetValue(() => InitDate, value); } }
        public int BranchNo { get { return GetValue(() => BranchNo); } set { SetValue(() => BranchNo, value); } }
        /// <summary>
        /// PreBalance, Balance, OutBalance and InBalance are stored side by side. No relation among
        /// them is computed or checked here.
        /// </summary>
        public double PreBalance { get { return GetValue(() => PreBalance); } set { SetValue(() => PreBalance, value); } }
        public double Balance { get { return GetValue(() => Balance); } set { SetValue(() => Balance, value); } }
        public double OutBalance { get { return GetValue(() => OutBalance); } set { SetValue(() => OutBalance, value); } }
        public double InBalance { get { return GetValue(() => InBalance); } set { SetValue(() => InBalance, value); } }
        public double OtherEnableBalance { get { return GetValue(() => OtherEnableBalance); } set { SetValue(() => OtherEnableBalance, value); } }
        /// <summary>
        /// PrimaryAssetProperty is a char held through GetValue. Unlike AssetProp, its unset value
        /// depends on GetValue rather than on a field default.
        /// </summary>
        public char PrimaryAssetProperty { get { return GetValue(() => PrimaryAssetProperty); } set { SetValue(() => PrimaryAssetProperty, value); } }
        public string PrimaryShareholderQuota { get { return GetValue(() => PrimaryShareholderQuota); } set { SetValue(() => PrimaryShareholderQuota, value); } }
        /// <summary>
        /// The permission and restriction values down to CoveredValue are strings. Any numbers they
        /// carry stay as text, must be parsed by whoever reads them, and a malformed value is not
        /// caught here.
        /// </summary>
        public string PremissionValue { get { return GetValue(() => PremissionValue); } set { SetValue(() => PremissionValue, value); } }
        public string OpenRestrictedValue { get { return GetValue(() => OpenRestrictedValue); } set { SetValue(() => OpenRestrictedValue, value); } }
        public string OpenedValue { get { return GetValue(() => OpenedValue); } set { SetValue(() => OpenedValue, value); } }
        public string CoveredRestrictedValue { get { return GetValue(() => CoveredRestrictedValue); } set { SetValue(() => CoveredRestrictedValue, value); } }
        public string CoveredValue { get { return GetValue(() => CoveredValue); } set { SetValue(() => CoveredValue, value); } }
        /// <summary>
        /// GuaranteeCapital through AllotAssetValue return to doubles held via GetValue.
        /// RealTimeMarginValue is separate from the field-backed real margins above.
        /// </summary>
        public double GuaranteeCapital { get { return GetValue(() => GuaranteeCapital); } set { SetValue(() => GuaranteeCapital, value); } }
        public double RealTimeMarginValue { get { return GetValue(() => RealTimeMarginValue); } set { SetValue(() => RealTimeMarginValue, value); } }
        public double FareBalance { get { return GetValue(() => FareBalance); } set { SetValue(() => FareBalance, value); } }
        public double MarginSale { get { return GetValue(() => MarginSale); } set { SetValue(() => MarginSale, value); } }
        public double AllotAssetValue { get { return GetValue(() => AllotAssetValue); } set { SetValue(() => AllotAssetValue, value); } }
        /// <summary>
        /// AccountName is text and AccountType a single char. Both come from GetValue, and neither
        /// is checked against FundAccount or AccountCode.
        /// </summary>
        public string AccountName { get { return GetValue(() => AccountName); } set { SetValue(() => AccountName, value); } }
        public char AccountType { get { return GetValue(() => AccountType); } set { SetValue(() => AccountType, value); } }
        /// <summary>
        /// AggregateValue and the day bought and sold amounts are held as strings, so arithmetic on
        /// them needs a parse first. Nothing here replaces an empty or null value before it reaches
        /// the caller.
        /// </summary>
        public string AggregateValue { get { return GetValue(() => AggregateValue); } set { SetValue(() => AggregateValue, value); } }
        public string DayBoughtAmount { get { return GetValue(() => DayBoughtAmount); } set { SetValue(() => DayBoughtAmount, value); } }
        public string DaySoldAmount { get { return GetValue(() => DaySoldAmount); } set { SetValue(() => DaySoldAmount, value); } }
    }
}
