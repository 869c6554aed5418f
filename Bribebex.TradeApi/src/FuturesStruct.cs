namespace Bribebex.TradeApi
{
	/// <summary>
	/// 异常行为风控触发因子信息
	/// </summary>
	public class AbnormalBehaviorRiskTriggerInfo
	{
		/// <summary>
		/// StockCode，长度23
		/// </summary>
		private string stockCode;
		/// <summary>
		/// StockCode，长度23
		/// </summary>
		public string StockCode { get => stockCode; set => stockCode = value; }
		/// <summary>
		/// ExchangeType，长度16
		/// </summary>
		private string exchangeType;
		/// <summary>
		/// ExchangeType，长度16
		/// </summary>
		public string ExchangeType { get => exchangeType; set => exchangeType = value; }
		/// <summary>
		/// RiskIndexType
		/// </summary>
		private char riskIndexType;
		/// <summary>
		/// RiskIndexType
		/// </summary>
		public char RiskIndexType { get => riskIndexType; set => riskIndexType = value; }
		/// <summary>
		/// RiskIndexId，长度51
		/// </summary>
		private string riskIndexId;
		/// <summary>
		/// RiskIndexId，长度51
		/// </summary>
		public string RiskIndexId { get => riskIndexId; set => riskIndexId = value; }
		/// <summary>
		/// RiskIndexDetailId
		/// </summary>
		private string riskIndexDetailId;
		/// <summary>
		/// RiskIndexDetailId
		/// </summary>
		public string RiskIndexDetailId { get => riskIndexDetailId; set => riskIndexDetailId = value; }
		/// <summary>
		/// RiskIndexDescription
		/// </summary>
		private string riskIndexDescription;
		/// <summary>
		/// RiskIndexDescription
		/// </summary>
		public string RiskIndexDescription { get => riskIndexDescription; set => riskIndexDescription = value; }
		/// <summary>
		/// RiskParameterA
		/// </summary>
		private double riskParameterA;
		/// <summary>
		/// RiskParameterA
		/// </summary>
		public double RiskParameterA { get => riskParameterA; set => riskParameterA = value; }
		/// <summary>
		/// RiskParameterB
		/// </summary>
		private double riskParameterB;
		/// <summary>
		/// RiskParameterB
		/// </summary>
		public double RiskParameterB { get => riskParameterB; set => riskParameterB = value; }
		/// <summary>
		/// RiskParameterC
		/// </summary>
		private double riskParameterC;
		/// <summary>
		/// RiskParameterC
		/// </summary>
		public double RiskParameterC { get => riskParameterC; set => riskParameterC = value; }
		/// <summary>
		/// RiskParameterD
		/// </summary>
		private double riskParameterD;
		/// <summary>
		/// RiskParameterD
		/// </summary>
		public double RiskParameterD { get => riskParameterD; set => riskParameterD = value; }
		/// <summary>
		/// ParameterATrigger
		/// </summary>
		private double parameterATrigger;
		/// <summary>
		/// ParameterATrigger
		/// </summary>
		public double ParameterATrigger { get => parameterATrigger; set => parameterATrigger = value; }
		/// <summary>
		/// ParameterBTrigger
		/// </summary>
		private double parameterBTrigger;
		/// <summary>
		/// ParameterBTrigger
		/// </summary>
		public double ParameterBTrigger { get => parameterBTrigger; set => parameterBTrigger = value; }
		/// <summary>
		/// ParameterCTrigger
		/// </summary>
		private double parameterCTrigger;
		/// <summary>
		/// ParameterCTrigger
		/// </summary>
		public double ParameterCTrigger { get => parameterCTrigger; set => parameterCTrigger = value; }
		/// <summary>
		/// ParameterDTrigger
		/// </summary>
		private double parameterDTrigger;
		/// <summary>
		/// ParameterDTrigger
		/// </summary>
		public double ParameterDTrigger { get => parameterDTrigger; set => parameterDTrigger = value; }
	}

	/// <summary>
	/// 单代码交易定制策略交易合计返回信息
	/// </summary>
	public class AlgoBarSchemSumReturn
	{
		/// <summary>
		/// StockCode，长度23
		/// </summary>
		private string stockCode;
		/// <summary>
		/// StockCode，长度23
		/// </summary>
		public string StockCode { get => stockCode; set => stockCode = value; }
		/// <summary>
		/// ExchangeType，长度16
		/// </summary>
		private string exchangeType;
		/// <summary>
		/// ExchangeType，长度16
		/// </summary>
		public string ExchangeType { get => exchangeType; set => exchangeType = value; }
		/// <summary>
		/// 证券委托方向, EntrustBs， 长度1
		/// </summary>
		private string entrustBs;
		/// <summary>
		/// 证券委托方向, EntrustBs ， 长度1
		/// </summary>
		public string EntrustBs { get => entrustBs; set => entrustBs = value; }
		/// <summary>
		/// StrategyId，长度51
		/// </summary>
		private string strategyId;
		/// <summary>
		/// StrategyId，长度51
		/// </summary>
		public string StrategyId { get => strategyId; set => strategyId = value; }
		/// <summary>
		/// StrategyProviderId，长度51
		/// </summary>
		private string strategyProviderId;
		/// <summary>
		/// StrategyProviderId，长度51
		/// </summary>
		public string StrategyProviderId { get => strategyProviderId; set => strategyProviderId = value; }
		/// <summary>
		/// SchemeCode
		/// </summary>
		private long schemeCode;
		/// <summary>
		/// SchemeCode
		/// </summary>
		public long SchemeCode { get => schemeCode; set => schemeCode = value; }
		/// <summary>
		/// SchemeInsCode，长度32
		/// </summary>
		private string schemeInsCode;
		/// <summary>
		/// SchemeInsCode，长度32
		/// </summary>
		public string SchemeInsCode { get => schemeInsCode; set => schemeInsCode = value; }
		/// <summary>
		/// AlgoStatus
		/// </summary>
		private char algoStatus;
		/// <summary>
		/// AlgoStatus
		/// </summary>
		public char AlgoStatus { get => algoStatus; set => algoStatus = value; }
		/// <summary>
		/// InsAmount
		/// </summary>
		private int insAmount;
		/// <summary>
		/// InsAmount
		/// </summary>
		public int InsAmount { get => insAmount; set => insAmount = value; }
		/// <summary>
		/// InsBalance
		/// </summary>
		private double insBalance;
		/// <summary>
		/// InsBalance
		/// </summary>
		public double InsBalance { get => insBalance; set => insBalance = value; }
		/// <summary>
		/// EntrustAmount
		/// </summary>
		private int entrustAmount;
		/// <summary>
		/// EntrustAmount
		/// </summary>
		public int EntrustAmount { get => entrustAmount; set => entrustAmount = value; }
		/// <summary>
		/// DealAmount
		/// </summary>
		private int dealAmount;
		/// <summary>
		/// DealAmount
		/// </summary>
		public int DealAmount { get => dealAmount; set => dealAmount = value; }
		/// <summary>
		/// DealAvgPrice
		/// </summary>
		private double dealAvgPrice;
		/// <summary>
		/// DealAvgPrice
		/// </summary>
		public double DealAvgPrice { get => dealAvgPrice; set => dealAvgPrice = value; }
		/// <summary>
		/// DealBalance
		/// </summary>
		private double dealBalance;
		/// <summary>
		/// DealBalance
		/// </summary>
		public double DealBalance { get => dealBalance; set => dealBalance = value; }
		/// <summary>
		/// EntrustBalance
		/// </summary>
		private double entrustBalance;
		/// <summary>
		/// EntrustBalance
		/// </summary>
		public double EntrustBalance { get => entrustBalance; set => entrustBalance = value; }
		/// <summary>
		/// EntrustAvgPrice
		/// </summary>
		private double entrustAvgPrice;
		/// <summary>
		/// EntrustAvgPrice
		/// </summary>
		public double EntrustAvgPrice { get => entrustAvgPrice; set => entrustAvgPrice = value; }
		/// <summary>
		/// FundAccount，长度21
		/// </summary>
		private string fundAccount;
		/// <summary>
		/// FundAccount，长度21
		/// </summary>
		public string FundAccount { get => fundAccount; set => fundAccount = value; }
		/// <summary>
		/// AssetProp
		/// </summary>
		private char assetProp;
		/// <summary>
		/// AssetProp
		/// </summary>
		public char AssetProp { get => assetProp; set => assetProp = value; }
	}
}
