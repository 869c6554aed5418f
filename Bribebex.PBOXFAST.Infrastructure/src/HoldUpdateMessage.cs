/*
 * Signals a holdings update, naming only the fund account it concerns.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    ///  持仓更新消息类
    /// </summary>
    public  class HoldUpdateMessage:MessageBase
    {
        public string FundAccount { get; set; }

    }
}
