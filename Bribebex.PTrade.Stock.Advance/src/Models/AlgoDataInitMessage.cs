namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 算法数据加载状态通知：空闲时隐藏加载提示
    /// </summary>
    public class AlgoDataInitMessage
    {
        public bool IsIdle { get; set; }
    }
}
