using System;
using Bribebex.Core;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 接收到的数据包装类
    /// </summary>
    public class ReciveMessageData<T>
    {
        /// <summary>
        /// 元素业务类型
        /// </summary>
        public FactorElementType ElementType { get; set; }

        /// <summary>
        /// 用于界面展示的'文本'
        /// </summary>
        public String ShowValue { get; set; }

        /// <summary>
        /// 通用数据(相应的业务内容)
        /// 没有文本时可以放本类型数据 用于展示
        /// </summary>
        public T Data { get; set; }

    }
}
