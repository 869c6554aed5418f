using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Tells listeners that fill data changed for this account and asset property.
    /// </summary>
    public class ResponseDealInfoUpdateMessage : MessageBase
    {
        #region 属性
        public string FundAccount { get; set; }
        public char AssetProp { get; set; }
        #endregion
    }
}
