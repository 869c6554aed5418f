namespace QUABERIX.Core
{
    /// <summary>
    /// 交易适配器：登录后交给组件的交易用户信息
    /// </summary>
    public class TradeAdapter
    {
        public TradeUserInfo UserInfo { get; set; }
    }

    /// <summary>
    /// 交易用户信息
    /// </summary>
    public class TradeUserInfo
    {
        public string OperatorNo { get; set; }

        public string Password { get; set; }
    }
}
