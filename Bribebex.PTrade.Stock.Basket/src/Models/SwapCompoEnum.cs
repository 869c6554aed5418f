using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// Default is the last member, so it is not the zero value; a fresh property of this type holds
    /// Compo unless set.
    /// </summary>
    public enum SwapCompoEnum
    {
        /// <summary>
        /// Compo
        /// </summary>
        [Description("Compo")]
        Compo,

        /// <summary>
        /// 非Compo
        /// </summary>
        [Description("非Compo")]
        AntiCompo,

        /// <summary>
        /// 默认
        /// </summary>
        [Description("柜台默认")]
        Default,
    }
}
