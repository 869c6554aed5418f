using System;

namespace Bribebex.PTrade.Shell.Models 
{
    /// <summary>
    /// Plain message object without change notification; Enable_Amount is a string, so the receiver
    /// parses it.
    /// </summary>
    public class PTradeWindowMessageInfo
    {
        /// <summary>
        /// 待发送单id
        /// </summary>
        public int Send_Id { get; set; }

        /// <summary>
        /// 可操作数量
        /// </summary>
        public String Enable_Amount { get; set; }
    }
}
