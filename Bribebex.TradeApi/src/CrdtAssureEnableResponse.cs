/*
 * Extends the shared Response base with one bindable integer, the quantity of collateral still
 * usable, stored through GetValue/SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 可用担保品查询返回结果
    /// </summary>
    public class CrdtAssureEnableResponse : Response
    {
        /// <summary>
        /// 可用数量 返回本地担保品的可用数量，在开仓担保模式下为0
        /// </summary>
        public int EnableAmount 
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); } 
        }
    }
}
