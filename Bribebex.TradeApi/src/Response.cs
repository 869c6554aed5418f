/*
 * Abstract bindable base for responses, adding only the TradeMsgType that its subclasses share.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public abstract class Response : BindableBase, IResponse
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public uint TradeMsgType { get; set; }
    }
}
