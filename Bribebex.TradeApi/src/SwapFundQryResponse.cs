/*
 * Holds the fields of one fund or asset query reply as a bindable object that implements
 * IResponse. Most of its properties read and write through the BindableBase parent's GetValue and
 * SetValue, each call passing a lambda that refers back to the same property. Five properties keep
 * their values in private fields instead and never call the parent. No member computes one balance
 * from another, and no set depends on another having run first, so properties can be filled in any
 * order.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Inherits BindableBase for the GetValue/SetValue calls that most properties use, and
    /// implements IResponse, as do the heartbeat, login and logout reply classes that follow.
    /// </summary>
    public class SwapFundQryResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// Backing store for AssetProp; as a plain char it reads as '\0' until a value is assigned,
        /// and writes to it go around the base class.
        /// </summary>
        private char assetProp;
        /// <summary>
        /// Backing store for AccountCode; null until set, and unlike CapAcctCode or FundAccount it
        /// is not kept through the base class.
        /// </summary>
        private string accountCode;
        /// <summary>
        /// Backing store for HkEnableBalance, starting at 0.0; kept apart from EnableBalance, which
        /// goes through the base class, so setting one never changes the other.
        /// </summary>
        private double hkEnableBalance;
        /// <summary>
        /// Backing store for CashAsset; starts at 0.0 and is not derived from NetCashBal,
        /// FundBalance or any other member.
        /// </summary>
        private double cashAsset;
        /// <summary>
        /// Backing store for RepoBalance; starts at 0.0 like the other field-backed doubles.
        /// </summary>
        private double repoBalance;
        /// <summary>
        /// Same name and type as SwapLoginResponse.FundAccount, but the two are separate objects;
        /// nothing here copies the value from a login reply into a query reply.
        /// </summary>
        public string FundAccount
        {
            // NoInlining stops the JIT from inlining this accessor into its callers, so each get
            // and set runs as a real call; every accessor of the reply classes that declare
            // properties carries the same attribute.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The lambda refers back to this same property and is only handed to GetValue,
                // with the type argument string matching the property type; if the property's type
                // changes, the type argument must change with it.
                return base.GetValue<string>(() => FundAccount);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Uses the same lambda as the getter, so both accessors refer to the same
                // property; the third argument is null cast to System.Action, so no callback is
                // passed.
                base.SetValue<string>(() => FundAccount, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// A plain string field of the reply; this class does no null or format check, so a missing
        /// id reaches callers as whatever GetValue returns.
        /// </summary>
        public string ContractId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => ContractId);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => ContractId, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// Kept as a string rather than an enum, so this class accepts any value assigned and does
        /// no validation of it.
        /// </summary>
        public string MoneyType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => MoneyType);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => MoneyType, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// Amounts in this class are double, so sums that callers build from them can carry binary
        /// rounding error: 0.1 + 0.2 gives 0.30000000000000004, not 0.3.
        /// </summary>
        public double CurrentBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => CurrentBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => CurrentBalance, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// Nothing here ties EnableBalance to CurrentBalance, FrozenBalance or FetchBalance; each
        /// is set on its own.
        /// </summary>
        public double EnableBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => EnableBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => EnableBalance, value, (System.Action)(null));
            }
        }
        public double FetchBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => FetchBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => FetchBalance, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// FrozenBalance, UnfrozenBalance and FreezedFund are three independent properties; the
        /// class keeps no relation between them, so any sum or difference must be computed by the
        /// caller.
        /// </summary>
        public double FrozenBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => FrozenBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => FrozenBalance, value, (System.Action)(null));
            }
        }
        public double UnfrozenBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => UnfrozenBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => UnfrozenBalance, value, (System.Action)(null));
            }
        }
        public double UncomeBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => UncomeBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => UncomeBalance, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// This class enforces no bound, so zero or negative values are not rejected here.
        /// </summary>
        public double MaxQuota
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => MaxQuota);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => MaxQuota, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// FrozenBailBalance and EnableBailBalance are set independently; neither setter touches
        /// the other.
        /// </summary>
        public double FrozenBailBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => FrozenBailBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => FrozenBailBalance, value, (System.Action)(null));
            }
        }
        public double EnableBailBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => EnableBailBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => EnableBailBalance, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// No sign check: a negative value is handed to SetValue exactly like a positive one.
        /// </summary>
        public double CloseProfit
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => CloseProfit);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => CloseProfit, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// Field-backed, so its setter calls no base method; the AssetProp of SwapLoginResponse
        /// goes through the base class instead, so the two behave differently on set.
        /// </summary>
        public char AssetProp
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Returns '\0' if the property was never assigned, which callers must tell apart
                // from a real code character.
                return assetProp;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Plain field write: SetValue is not called, so nothing but the field changes.
                assetProp = value;
            }
        }
        /// <summary>
        /// Field-backed string; its getter returns null until the setter runs.
        /// </summary>
        public string AccountCode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return accountCode;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Stores the reference as given, including null or an empty string.
                accountCode = value;
            }
        }
        /// <summary>
        /// Not derived from FundBalance, MarketValue or any other property in this class; it holds
        /// only what is assigned.
        /// </summary>
        public double AssetBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => AssetBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => AssetBalance, value, (System.Action)(null));
            }
        }
        public double FundBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => FundBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => FundBalance, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// Field-backed double; it reads 0.0 when the reply never set it, which looks the same as a
        /// real zero balance.
        /// </summary>
        public double HkEnableBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return hkEnableBalance;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Direct field write that bypasses SetValue, as CashAsset and RepoBalance also do.
                hkEnableBalance = value;
            }
        }
        /// <summary>
        /// Field-backed; reads 0.0 until set.
        /// </summary>
        public double CashAsset
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return cashAsset;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                cashAsset = value;
            }
        }
        /// <summary>
        /// ProdMarketValue and MarketValue are distinct properties; this class never adds one into
        /// the other.
        /// </summary>
        public double ProdMarketValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => ProdMarketValue);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => ProdMarketValue, value, (System.Action)(null));
            }
        }
        public double MarketValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => MarketValue);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => MarketValue, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// Not recomputed from the asset and balance properties when they change; it holds only
        /// what is assigned.
        /// </summary>
        public double NetAsset
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => NetAsset);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => NetAsset, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// Same name as SwapLoginResponse.ClientId; the objects do not share it, so a query reply
        /// has no client id unless it is set here as well.
        /// </summary>
        public string ClientId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => ClientId);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => ClientId, value, (System.Action)(null));
            }
        }
        public double SettledFund
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => SettledFund);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => SettledFund, value, (System.Action)(null));
            }
        }
        public double BeginBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => BeginBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => BeginBalance, value, (System.Action)(null));
            }
        }
        public double FreezedFund
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => FreezedFund);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => FreezedFund, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// RealBuyBalance and RealSellBalance are separate doubles going through the base class;
        /// this class holds no net figure of the two.
        /// </summary>
        public double RealBuyBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => RealBuyBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => RealBuyBalance, value, (System.Action)(null));
            }
        }
        public double RealSellBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => RealSellBalance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => RealSellBalance, value, (System.Action)(null));
            }
        }
        public string ProdName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => ProdName);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => ProdName, value, (System.Action)(null));
            }
        }
        public string ClientName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => ClientName);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => ClientName, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// Goes through the base class with no link to CashAsset, which is field-backed.
        /// </summary>
        public double NetCashBal
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => NetCashBal);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => NetCashBal, value, (System.Action)(null));
            }
        }
        public double ContractVal
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => ContractVal);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => ContractVal, value, (System.Action)(null));
            }
        }
        public double InitMarginavl
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<double>(() => InitMarginavl);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<double>(() => InitMarginavl, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// CapAcctCode and KeyCapAcctId are both strings going through the base class, separate
        /// from the field-backed AccountCode.
        /// </summary>
        public string CapAcctCode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => CapAcctCode);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => CapAcctCode, value, (System.Action)(null));
            }
        }
        public string KeyCapAcctId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => KeyCapAcctId);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => KeyCapAcctId, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// The last of the five field-backed properties; like the others it never calls the base
        /// class.
        /// </summary>
        public double RepoBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return repoBalance;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Plain assignment, as in the other field-backed setters.
                repoBalance = value;
            }
        }
    }
}
