/*
 * Describes one band of Hong Kong security prices: a spread-type code, a start and end price, the
 * step between prices and a price string. All five properties go through BindableBase
 * GetValue/SetValue, and the class implements IResponse.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 取香港市场证券价位
    /// </summary>
    public class HKPriceQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 价差类型:0-具体的价差.1-按照投资方式选择（需要外部生成代码，pbpakcage无此功能部分）
        /// </summary>
        public char SpreadType
        {
            get { return GetValue(() => SpreadType); }
            set { SetValue(() => SpreadType, value); }
        }
        /// <summary>
        /// 起始价
        /// </summary>
        public double BeginPrice 
        {
            get { return GetValue(() => BeginPrice); }
            set { SetValue(() => BeginPrice, value); } 
        }
        /// <summary>
        /// 结束价
        /// </summary>
        public double EndPrice 
        {
            get { return GetValue(() => EndPrice); }
            set { SetValue(() => EndPrice, value); } 
        }
        /// <summary>
        /// 步进价
        /// </summary>
        public double StepPrice 
        {
            // All three prices are doubles, so testing whether a price sits on a step, e.g. (10.3
            // - 10) / 0.1, does not give exactly 3; use a tolerance.
            get { return GetValue(() => StepPrice); }
            set { SetValue(() => StepPrice, value); } 
        }
        /// <summary>
        /// 价格码串
        /// </summary>
        public string PositionStr 
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); } 
        }
    }
}
