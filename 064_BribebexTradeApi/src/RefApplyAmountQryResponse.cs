namespace Bribebex.TradeApi
{
    /// <summary>
    /// 网下股票申购客户允许的金额上下限查询
    /// </summary>
    public class RefApplyAmountQryResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// 允许申购数量上限
        /// </summary>
        public int HighAmount { get { return GetValue(() => HighAmount); } set { SetValue(() => HighAmount, value); } }
        /// <summary>
        /// 允许申购数量下限
        /// </summary>
        public int LowAmount { get { return GetValue(() => LowAmount); } set { SetValue(() => LowAmount, value); } }
    }
}
