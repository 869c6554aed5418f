namespace Bribebex.TradeApi
{
    /// <summary>
    /// Valuation table row for one contract and stock. Several fields are marked optional, but they
    /// are non-nullable value types, so an absent value reads as zero and cannot be told apart from
    /// a real zero. Amounts are double, which carries about fifteen to sixteen significant digits,
    /// so values near the stated eighteen-digit bounds lose their last digits.
    /// </summary>
    public class SwapOptiValueTableQryResponse : IResponse
    {
        //between 1 and 32 characters long
        //客户合约编号 
        public string ContractId { get; set; }
        //between 1 and 32 characters long
        //客户ID 
        public string ClientId { get; set; }
        //between 1 and 16 characters long
        //交易单元代码 
        public string TradeUnit { get; set; }
        //total length : 11
        //估值日期 
        public int ValueDate { get; set; }
        //total length : 11
        //敲入日期 
        public int StartDate { get; set; }
        //total length : 11[Optional]
        //敲准日期 
        public int EndDate { get; set; }
        //between 0 and 999999999999999999 [Optional]
        //权利单位数 
        public double CompactBalance { get; set; }
        //len = 32[Optional]
        //币种代码 
        public string MoneyType { get; set; }
        //between 1 and 32 characters long
        //股票代码 
        public string StockCode { get; set; }
        //股票名称 
        public string StockName { get; set; }
        //单价 
        public double UnitPrice { get; set; }
        //between -999999999999999999 and 999999999999999999 [Optional]
        //单位净值 
        public double UnitNetValue { get; set; }
        //between -999999999999999999 and 999999999999999999 
        //成本价 
        public double CostPrice { get; set; }
        //between 0 and 999999999999999999 
        //市值 
        public double ValuePrice { get; set; }
        //between 0 and 999999999999999999 [Optional][ReadOnly]
        //汇率 
        public double Rate { get; set; }
        //between -999999999999999999 and 999999999999999999 [Optional]
        //人民币市值 
        public double ValuePriceCny { get; set; }
        // Valuation figures read by the single-record value table query.
        public float VolatilityH { get; set; }
        public float VolatilityL { get; set; }
        public float Delta { get; set; }
        public float Vega { get; set; }
        public float Gamma { get; set; }
        public float Theta { get; set; }
        public float Rhon { get; set; }
        public float Rhoq { get; set; }
        public float TheoreticalPrice { get; set; }
        public float NetKnockoutSeat { get; set; }
        public float DeltaChange { get; set; }
        public float VegaChange { get; set; }
        public float GammaChange { get; set; }
        public float ThetaChange { get; set; }
        public float RhonChange { get; set; }
        public float RhoqChange { get; set; }
        public float BreakEvenPoint { get; set; }
        public float ExpectedValue { get; set; }
        public float CurrentValue { get; set; }
    }
}
