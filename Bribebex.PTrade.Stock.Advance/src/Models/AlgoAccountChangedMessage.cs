namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 算法交易账户变更通知
    /// </summary>
    public class AlgoAccountChangedMessage
    {
    }
}
