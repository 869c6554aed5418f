/*
 * Bindable response pairing a scheme number and status character with a list of
 * DayTradeStrategySchemeDetailInfo sub-scheme entries. All three properties are stored through the
 * base class's GetValue and SetValue.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StrategySchemeEntrustResponse : BindableBase, IResponse
    {
        public StrategySchemeEntrustResponse()
        {
            // Starting with an empty list lets callers add entries at once and iterate without a
            // null check. The public setter can still replace the list or set it to null.
            SchemeDetailInfos = new List<DayTradeStrategySchemeDetailInfo>();
        }

        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeNo { get => GetValue(() => SchemeNo); set => SetValue(() => SchemeNo, value); }
        /// <summary>
        /// 方案状态
        /// </summary>
        public char SchemeStatus { get => GetValue(() => SchemeStatus); set => SetValue(() => SchemeStatus, value); }
        /// <summary>
        /// 子方案
        /// </summary>
        public List<DayTradeStrategySchemeDetailInfo> SchemeDetailInfos { get => GetValue(() => SchemeDetailInfos); set => SetValue(() => SchemeDetailInfos, value); }
    }
}
