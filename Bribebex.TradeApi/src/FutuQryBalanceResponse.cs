/*
 * Holds one futures account balance reply as properties that Newtonsoft.Json maps to and from JSON
 * keys, adding no methods and computing nothing from one field to another. The properties from
 * TotalBalance through AssetNo keep no storage here and read and write through GetValue and
 * SetValue inherited from Response. HSFlag, MoneyType and FundAccount through RepoBalance are
 * plain auto-properties that bypass that pair. Every property uses DefaultValueHandling.Ignore, so
 * on serialization a value equal to its type default (0.0, false, null or '\0') is left out.
 * Several C# names differ from the JSON keys they carry.
 */
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货账户响应
    /// </summary>
    public class FutuQryBalanceResponse : Response
    {
        /// <summary>
        /// 自营投机资金标志
        /// </summary>
        [JsonProperty("HSFlag",DefaultValueHandling= DefaultValueHandling.Ignore)]
        public bool HSFlag { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        [JsonProperty("MoneyType", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string MoneyType { get; set; }
        /// <summary>
        /// 资金余额(期初余额)=昨日权益
        /// </summary>
        [JsonProperty("BeginBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double TotalBalance
        {
            // The JSON key "BeginBalance" fills this property, while the C# property named
            // BeginBalance reads "PreNetAsset", so match by key and not by name when mapping.
            get
            {
                // No field backs this getter; the lambda naming this same property tells the
                // inherited GetValue which value to return, so a copied accessor must name its own
                // property.
                return GetValue(() => TotalBalance);
            }
            set
            {
                // Writes go through the inherited SetValue under the same property lambda as the
                // getter, so the two accessors must always name the same property.
                SetValue(() => TotalBalance, value);
            }
        }
        /// <summary>
        /// 账户权益=静态权益
        /// </summary>
        [JsonProperty("NetAsset", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double TotalAsset
        {
            // Filled from the key "NetAsset"; the C# property named NetAsset reads
            // "NetAssetValue", so the two names are crossed between JSON and C#.
            get
            {
                return GetValue(() => TotalAsset);
            }
            set
            {
                SetValue(() => TotalAsset, value);
            }
        }
        /// <summary>
        /// 证券市值
        /// </summary>
        [JsonProperty("HoldProfit", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double HoldBanlance
        {
            // Reads the JSON key "HoldProfit", so {"HoldProfit":120.5,"IncomePandL":-30} gives
            // HoldBanlance 120.5 and HoldProfit -30.
            get
            {
                return GetValue(() => HoldBanlance);
            }
            // Because of DefaultValueHandling.Ignore, a value of 0.0 set here leaves "HoldProfit"
            // out of the serialized JSON entirely, so readers of that output must treat a missing
            // key as zero.
            set
            {
                SetValue(() => HoldBanlance, value);
            }
        }

        /// <summary>
        /// 发生额(入金)
        /// </summary>
        [JsonProperty("FundIn", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double FundIn
        {
            // Deposits and withdrawals are kept as two separate amounts under "FundIn" and
            // "FundOut"; the class does not net them.
            get
            {
                return GetValue(() => FundIn);
            }
            set
            {
                SetValue(() => FundIn, value);
            }
        }
        /// <summary>
        /// 发生额(出金)
        /// </summary>
        [JsonProperty("FundOut", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double FundOut
        {
            // Like FundIn, this passes the received figure through unchanged; any net flow such as
            // FundIn minus FundOut is left to the caller.
            get
            {
                return GetValue(() => FundOut);
            }
            set
            {
                SetValue(() => FundOut, value);
            }
        }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        [JsonProperty("IncomePandL", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double HoldProfit
        {
            // Filled from "IncomePandL", not from "HoldProfit", which goes to HoldBanlance.
            get
            {
                return GetValue(() => HoldProfit);
            }
            set
            {
                SetValue(() => HoldProfit, value);
            }
        }
        /// <summary>
        /// 平仓盈亏
        /// </summary>
        [JsonProperty("PandL", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double DropProfit
        {
            // Closed-position profit arrives under "PandL" and is stored through the same
            // inherited GetValue and SetValue pair as the other accessor-backed amounts.
            get
            {
                return GetValue(() => DropProfit);
            }
            set
            {
                SetValue(() => DropProfit, value);
            }
        }
        /// <summary>
        /// 可用资金
        /// </summary>
        [JsonProperty("Balance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double CurrentBalance
        {
            // Maps the key "Balance", so available funds arrive under a shorter key than the
            // property name suggests.
            get
            {
                return GetValue(() => CurrentBalance);
            }
            set
            {
                SetValue(() => CurrentBalance, value);
            }
        }
        /// <summary>
        /// 可取资金
        /// </summary>
        [JsonProperty("WithdrawQuota", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double EnableBalance
        {
            // Withdrawable funds come from "WithdrawQuota"; this is separate from the
            // auto-properties FetchBalance and FundBalance further down, which read their own
            // keys.
            get
            {
                return GetValue(() => EnableBalance);
            }
            set
            {
                SetValue(() => EnableBalance, value);
            }
        }
        /// <summary>
        /// 最新净值 = 动态权益/NAV=动态权益/静态权益
        /// </summary>
        [JsonProperty("NetAssetValue", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double NetAsset
        {
            // Only carries the ratio received under "NetAssetValue"; it is not derived from
            // TotalAsset here. Per the summary formula, dynamic equity 1,050,000 over static
            // equity 1,000,000 would arrive as 1.05.
            get
            {
                return GetValue(() => NetAsset);
            }
            // Setting 0.0 drops "NetAssetValue" on serialization, which cannot be told apart from
            // a reply that never sent the ratio.
            set
            {
                SetValue(() => NetAsset, value);
            }
        }
        /// <summary>
        /// 昨日净值 = 昨日权益/昨日
        /// </summary>
        [JsonProperty("PreNetAsset", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double BeginBalance
        {
            // Holds the previous day's net value from "PreNetAsset", not the opening balance,
            // which is in TotalBalance.
            get
            {
                return GetValue(() => BeginBalance);
            }
            set
            {
                SetValue(() => BeginBalance, value);
            }
        }
        /// <summary>
        /// 期货权益= 期货总计
        /// </summary>
        [JsonProperty("TotalValue", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double FutuAsset
        {
            // The futures total arrives under "TotalValue".
            get
            {
                return GetValue(() => FutuAsset);
            }
            set
            {
                SetValue(() => FutuAsset, value);
            }
        }
        /// <summary>
        /// 股票权益
        /// </summary>
        [JsonProperty("stockinterest", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double StockAsset
        {
            // The JSON keys from here through "othervalue" are lowercase. Newtonsoft matches
            // property names without regard to case when reading, but it writes them exactly as
            // given in JsonProperty.
            get
            {
                return GetValue(() => StockAsset);
            }
            set
            {
                SetValue(() => StockAsset, value);
            }
        }
        /// <summary>
        /// 期货权利仓债
        /// </summary>
        [JsonProperty("prfinterest", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double BondAsset
        {
            // Filled from "prfinterest".
            get
            {
                return GetValue(() => BondAsset);
            }
            set
            {
                SetValue(() => BondAsset, value);
            }
        }
        /// <summary>
        /// 基金权益
        /// </summary>
        [JsonProperty("totalfund", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double FundAsset
        {
            // Filled from the lowercase key "totalfund".
            get
            {
                return GetValue(() => FundAsset);
            }
            set
            {
                SetValue(() => FundAsset, value);
            }
        }
        /// <summary>
        /// 期货权益
        /// </summary>
        [JsonProperty("repo", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double RepoAsset
        {
            // Reads the key "repo".
            get
            {
                return GetValue(() => RepoAsset);
            }
            set
            {
                SetValue(() => RepoAsset, value);
            }
        }
        /// <summary>
        /// 期权权益
        /// </summary>
        [JsonProperty("optionvalue", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double OptionAsset
        {
            // Option equity comes from "optionvalue".
            get
            {
                return GetValue(() => OptionAsset);
            }
            set
            {
                SetValue(() => OptionAsset, value);
            }
        }
        /// <summary>
        /// 其他权益
        /// </summary>
        [JsonProperty("othervalue", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double OtherAsset
        {
            // Reads "othervalue", the last of the lowercase-keyed amounts stored through GetValue
            // and SetValue.
            get
            {
                return GetValue(() => OtherAsset);
            }
            set
            {
                SetValue(() => OtherAsset, value);
            }
        }
        /// <summary>
        /// 客户号(主资金账号)
        /// </summary>
        [JsonProperty("AccountCode", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AccountCode
        {
            // For this string the default under DefaultValueHandling.Ignore is null, so a null
            // code is left out on serialization while an empty string is still written.
            get
            {
                return GetValue(() => AccountCode);
            }
            set
            {
                SetValue(() => AccountCode, value);
            }
        }
        /// <summary>
        /// 期货账号(CustomerCode)
        /// </summary>
        [JsonProperty("AssetNo", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AssetNo
        {
            // Holds the futures account number from the key "AssetNo". Like AccountCode, it is a
            // string stored through the inherited GetValue and SetValue, so null is omitted on
            // serialization.
            get
            {
                return GetValue(() => AssetNo);
            }
            // This is the last property stored through SetValue; the auto-properties that follow
            // store their values directly, so any logic in the inherited pair does not reach them.
            set
            {
                SetValue(() => AssetNo, value);
            }
        }
        /// <summary>
        /// 资金账户
        /// </summary>
        [JsonProperty("FundAccount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string FundAccount { get; set; }
        /// <summary>
        /// 可提资金
        /// </summary>
        [JsonProperty("FetchBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double FetchBalance { get; set; }
        /// <summary>
        /// 资产余额
        /// </summary>
        [JsonProperty("AssetBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double AssetBalance { get; set; }
        /// <summary>
        /// 当期可取
        /// </summary>
        [JsonProperty("FundBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double FundBalance { get; set; }
        /// <summary>
        /// 可用资金
        /// </summary>
        [JsonProperty("HkEnableBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double HkEnableBalance { get; set; }
        /// <summary>
        /// 产品总市值
        /// </summary>
        [JsonProperty("ProdMarketValue", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double ProdMarketValue { get; set; }
        /// <summary>
        /// 证券市值
        /// </summary>
        [JsonProperty("MarketValue", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double MarketValue { get; set; }
        /// <summary>
        /// 现金资产
        /// </summary>
        [JsonProperty("CashAsset", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double CashAsset { get; set; }
        /// <summary>
        /// 冻结金额
        /// </summary>
        [JsonProperty("FrozenBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double FrozenBalance { get; set; }
        /// <summary>
        /// 资产属性
        /// </summary>
        [JsonProperty("AssetProp", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public char AssetProp { get; set; }
        /// <summary>
        /// 解冻金额
        /// </summary>
        [JsonProperty("UnfrozenBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double UnfrozenBalance { get; set; }
        /// <summary>
        /// 冻结保证金
        /// </summary>
        [JsonProperty("FrozenBailBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double FrozenBailBalance { get; set; }
        /// <summary>
        /// 可用保证金
        /// </summary>
        [JsonProperty("EnableBailBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double EnableBailBalance { get; set; }
        /// <summary>
        /// 利息金额
        /// </summary>
        [JsonProperty("UncomeBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double UncomeBalance { get; set; }
        /// <summary>
        /// 转质押金额
        /// </summary>
        [JsonProperty("RepoBalance", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double RepoBalance { get; set; }
    }
}
