using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 修改日内T+0方案的通知：编辑界面据此载入方案，列表据此刷新
    /// </summary>
    public class AlgoSchemeModifyMessage
    {
        public QuerySchemeInfoResponse SchemeInfo { get; set; }
    }
}
