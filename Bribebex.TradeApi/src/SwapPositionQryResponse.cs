/*
 * Describes one position record returned by a swap position query, as an object that XmlSerializer
 * fills from the XML elements named in each property's XmlElement attribute. Most properties keep
 * their value through BindableBase's GetValue and SetValue, each call naming its property with a
 * lambda. ExchangeTypeTrans, HoldTypeTrans, AssetProp and every property from CostPrice down use
 * private backing fields instead. Several quantities come twice, once as an int element and once
 * as a separate double element, and nothing here keeps the two in step.
 */
using System.Xml.Serialization;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 互换头寸查询响应
    /// </summary>
    public class SwapPositionQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        [XmlElement("fundAccount", DataType = "string")]
        public string FundAccount
        {
            // The lambda only names the property to the base class; this class declares no field
            // for FundAccount, so the value lives behind GetValue/SetValue, and the same pattern
            // repeats for every property written this way below.
            get => GetValue(() => FundAccount);
            set => SetValue(() => FundAccount, value);
        }

        /// <summary>
        /// 合同ID
        /// </summary>
        [XmlElement("contractId", DataType = "string")]
        public string ContractId
        {
            // contractId, ultraContractId and parentContractId are three independent elements;
            // nothing in this class links or checks them against each other.
            get => GetValue(() => ContractId);
            set => SetValue(() => ContractId, value);

        }
        /// <summary>
        /// 母合同ID
        /// </summary>
        [XmlElement("ultraContractId", DataType = "string")]
        public string UltraContractId
        {
            get => GetValue(() => UltraContractId);
            set => SetValue(() => UltraContractId, value);

        }
        /// <summary>
        /// 交易种类
        /// </summary>
        [XmlElement("exchangeType", DataType = "string")]
        public string ExchangeType
        {
            get => GetValue(() => ExchangeType);
            set => SetValue(() => ExchangeType, value);
        }
        /// <summary>
        /// _exchangeTypeTrans is a plain field, so writes to ExchangeTypeTrans skip SetValue. The
        /// property has no XmlElement attribute, so XmlSerializer, which maps public read/write
        /// properties by default, binds it to an element named ExchangeTypeTrans. Nothing here
        /// derives it from ExchangeType.
        /// </summary>
        private string _exchangeTypeTrans;
		/// <summary>
        /// 交易种类转换
        /// </summary>
        public string ExchangeTypeTrans { get => _exchangeTypeTrans; set => _exchangeTypeTrans = value; }
        /// <summary>
        /// 资产类型
        /// </summary>
        [XmlElement("assetType")]
        public char AssetType
        {
            // The property is a char, so the mapped value must fit a single character.
            get => GetValue(() => AssetType);
            set => SetValue(() => AssetType, value);

        }
        /// <summary>
        /// 证券代码-LegNo
        /// </summary>
        [XmlElement("securityCode", DataType = "string")]
        public string SecurityCode
        {
            get => GetValue(() => SecurityCode);
            set => SetValue(() => SecurityCode, value);
        }
        /// <summary>
        /// 持仓类型-数据字典
        /// </summary>
        [XmlElement("holdType")]
        public char HoldType
        {
            // HoldType keeps the raw one-character code; the readable form is held separately in
            // HoldTypeTrans.
            get => GetValue(() => HoldType);
            set => SetValue(() => HoldType, value);

        }
        /// <summary>
        /// Same arrangement as ExchangeTypeTrans: a plain field, no XmlElement attribute, mapped
        /// under its own property name and never filled from HoldType by this class.
        /// </summary>
        private string _holdTypeTrans;
		/// <summary>
        /// 持仓类型转换数据字典
        /// </summary>
        public string HoldTypeTrans { get => _holdTypeTrans; set => _holdTypeTrans = value; }
		/// <summary>
        /// 是否成交
        /// </summary>
        [XmlElement("crossFlag")]
        public char CrossFlag
        {
            // CrossFlag is a single char like AssetType and HoldType, so it can carry only a
            // one-character code.
            get => GetValue(() => CrossFlag);
            set => SetValue(() => CrossFlag, value);

        }
        /// <summary>
        /// 当前余额
        /// </summary>
        [XmlElement("currentAmount", DataType = "int")]
        public int CurrentAmount
        {
            // The element text must be a whole number in Int32 range; XmlSerializer rejects text
            // such as 100.5 or 3000000000 when reading, so fractional quantities can only travel
            // in the separate currentAmountDouble element.
            get => GetValue(() => CurrentAmount);
            set => SetValue(() => CurrentAmount, value);

        }
        /// <summary>
        /// 可用数量
        /// </summary>
        [XmlElement("enableAmount", DataType = "int")]
        public int EnableAmount
        {
            // enableAmount has the same Int32 limits; its double counterpart is
            // enableAmountDouble.
            get => GetValue(() => EnableAmount);
            set => SetValue(() => EnableAmount, value);

        }
        /// <summary>
        /// 已成开仓
        /// </summary>
        [XmlElement("realOpenAmount", DataType = "int")]
        public int RealOpenAmount
        {
            get => GetValue(() => RealOpenAmount);
            set => SetValue(() => RealOpenAmount, value);

        }
        /// <summary>
        /// 已成平仓
        /// </summary>
        [XmlElement("realDropAmount", DataType = "int")]
        public int RealDropAmount
        {
            get => GetValue(() => RealDropAmount);
            set => SetValue(() => RealDropAmount, value);

        }
        /// <summary>
        /// 应计收益 - 注：为取请求时的资金账户的累计应计损益
        /// </summary>
        [XmlElement("incomeBalance", DataType = "double")]
        public double IncomeBalance
        {
            // Read as xs:double in culture-independent form, so text like 1234.56 or -0.5 is
            // accepted with a decimal point, never a comma.
            get => GetValue(() => IncomeBalance);
            set => SetValue(() => IncomeBalance, value);

        }
        /// <summary>
        /// 成本价
        /// </summary>
        [XmlElement("costBalance", DataType = "double")]
        public double CostBalance
        {
            get => GetValue(() => CostBalance);
            set => SetValue(() => CostBalance, value);
        }
        /// <summary>
        /// 头寸详细
        /// </summary>
        [XmlElement("positionStr", DataType = "string")]
        public string PositionStr
        {
            // PositionStr is kept as the raw string from the response; nothing in this class
            // parses it.
            get => GetValue(() => PositionStr);
            set => SetValue(() => PositionStr, value);

        }
        /// <summary>
        /// 原始合约ID
        /// </summary>
        [XmlElement("parentContractId", DataType = "string")]
        public string ParentContractId
        {
            get => GetValue(() => ParentContractId);
            set => SetValue(() => ParentContractId, value);

        }
        /// <summary>
        /// 股东代码
        /// </summary>
        [XmlElement("accountCode", DataType = "string")]
        public string AccountCode
        {
            get => GetValue(() => AccountCode);
            set => SetValue(() => AccountCode, value);

        }
        /// <summary>
        /// 合约编号
        /// </summary>
        [XmlElement("assetNo", DataType = "string")]
        public string AssetNo
        {
            get => GetValue(() => AssetNo);
            set => SetValue(() => AssetNo, value);

        }
        /// <summary>
        /// 客户号
        /// </summary>
        [XmlElement("clientId", DataType = "string")]
        public string ClientId
        {
            get => GetValue(() => ClientId);
            set => SetValue(() => ClientId, value);

        }
        /// <summary>
        /// 可用开始资金
        /// </summary>
        [XmlElement("clearBeginAmount", DataType = "double")]
        public double ClearBeginAmount
        {
            get => GetValue(() => ClearBeginAmount);
            set => SetValue(() => ClearBeginAmount, value);
        }
        /// <summary>
        /// 开始资金-注：质押书编号
        /// </summary>
        [XmlElement("beginAmount", DataType = "double")]
        public double BeginAmount
        {
            get => GetValue(() => BeginAmount);
            set => SetValue(() => BeginAmount, value);

        }
        /// <summary>
        /// 冻结数量  -注：证券数量，交割权证等的冻结数量
        /// </summary>
        [XmlElement("frozenAmount", DataType = "double")]
        public double FrozenAmount
        {
            get => GetValue(() => FrozenAmount);
            set => SetValue(() => FrozenAmount, value);

        }
        /// <summary>
        /// 下单开仓
        /// </summary>
        [XmlElement("orderOpenQty", DataType = "double")]
        public double OrderOpenQty
        {
            get => GetValue(() => OrderOpenQty);
            set => SetValue(() => OrderOpenQty, value);

        }
        /// <summary>
        /// 下单平仓
        /// </summary>
        [XmlElement("orderCloseQty", DataType = "double")]
        public double OrderCloseQty
        {
            get => GetValue(() => OrderCloseQty);
            set => SetValue(() => OrderCloseQty, value);

        }

		
        /// <summary>
        /// 港股股票名称
        /// </summary>
        [XmlElement("securityName", DataType = "string")]
        public string SecurityName
        {
            get => GetValue(() => SecurityName);
            set => SetValue(() => SecurityName, value);
        }
        /// <summary>
        /// AssetProp is the only char property stored in a plain field rather than through
        /// GetValue/SetValue.
        /// </summary>
        private char _assetProp;
        /// <summary>
        /// 证券类型属性:只有７：期权(指的是：股票期权，ETF期权)需要传入，旧格式不传 ，原：期权属性
        /// </summary>
        [XmlElement("assetProp")]
        public char AssetProp
        {
            get => _assetProp;
            set => _assetProp = value;
        }
		/// <summary>
        /// 资金类型-数据字典 港股_港币,美股_美元
        /// </summary>
        [XmlElement("moneyType")]
        public char MoneyType
        {
            // MoneyType holds a one-character code, like the other char properties read through
            // GetValue/SetValue.
            get => GetValue(() => MoneyType);
            set => SetValue(() => MoneyType, value);
        }
        /// <summary>
        /// 当日盈亏-注：从期权市值中取出
        /// </summary>
        [XmlElement("nominalCptP", DataType = "double")]
        public double NominalCptP
        {
            // nominalCptP and nominalCpt are separate elements with separate properties; neither
            // is computed from the other here.
            get => GetValue(() => NominalCptP);
            set => SetValue(() => NominalCptP, value);
        }
        /// <summary>
        /// 浮动盈亏-注：浮动盈亏-注：从期权市值中取出
        /// </summary>
        [XmlElement("nominalCpt", DataType = "double")]
        public double NominalCpt
        {
            get => GetValue(() => NominalCpt);
            set => SetValue(() => NominalCpt, value);
        }
        /// <summary>
        /// 合同品种
        /// </summary>
        [XmlElement("prodName", DataType = "string")]
        public string ProdName
        {
            get => GetValue(() => ProdName);
            set => SetValue(() => ProdName, value);
        }
        /// <summary>
        /// 客户名称
        /// </summary>
        [XmlElement("clientName", DataType = "string")]
        public string ClientName
        {
            get => GetValue(() => ClientName);
            set => SetValue(() => ClientName, value);
        }
        /// <summary>
        /// 所持数量
        /// </summary>
        [XmlElement("currentAmountDouble", DataType = "double")]
        public double CurrentAmountDouble
        {
            // currentAmountDouble is a separate element from currentAmount; the class copies
            // nothing between CurrentAmount and CurrentAmountDouble, so a response carrying only
            // one of them leaves the other unset.
            get => GetValue(() => CurrentAmountDouble);
            set => SetValue(() => CurrentAmountDouble, value);
        }
        /// <summary>
        /// 可平数量
        /// </summary>
        [XmlElement("enableAmountDouble", DataType = "double")]
        public double EnableAmountDouble
        {
            get => GetValue(() => EnableAmountDouble);
            set => SetValue(() => EnableAmountDouble, value);
        }
        /// <summary>
        /// 已成开仓数量
        /// </summary>
        [XmlElement("realOpenAmountDouble", DataType = "double")]
        public double RealOpenAmountDouble
        {
            get => GetValue(() => RealOpenAmountDouble);
            set => SetValue(() => RealOpenAmountDouble, value);
        }
        /// <summary>
        /// 已成平仓数量
        /// </summary>
        [XmlElement("realDropAmountDouble", DataType = "double")]
        public double RealDropAmountDouble
        {
            get => GetValue(() => RealDropAmountDouble);
            set => SetValue(() => RealDropAmountDouble, value);
        }
        /// <summary>
        /// From here to the end every property keeps its value in a private field rather than
        /// through GetValue/SetValue, so whatever SetValue does in the base class does not run when
        /// these are assigned.
        /// </summary>
        private double _costPrice;
		/// <summary>
        /// 期权市值/证券市值 - 注：取请求时的资金账户的市值
        /// </summary>
        [XmlElement("costPrice", DataType = "double")]
        public double CostPrice
        {
            get => _costPrice;
            set => _costPrice = value;
        }
        private double _marketValue;
		/// <summary>
        /// 市值 - 注：取请求时的资金账户的市值
        /// </summary>
        [XmlElement("marketValue", DataType = "double")]
        public double MarketValue
        {
            get => _marketValue;
            set => _marketValue = value;
        }
        private string _stockAccount;
        /// <summary>
        /// 证券账户
        /// </summary>
        [XmlElement("stockAccount", DataType = "string")]
        public string StockAccount
        {
            get => _stockAccount;
            set => _stockAccount = value;
        }
        private string _stockName;
		/// <summary>
        /// 证券名称
        /// </summary>
        [XmlElement("stockName", DataType = "string")]
        public string StockName
        {
            get => _stockName;
            set => _stockName = value;
        }
        private string _stockType;
        /// <summary>
        /// 证券类型
        /// </summary>
        [XmlElement("stockType", DataType = "string")]
        public string StockType
        {
            get => _stockType;
            set => _stockType = value;
        }
		/// <summary>
		/// impawnAmount is read as Int32, so the whole-number and range rule described for
		/// CurrentAmount applies here too.
		/// </summary>
		private int _impawnAmount;
		/// <summary>
        /// 质押数量
        /// </summary>
        [XmlElement("impawnAmount", DataType = "int")]
        public int ImpawnAmount
        {
            get => _impawnAmount;
            set => _impawnAmount = value;
        }
        private double _buyCost;
		/// <summary>
        /// 买入成本
        /// </summary>
        [XmlElement("buyCost", DataType = "double")]
        public double BuyCost
        {
            get => _buyCost;
            set => _buyCost = value;
        }
        /// <summary>
        /// blockRealQuota is also read as Int32 and has no double counterpart in this class.
        /// </summary>
        private int _blockRealQuota;
		/// <summary>
        /// 备兑数量
        /// </summary>
        [XmlElement("blockRealQuota", DataType = "int")]
        public int BlockRealQuota
        {
            get => _blockRealQuota;
            set => _blockRealQuota = value;
        }

        /// <summary>
        /// HedgeType is kept as a string, unlike the single-character codes held in char
        /// properties.
        /// </summary>
        private string _hedgeType;
        /// <summary>
        /// 对冲类型
        /// </summary>
        [XmlElement("hedgeType", DataType = "string")]
        public string HedgeType
        {
            get => _hedgeType;
            set => _hedgeType = value;
        }
    }
}
