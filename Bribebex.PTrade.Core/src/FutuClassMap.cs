/*
 * Base class for CsvHelper maps that turns an order's price property, together with its time and
 * volume conditions, into a combined property code (TransEntrustProp) and a readable name
 * (GetEntrustName). Both methods test the same conditions in the same order, so an edit to one
 * must be mirrored in the other to keep code and name aligned. Only entrustProp values F0 and F1
 * are rewritten; any other value, and any unmatched combination of conditions, falls through to
 * the fallback.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// PTrade富途Map类
    /// </summary>
    public abstract class FutuClassMap<TClass> : ClassMap<TClass>
    {
        /// <summary>
        /// 转换委托属性
        /// </summary>
        /// <param name="entrustProp">委托属性</param>
        /// <param name="timeCondition">时间条件</param>
        /// <param name="volumeCondition">成交量条件</param>
        /// <param name="fexMinVolume">最小成交量</param>
        /// <param name="exchangeType">交易类别</param>
        /// <returns>委托价格属性</returns>
        public string TransEntrustProp(string entrustProp, int timeCondition, int volumeCondition,
            int fexMinVolume, string exchangeType)
        {
            switch(entrustProp)
            {
                case "F0":
                    // The F3/F4 checks run first and ignore volumeCondition: F0 with exchange type
                    // F3, timeCondition 1 and fexMinVolume 0 yields FAK2 even when volumeCondition
                    // is 1. The exchange test is a substring match against the literal "F3|F4".
                    if("F3|F4".Contains(exchangeType) && timeCondition == 1 && fexMinVolume == 0)
                        return "FAK2";
                    // A negative fexMinVolume fails both exchange checks and drops through to the
                    // generic condition tests below.
                    if("F3|F4".Contains(exchangeType) && timeCondition == 1 && fexMinVolume > 0)
                        return "FAK3";
                    // Here the (time, volume) pair picks the code: (3,3) keeps F0, (1,3) gives
                    // FAK0 and (1,1) gives FOK0; any other pair breaks out of the switch.
                    if(timeCondition == 3 && volumeCondition == 3) return "F0";
                    if(timeCondition == 1 && volumeCondition == 3) return "FAK0";
                    if(timeCondition == 1 && volumeCondition == 1) return "FOK0";
                    break;
                case "F1":
                    if(timeCondition == 3 && volumeCondition == 3) return "F1";
                    if(timeCondition == 1 && volumeCondition == 3) return "FAK1";
                    if(timeCondition == 1 && volumeCondition == 1) return "FOK1";
                    break;
            }
            // The fallback returns the input unchanged, so F0 with timeCondition 2 is returned as
            // F0.
            return entrustProp;
        }



        /// <summary>
        /// 获取委托名字
        /// </summary>
        /// <param name="entrustProp">委托属性</param>
        /// <param name="timeCondition">时间条件</param>
        /// <param name="volumeCondition">成交量条件</param>
        /// <param name="fexMinVolume">最小成交量</param>
        /// <param name="exchangeType">交易类别</param>
        /// <returns>委托名字</returns>
        public string GetEntrustName(string entrustProp, int timeCondition, int volumeCondition,
            int fexMinVolume, string exchangeType)
        {
            switch(entrustProp)
            {
                case "F0":
                    if("F3|F4".Contains(exchangeType) && timeCondition == 1 && fexMinVolume == 0)
                        return "FAK任意成交数量";
                    if("F3|F4".Contains(exchangeType) && timeCondition == 1 && fexMinVolume > 0)
                        return "FAK指定成交数量";
                    if(timeCondition == 3 && volumeCondition == 3) return "限价";
                    if(timeCondition == 1 && volumeCondition == 3) return "限价FAK";
                    if(timeCondition == 1 && volumeCondition == 1) return "限价FOK";
                    break;
                case "F1":
                    if(timeCondition == 3 && volumeCondition == 3) return "市价";
                    if(timeCondition == 1 && volumeCondition == 3) return "市价FAK";
                    if(timeCondition == 1 && volumeCondition == 1) return "市价FOK";
                    break;
            }
            // Unlike TransEntrustProp, the fallback here is a fixed default-limit name rather than
            // the input, so an unmatched F1 is also named as a limit order.
            return "默认限价";
        }
    }
}
