/*
 * Holds a mapping from each basket to its component securities, both as a bindable object set by
 * its constructor and as a message whose dictionary is assigned directly.
 */
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    public class BasketSettingData:BindableBase
    {
        /// <summary>
        ///  设置每个篮子对应的标的券集合
        /// </summary>
        /// <param name="BasketAndComponentInfos"></param>
        public BasketSettingData(Dictionary<BasketInfo, List<BasketComponentInfo>> BasketAndComponentInfos)
        {
            // Stores the caller's dictionary itself, not a copy.
            this.BasketAndComponentInfos = BasketAndComponentInfos;
        }

        public Dictionary<BasketInfo, List<BasketComponentInfo>> BasketAndComponentInfos { get; set; }
    }

    public class BasketSettingMessage : Bribebex.PBOXFAST.Infrastructure.MessageBase
    {

        public Dictionary<BasketInfo, List<BasketComponentInfo>> BasketAndComponentInfos { get; set; }
    }
    
}
