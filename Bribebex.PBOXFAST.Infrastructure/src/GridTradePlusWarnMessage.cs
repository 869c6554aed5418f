using Bribebex.TradeApi;
using DevExpress.Xpf.Grid;
using System;


namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 警示灯委托消息
    /// </summary>
    public class GridTradePlusWarnMessage : MessageBase
    {
        /// <summary>
        /// 同Account
        /// </summary>
        public object Info { get; set; }
        /// <summary>
        /// 资金账户
        /// </summary>
      public String FundAccount { get; set; }
    }
}
