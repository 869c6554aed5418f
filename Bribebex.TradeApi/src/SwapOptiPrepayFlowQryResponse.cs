namespace Bribebex.TradeApi
{
    /// <summary>
    /// Flow row for a client prepayment account. Dates are integers of up to eleven digits, not
    /// DateTime values. Amounts are stored as double, so decimal cents such as 0.10 are
    /// approximate, and sums should be rounded to two places before comparing or displaying.
    /// </summary>
    public class SwapOptiPrepayFlowQryResponse : IResponse
    {
        //between 1 and 32 characters long
        //客户ID 
        public string ClientId { get; set; }
        //between 1 and 32 characters long
        //客户合约编号 
        public string ContractId { get; set; }
        //between 1 and 32 characters long
        //客户名称 
        public string ClientName { get; set; }
        //len = 32
        //产品代码 
        public string PartyNo { get; set; }
        //between 1 and 32 characters long
        //交易单元代码 
        public string TradeUnit { get; set; }
        //total length : 11
        //账务发生日期 
        public int PostDate { get; set; }
        //len = 16
        //结算币种 
        public string SettleMoneyType { get; set; }
        //between 0 and 9999999999999.99 
        //结算汇率 
        public double SettleRate { get; set; }
        //len = 1
        public string SettleType { get; set; }
        //between -999999999.99 and 999999999.99 
        //账户金额 
        public double SettleBalance { get; set; }
    }
}
