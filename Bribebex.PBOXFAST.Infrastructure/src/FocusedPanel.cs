namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 选中面板类型
    /// </summary>
    public enum FocusedPanel
    {
        /// <summary>
        /// BuyPanel is the first member and so the default value, meaning an unset field selects
        /// the buy panel.
        /// </summary>
        BuyPanel ,//买入面板
        SellPanel,//卖出面板    
    }
}
