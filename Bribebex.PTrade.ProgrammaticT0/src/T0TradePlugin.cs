using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.ProgrammaticT0
{
    /// <summary>
    /// 个股T+0 插件
    /// </summary>
    public class T0TradePlugin : QueryPlugin
    {
        /// <summary>
        /// Stored through the base class's GetValue and SetValue, keyed by this property's
        /// expression, rather than in a field; the private setter means only this class assigns it.
        /// </summary>
        public T0TradeService T0TradeService
        {
            get { return GetValue(() => T0TradeService); }
            private set { SetValue(() => T0TradeService, value); }
        }
        /// <summary>
        /// 个股T+0 插件初始化
        /// </summary>
        public T0TradePlugin()
        {
            // Assigned once at construction from T0TradeService.Instance, so the property holds
            // that value before any caller reads it.
            T0TradeService = T0TradeService.Instance;
        }
    }
}
