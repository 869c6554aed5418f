using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Refinancing
{
    /// <summary>
    /// 担保证券卖出对象: the guaranteed stock chosen for a refinancing sale.
    /// </summary>
    public class RefSellAssureStockInfo : BindableBase
    {
    }
}
