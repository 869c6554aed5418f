namespace Bribebex.TradeApi
{
    /// <summary>
    /// Prepayment balance row per client contract. The balance may be negative. ValueDate is an
    /// integer, so an unset value reads as zero rather than null.
    /// </summary>
    public class SwapOptiPrePayQryResponse : IResponse
    {
        //between 1 and 32 characters long
        //客户ID 
        public string ClientId { get; set; }
        //between 1 and 32 characters long
        //客户合约编号 
        public string ContractId { get; set; }
        //between 1 and 50 characters long
        //客户名称 
        public string ClientName { get; set; }
        //between -999999999999.99 and 999999999999.99 
        //预收款余额 
        public double PrePayBalance { get; set; }
        //len = 32
        //产品代码 
        public string PartyNo { get; set; }
        //total length : 11
        //起息日 
        public int ValueDate { get; set; }
    }
}
