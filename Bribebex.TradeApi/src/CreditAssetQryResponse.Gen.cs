/*
 * Holds the values of one asset query response as a bindable object. Each property keeps its value
 * through the GetValue and SetValue helpers inherited from BindableBase rather than in a field of
 * its own, and the class also declares IResponse. No property computes anything. Amounts, ratios,
 * rates and quotas are doubles, codes and identifiers are strings, one status is a char and one
 * flag is a bool, and each holds whatever its own setter last received. Callers may set properties
 * in any order, and no relation between them, such as a net figure equalling assets minus debts,
 * is checked here.
 */
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Adds no fields of its own, so all state lives in the storage behind the inherited GetValue
    /// and SetValue. Its only members are the constructor and property pairs that forward to that
    /// storage, so a new property must follow the same getter and setter pattern to share it.
    /// </summary>
    public class CreditAssetQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// Does no work itself; the BindableBase constructor still runs first, so whatever storage
        /// the base prepares exists before any property here is set. NoInlining keeps this
        /// constructor, like every accessor below, as a separate call that the JIT does not fold
        /// into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CreditAssetQryResponse()
        {
        }
        /// <summary>
        /// 股票市值
        /// </summary>
        public double MarketValue
        {
            // The type argument double must match the property type, and the lambda must name this
            // same property. Because the compiler checks the lambda, renaming the property updates
            // it as well, which a string key would not.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => MarketValue); }
            // Passes the new value together with the same property lambda. The getter and setter
            // of a pair must name the same property, or a read would return another property's
            // value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> MarketValue, value); }
        }

        /// <summary>
        /// 股票收盘价折算市值
        /// </summary>
        public double MarketValueFlag
        {
            // Despite the name this is a double read with GetValue<double>, not a boolean. It is
            // stored apart from MarketValue, and nothing here keeps the two in step.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => MarketValueFlag); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> MarketValueFlag, value); }
        }

        /// <summary>
        /// 总担保物价值
        /// </summary>
        public double AssureAsset
        {
            // Holds only the value given to its setter; no other property of this class is added
            // up into it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AssureAsset); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssureAsset, value); }
        }

        /// <summary>
        /// 总负债
        /// </summary>
        public double TotalDebit
        {
            // Stored independently of FinCompactBalance, SloCompactBalance and
            // OtherCompactBalance. If a caller sets those to 500, 200 and 50, TotalDebit does not
            // become 750; it keeps whatever was last set for it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => TotalDebit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> TotalDebit, value); }
        }

        /// <summary>
        /// 维持担保比例
        /// </summary>
        public double PerAssurescaleValue
        {
            // A ratio kept as a plain double, with no scaling applied here, so whether it reads
            // 1.5 or 150 depends entirely on what was set. Note that PerAssurescaleValue and
            // PreAssurescaleValue differ by two letters and are separate properties.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => PerAssurescaleValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> PerAssurescaleValue, value); }
        }

        /// <summary>
        /// 可用保证金余额
        /// </summary>
        public double EnableBailBalance
        {
            // Not tied to UsedBailBalance, FinUsedBail or SloUsedBail by any check; each of these
            // is set on its own.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => EnableBailBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> EnableBailBalance, value); }
        }

        /// <summary>
        /// 已用保证金余额
        /// </summary>
        public double UsedBailBalance
        {
            // Setting this does not reduce EnableBailBalance; the two must be updated separately
            // if they are meant to move together.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => UsedBailBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> UsedBailBalance, value); }
        }

        /// <summary>
        /// 担保品可买余额
        /// </summary>
        public double AssureEnbuyBalance
        {
            // Set independently of HasAssureEnbuyBalance. A value of 0 here does not turn that
            // flag off, and a positive value does not turn it on.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AssureEnbuyBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssureEnbuyBalance, value); }
        }

        /// <summary>
        /// 是否有融资可买
        /// </summary>
        public bool HasAssureEnbuyBalance
        {
            // The only bool property, read with GetValue<bool>. Its value comes solely from its
            // own setter, never from AssureEnbuyBalance or FinEnbuyBalance.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<bool>(() => HasAssureEnbuyBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> HasAssureEnbuyBalance, value); }
        }

        /// <summary>
        /// 融资买入余额
        /// </summary>
        public double FinEnbuyBalance
        {
            // Like every amount here this is binary floating point, so exact equality tests can
            // fail. For example, 0.1 + 0.2 yields 0.30000000000000004 rather than 0.3.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinEnbuyBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinEnbuyBalance, value); }
        }

        /// <summary>
        /// 融券卖出余额
        /// </summary>
        public double SloEnrepaidBalance
        {
            // Its storage is separate from FinEnrepaidBalance, whose name differs only in the
            // prefix, so setting one leaves the other unchanged.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloEnrepaidBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloEnrepaidBalance, value); }
        }

        /// <summary>
        /// 融资冻结资金
        /// </summary>
        public double FinEnrepaidBalance
        {
            // The getter lambda and the setter lambda both name FinEnrepaidBalance. A block copied
            // from the SloEnrepaidBalance property must have both lambdas changed.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinEnrepaidBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinEnrepaidBalance, value); }
        }

        /// <summary>
        /// 融资最大额度
        /// </summary>
        public double FinMaxQuota
        {
            // The maximum, available and used quota are three separate stored values. With 100000
            // set here and 30000 in FinUsedQuota, FinEnableQuota still reports whatever it was set
            // to, not a computed 70000.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinMaxQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinMaxQuota, value); }
        }

        /// <summary>
        /// 融资可用额度
        /// </summary>
        public double FinEnableQuota
        {
            // Not derived from FinMaxQuota minus FinUsedQuota; a caller that changes either of
            // those must also set this if the three should agree.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinEnableQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinEnableQuota, value); }
        }

        /// <summary>
        /// 融资已用额度
        /// </summary>
        public double FinUsedQuota
        {
            // No upper bound against FinMaxQuota is enforced; a used figure above the maximum is
            // stored as given.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinUsedQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinUsedQuota, value); }
        }

        /// <summary>
        /// 融资已用保证金
        /// </summary>
        public double FinUsedBail
        {
            // Independent of UsedBailBalance; the class does not add FinUsedBail and SloUsedBail
            // into it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinUsedBail); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinUsedBail, value); }
        }

        /// <summary>
        /// 融资负债合计
        /// </summary>
        public double FinCompactBalance
        {
            // Holds a total set by the caller. FinCompactFare and FinCompactInterest are not added
            // into it here, so a caller that changes one of them must also set this for the total
            // to stay their sum.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinCompactBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinCompactBalance, value); }
        }

        /// <summary>
        /// 融资负债本金
        /// </summary>
        public double FinCompactFare
        {
            // Shares its summary with CsfcFinDebit, but the two are distinct properties with their
            // own storage, so setting one does not change the other.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinCompactFare); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinCompactFare, value); }
        }

        /// <summary>
        /// 融资负债利息
        /// </summary>
        public double FinCompactInterest
        {
            // Shares its summary with CsfcFinOtherFare, yet each is stored separately and read
            // back on its own.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinCompactInterest); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinCompactInterest, value); }
        }

        /// <summary>
        /// 融资市值
        /// </summary>
        public double FinMarketValue
        {
            // Not linked to MarketValue or UnderlyMarketValue; each market value property holds
            // only what its own setter received.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinMarketValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinMarketValue, value); }
        }

        /// <summary>
        /// 融资盈亏
        /// </summary>
        public double FinIncome
        {
            // May be negative. This setter applies no sign or range check before passing the value
            // on, so NaN or infinity is forwarded as readily as any other double.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinIncome); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinIncome, value); }
        }

        /// <summary>
        /// 融券最大额度
        /// </summary>
        public double SloMaxQuota
        {
            // The Slo properties from here through SloIncome mirror the Fin group above one for
            // one. Adding or retyping a property in one group does not touch its counterpart in
            // the other.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloMaxQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloMaxQuota, value); }
        }

        /// <summary>
        /// 融券可用额度
        /// </summary>
        public double SloEnableQuota
        {
            // Shares its summary with SloSurplusBalance, but the two are separate stored values
            // that are not synchronized here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloEnableQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloEnableQuota, value); }
        }

        /// <summary>
        /// 融券已用额度
        /// </summary>
        public double SloUsedQuota
        {
            // Shares its summary with SloUsedBalance. Reading one after setting the other returns
            // the first one's own value, not the newly set number.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloUsedQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloUsedQuota, value); }
        }

        /// <summary>
        /// 融券已用保证金
        /// </summary>
        public double SloUsedBail
        {
            // Kept apart from UsedBailBalance; nothing here sums this into any other property.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloUsedBail); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloUsedBail, value); }
        }

        /// <summary>
        /// 融券负债合计
        /// </summary>
        public double SloCompactBalance
        {
            // As with FinCompactBalance, the parts SloCompactFare and SloCompactInterest are not
            // totalled into this property here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloCompactBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloCompactBalance, value); }
        }

        /// <summary>
        /// 融券负债本金
        /// </summary>
        public double SloCompactFare
        {
            // Shares its summary with CsfcSloDebit; each keeps its own value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloCompactFare); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloCompactFare, value); }
        }

        /// <summary>
        /// 融券负债利息
        /// </summary>
        public double SloCompactInterest
        {
            // Independent of CompactInterest and SumCompactInterest below; neither is updated when
            // this changes.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloCompactInterest); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloCompactInterest, value); }
        }

        /// <summary>
        /// 融券市值
        /// </summary>
        public double SloMarketValue
        {
            // Separate from RealSloValue further down, whose summary describes a similar total;
            // each holds its own number.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloMarketValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloMarketValue, value); }
        }

        /// <summary>
        /// 融券盈亏
        /// </summary>
        public double SloIncome
        {
            // Not added into TotalIncomeBalance by this class; that property must be set on its
            // own.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloIncome); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloIncome, value); }
        }

        /// <summary>
        /// 其他费用
        /// </summary>
        public double OtherFare
        {
            // Distinct from FeeDebit and OtherDebit near the end of the class; all three are
            // stored independently.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => OtherFare); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> OtherFare, value); }
        }

        /// <summary>
        /// 担保证券总市价
        /// </summary>
        public double UnderlyMarketValue
        {
            // Stores one double. The class does not compute it from any per-security values.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => UnderlyMarketValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> UnderlyMarketValue, value); }
        }

        /// <summary>
        /// 融资的未成交余额
        /// </summary>
        public double FinUnbusiBalance
        {
            // Holds the value set for it alone and is never reduced here when other Fin amounts
            // change.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinUnbusiBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinUnbusiBalance, value); }
        }

        /// <summary>
        /// 融券的未成交余额
        /// </summary>
        public double SloUnbusiBalance
        {
            // Counterpart of FinUnbusiBalance with its own storage.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloUnbusiBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloUnbusiBalance, value); }
        }

        /// <summary>
        /// 可转出资产
        /// </summary>
        public double EnableOutAsset
        {
            // Whatever figure the caller supplies is returned unchanged; no limit against other
            // balances is applied.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => EnableOutAsset); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> EnableOutAsset, value); }
        }

        /// <summary>
        /// 融资比例
        /// </summary>
        public double FinRatio
        {
            // A ratio stored as a plain double. Whether 0.5 or 50 is meant depends on the caller,
            // since no conversion takes place.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinRatio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinRatio, value); }
        }

        /// <summary>
        /// 其他负债合计
        /// </summary>
        public double OtherCompactBalance
        {
            // Separate from OtherDebit and OtherCompactInterest; nothing adds this into
            // TotalDebit.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => OtherCompactBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> OtherCompactBalance, value); }
        }

        /// <summary>
        /// 其他利息
        /// </summary>
        public double OtherCompactInterest
        {
            // Not included in SumCompactInterest or CompactInterest by this class.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => OtherCompactInterest); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> OtherCompactInterest, value); }
        }

        /// <summary>
        /// 担保品划转
        /// </summary>
        public double AssureSecudisBalance
        {
            // Stored independently of AssureProddisBalance, whose name differs only in the middle
            // part.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AssureSecudisBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssureSecudisBalance, value); }
        }

        /// <summary>
        /// 融券卖出所得资金
        /// </summary>
        public double SloSellBalance
        {
            // A plain stored amount, unrelated in code to SloMarketValue or SloCompactBalance.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloSellBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloSellBalance, value); }
        }

        /// <summary>
        /// 信用利息（成本）
        /// </summary>
        public double SumCompactInterest
        {
            // Separate from CompactInterest and from the per-group interest properties; nothing
            // here sums them into it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SumCompactInterest); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SumCompactInterest, value); }
        }

        /// <summary>
        /// 融资最大可用余额=min{最大融资额度融资比例；最大融资额度费续担保
        /// </summary>
        public double FinMaxBalance
        {
            // The summary states a min formula, but the getter only returns the stored value, and
            // no minimum is taken in this class. With bounds of 80000 and 60000, the caller itself
            // must set 60000 here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FinMaxBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FinMaxBalance, value); }
        }

        /// <summary>
        /// 修正担保资产
        /// </summary>
        public double CorrectBalance
        {
            // Holds the value passed to its setter; no adjustment is applied to AssureAsset or to
            // this property.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CorrectBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CorrectBalance, value); }
        }

        /// <summary>
        /// 档次代码
        /// </summary>
        public string CrdtLevel
        {
            // A string read with GetValue<string>. Nothing here rejects null or empty text, so
            // readers should be ready for either.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CrdtLevel); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CrdtLevel, value); }
        }

        /// <summary>
        /// 资产净值=资产总额-负债总额：资产+市值-负债
        /// </summary>
        public double NetAsset
        {
            // The summary gives a formula, but nothing computes it. With TotalAsset 1000 and
            // TotalDebit 400, this property returns whatever was set, not 600, unless the caller
            // set 600.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => NetAsset); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> NetAsset, value); }
        }

        /// <summary>
        /// Has no summary of its own; like the others it is a plain stored double with no derived
        /// value.
        /// </summary>
        public double RefcostFare
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => RefcostFare); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> RefcostFare, value); }
        }

        /// <summary>
        /// 现金资产
        /// </summary>
        public double CashAsset
        {
            // Not fed from EnableBalance or CurrentBalance; each cash-like figure is stored
            // separately.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CashAsset); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CashAsset, value); }
        }

        /// <summary>
        /// 新股配号余额
        /// </summary>
        public double IpoLuckyBalance
        {
            // Holds only its own stored double and is not subtracted from any available balance
            // here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => IpoLuckyBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> IpoLuckyBalance, value); }
        }

        /// <summary>
        /// 产品担保资产
        /// </summary>
        public double AssureProdBalance
        {
            // Independent of AssureAsset; this value is not added into the total here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AssureProdBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssureProdBalance, value); }
        }

        /// <summary>
        /// 产品类担保品划转
        /// </summary>
        public double AssureProddisBalance
        {
            // Separate from AssureSecudisBalance, and no transfer between the two is modelled in
            // code.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AssureProddisBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssureProddisBalance, value); }
        }

        /// <summary>
        /// 市值外担保总价值
        /// </summary>
        public double AssureUnfairAsset
        {
            // Stored as given; nothing adds it to AssureAsset.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AssureUnfairAsset); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssureUnfairAsset, value); }
        }

        /// <summary>
        /// 市值外信用负债
        /// </summary>
        public double NetUnfairAsset
        {
            // Despite the word Asset in its name, it is an ordinary double with no link to
            // NetAsset.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => NetUnfairAsset); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> NetUnfairAsset, value); }
        }

        /// <summary>
        /// 融券已用额度
        /// </summary>
        public double SloUsedBalance
        {
            // Duplicates the summary of SloUsedQuota, but the two are separate properties; set
            // both if both are read.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloUsedBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloUsedBalance, value); }
        }

        /// <summary>
        /// 融券可用额度
        /// </summary>
        public double SloSurplusBalance
        {
            // Duplicates the summary of SloEnableQuota, yet each has its own storage and its own
            // setter.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SloSurplusBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SloSurplusBalance, value); }
        }

        /// <summary>
        /// 未考虑冻结情况下的维持担保比例
        /// </summary>
        public double PreAssurescaleValue
        {
            // Separate from PerAssurescaleValue and AssurescaleRatio. Choosing the wrong one of
            // the three reads a different stored number without any error.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => PreAssurescaleValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> PreAssurescaleValue, value); }
        }

        /// <summary>
        /// Has no summary of its own. It is a stored double that no other member reads.
        /// </summary>
        public double MaxStockConcRatio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => MaxStockConcRatio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> MaxStockConcRatio, value); }
        }

        /// <summary>
        /// 融资融券最大总额度
        /// </summary>
        public double TotalMaxQuota
        {
            // Not checked against FinMaxQuota plus SloMaxQuota; the total is whatever the caller
            // sets.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => TotalMaxQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> TotalMaxQuota, value); }
        }

        /// <summary>
        /// 客户标识
        /// </summary>
        public string ClientId
        {
            // Kept as a string, so leading zeros survive; a value such as "0012" would become 12
            // if parsed as a number.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => ClientId); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> ClientId, value); }
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            // As with ClientId, the string form keeps the exact characters received, and no format
            // check is made here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => FundAccount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FundAccount, value); }
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string MoneyType
        {
            // A free-form string. No list of accepted currency codes is enforced here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => MoneyType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> MoneyType, value); }
        }

        /// <summary>
        /// 融资利率
        /// </summary>
        public double FiRate
        {
            // Rates are plain doubles with no unit conversion, so 0.06 and 6 are both stored
            // exactly as given.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FiRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FiRate, value); }
        }

        /// <summary>
        /// 融券利率
        /// </summary>
        public double SlRate
        {
            // Separate from FiRate and RealRate; no rate here is derived from another.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SlRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SlRate, value); }
        }

        /// <summary>
        /// 授信资金息费比例
        /// </summary>
        public double FreeIntRate
        {
            // A ratio stored as received, with no range check between 0 and 1.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FreeIntRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FreeIntRate, value); }
        }

        /// <summary>
        /// 授信合约状态
        /// </summary>
        public char CreditStatus
        {
            // The only char property, so it holds a single UTF-16 code unit. Compare it against
            // char literals rather than strings; a status longer than one character cannot be
            // held.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<char>(() => CreditStatus); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CreditStatus, value); }
        }

        /// <summary>
        /// 实际融资利率
        /// </summary>
        public double RealRate
        {
            // Not computed from FiRate or FreeIntRate; it returns only its own stored value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => RealRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> RealRate, value); }
        }

        /// <summary>
        /// 总资产
        /// </summary>
        public double TotalAsset
        {
            // Stored independently of NetAsset and TotalDebit, so the three can disagree if
            // callers set them inconsistently.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => TotalAsset); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> TotalAsset, value); }
        }

        /// <summary>
        /// 可用金额
        /// </summary>
        public double EnableBalance
        {
            // Not derived from CurrentBalance or FrozenBalance; each is its own stored double.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => EnableBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> EnableBalance, value); }
        }

        /// <summary>
        /// 当前余额
        /// </summary>
        public double CurrentBalance
        {
            // Holds only what its setter received; nothing here adjusts it for frozen or fetched
            // amounts.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CurrentBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CurrentBalance, value); }
        }

        /// <summary>
        /// 证券市值总计
        /// </summary>
        public double FiAmt
        {
            // A double like the market values above it, but with separate storage and no link to
            // MarketValue.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FiAmt); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FiAmt, value); }
        }

        /// <summary>
        /// 资金总负债
        /// </summary>
        public double FiTotalDebit
        {
            // Independent of TotalDebit and FundDebt, which have similar summaries.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FiTotalDebit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FiTotalDebit, value); }
        }

        /// <summary>
        /// 股票总负债
        /// </summary>
        public double SlTotalDebts
        {
            // The plural in the name is part of the property name and must be kept as is by
            // anything that looks the property up by name. It is separate from StockDebt.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SlTotalDebts); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> SlTotalDebts, value); }
        }

        /// <summary>
        /// 权益合计金额
        /// </summary>
        public double Rights
        {
            // The amount and quantity rights properties are four independent doubles. Rights is
            // not the sum of received and unreceived parts here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => Rights); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> Rights, value); }
        }

        /// <summary>
        /// 权益未领取金额
        /// </summary>
        public double RightsUncomer
        {
            // Not subtracted from Rights by any code here; both are plain stored values.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => RightsUncomer); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> RightsUncomer, value); }
        }

        /// <summary>
        /// 权益合计数量
        /// </summary>
        public double RightsQty
        {
            // A quantity kept as a double, so fractional values such as 0.5 are stored without
            // rounding.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => RightsQty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> RightsQty, value); }
        }

        /// <summary>
        /// 权益未领取数量
        /// </summary>
        public double RightsQtyUncomer
        {
            // As with RightsQty, this is a double with no integer rounding applied.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => RightsQtyUncomer); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> RightsQtyUncomer, value); }
        }

        /// <summary>
        /// 授信额度
        /// </summary>
        public double TotalCredit
        {
            // Separate from CreditQuota and TotalCreditAvl; no consumed amount is computed from
            // the difference.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => TotalCredit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> TotalCredit, value); }
        }

        /// <summary>
        /// 授信可用额度
        /// </summary>
        public double TotalCreditAvl
        {
            // Not derived from TotalCredit; a caller must set it directly.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => TotalCreditAvl); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> TotalCreditAvl, value); }
        }

        /// <summary>
        /// 可赎回金额
        /// </summary>
        public double CanReplyAmt
        {
            // A plain stored amount with no bound against any balance here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CanReplyAmt); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CanReplyAmt, value); }
        }

        /// <summary>
        /// 转入权益类资产可用资金，可转入资金账户
        /// （授信资金合约范围内可用资金+账户可用资金）
        /// </summary>
        public double FetchBalance
        {
            // The summary describes a sum of two amounts, but this property only returns what was
            // set; the addition must be done by whoever sets it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FetchBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FetchBalance, value); }
        }

        /// <summary>
        /// 产品冻结金额
        /// </summary>
        public double FrozenBalance
        {
            // Not subtracted from EnableBalance here; the two are stored separately.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FrozenBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FrozenBalance, value); }
        }

        /// <summary>
        /// 账户基金总市值
        /// </summary>
        public double FundBalance
        {
            // Holds its own double and is not added into TotalAsset by this class.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FundBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FundBalance, value); }
        }

        /// <summary>
        /// 账户客户价值
        /// </summary>
        public double AssetBalance
        {
            // Stored as received, with no link to NetAsset or TotalAsset.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AssetBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssetBalance, value); }
        }

        /// <summary>
        /// 账户授信额度
        /// </summary>
        public double CreditQuota
        {
            // Separate from TotalCredit, EnableQuota and OccurQuota; none of these is kept in step
            // with the others.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CreditQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CreditQuota, value); }
        }

        /// <summary>
        /// 资金负债合计
        /// </summary>
        public double FundDebt
        {
            // Separate from FiTotalDebit, which has a similar summary; setting one does not affect
            // the other.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FundDebt); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FundDebt, value); }
        }

        /// <summary>
        /// 股票负债合计
        /// </summary>
        public double StockDebt
        {
            // Independent of SlTotalDebts, with its own storage.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => StockDebt); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> StockDebt, value); }
        }

        /// <summary>
        /// 资金期间息费
        /// </summary>
        public double FundInterestFee
        {
            // Not added into SumCompactInterest or CompactInterest here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FundInterestFee); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FundInterestFee, value); }
        }

        /// <summary>
        /// 股票期间息费
        /// </summary>
        public double StockInterestFee
        {
            // Counterpart of FundInterestFee with its own storage.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => StockInterestFee); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> StockInterestFee, value); }
        }

        /// <summary>
        /// 融券冻结总金额
        /// </summary>
        public double ShortsellTotalBalance
        {
            // Not derived from ShortsellAvailBalance plus ShortsellFrozenBalance; the caller
            // supplies the total itself.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => ShortsellTotalBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> ShortsellTotalBalance, value); }
        }

        /// <summary>
        /// 融券冻结可用金额
        /// </summary>
        public double ShortsellAvailBalance
        {
            // Shares its summary with ShortsellFrozenBalance, but the two are different properties
            // holding different stored values.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => ShortsellAvailBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> ShortsellAvailBalance, value); }
        }

        /// <summary>
        /// 融券冻结可用金额
        /// </summary>
        public double ShortsellFrozenBalance
        {
            // Carries the same summary as ShortsellAvailBalance; go by the property name, since
            // each reads its own storage.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => ShortsellFrozenBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> ShortsellFrozenBalance, value); }
        }

        /// <summary>
        /// 账户可用额度
        /// </summary>
        public double EnableQuota
        {
            // Not computed from CreditQuota minus OccurQuota; it returns only its stored value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => EnableQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> EnableQuota, value); }
        }

        /// <summary>
        /// 已使用额度
        /// </summary>
        public double OccurQuota
        {
            // No check keeps this below CreditQuota; any double is passed through.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => OccurQuota); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> OccurQuota, value); }
        }

        /// <summary>
        /// 融券市值合计
        /// </summary>
        public double RealSloValue
        {
            // Separate from SloMarketValue, and no sum of positions is formed here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => RealSloValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> RealSloValue, value); }
        }

        /// <summary>
        /// 担保比例
        /// </summary>
        public double AssurescaleRatio
        {
            // A third ratio next to PerAssurescaleValue and PreAssurescaleValue, all stored
            // independently.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AssurescaleRatio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssurescaleRatio, value); }
        }

        /// <summary>
        /// 总盈亏
        /// </summary>
        public double TotalIncomeBalance
        {
            // Not the sum of FinIncome and SloIncome; the class returns whatever was set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => TotalIncomeBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> TotalIncomeBalance, value); }
        }

        /// <summary>
        /// 追偿金额
        /// </summary>
        public double AppendBalance
        {
            // A plain stored amount with no sign check.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AppendBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AppendBalance, value); }
        }

        /// <summary>
        /// 融资负债本金
        /// </summary>
        public double CsfcFinDebit
        {
            // The four Csfc properties mirror FinCompactFare, SloCompactFare, FinCompactInterest
            // and SloCompactInterest in their summaries. Each is stored separately, and nothing
            // copies values between the two sets.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CsfcFinDebit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CsfcFinDebit, value); }
        }

        /// <summary>
        /// 融券负债本金
        /// </summary>
        public double CsfcSloDebit
        {
            // Independent of SloCompactFare, even though their summaries match.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CsfcSloDebit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CsfcSloDebit, value); }
        }

        /// <summary>
        /// 融资负债利息
        /// </summary>
        public double CsfcFinOtherFare
        {
            // Its storage is apart from FinCompactInterest; set both if both are displayed.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CsfcFinOtherFare); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CsfcFinOtherFare, value); }
        }

        /// <summary>
        /// 融借负债利息
        /// </summary>
        public double CsfcSloOtherFare
        {
            // Separate from SloCompactInterest and from CompactInterest.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CsfcSloOtherFare); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CsfcSloOtherFare, value); }
        }

        /// <summary>
        /// 待忠金额
        /// </summary>
        public double AssertBalance
        {
            // Returns whatever amount its setter last received; no other property influences it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AssertBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssertBalance, value); }
        }

        /// <summary>
        /// 清算金额
        /// </summary>
        public double ClearBalance
        {
            // A stored double that no other member reads or updates.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => ClearBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> ClearBalance, value); }
        }

        /// <summary>
        /// 融资、融券负债利息
        /// </summary>
        public double CompactInterest
        {
            // Not the sum of the per-group interest properties; it is set on its own.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => CompactInterest); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> CompactInterest, value); }
        }

        /// <summary>
        /// 账号
        /// </summary>
        public string AccountCode
        {
            // A string with no format check; it is not compared with FundAccount or ClientId here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => AccountCode); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AccountCode, value); }
        }

        /// <summary>
        /// 资产编号
        /// </summary>
        public string AssetNo
        {
            // Kept as text like the other identifiers, so its characters are returned exactly as
            // set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => AssetNo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> AssetNo, value); }
        }

        /// <summary>
        /// 各项交收费用
        /// </summary>
        public double FeeDebit
        {
            // Not added into TotalDebit or OtherDebit by this class.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => FeeDebit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> FeeDebit, value); }
        }

        /// <summary>
        /// 其他负债
        /// </summary>
        public double OtherDebit
        {
            // Separate from OtherCompactBalance and FeeDebit; each holds its own value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => OtherDebit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> OtherDebit, value); }
        }

        /// <summary>
        /// 产生的利息
        /// </summary>
        public double DebitInterest
        {
            // The last property follows the same pattern as every other. Its getter and setter
            // lambdas both name DebitInterest, and it is stored apart from all the interest
            // properties above.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => DebitInterest); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(()=> DebitInterest, value); }
        }

    }
}
