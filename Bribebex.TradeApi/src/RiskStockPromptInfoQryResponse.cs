/*
 * Holds one stock risk-prompt record as a bindable response object; every property reads and
 * writes through the base class GetValue/SetValue, keyed by the property lambda, so the class has
 * no backing fields of its own.
 */
using Newtonsoft.Json;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// ClientId is marked JsonIgnore, so Json.NET neither fills it from nor writes it to JSON, and
    /// code must assign it itself after deserializing.
    /// </summary>
    public class RiskStockPromptInfoQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 风控个股类型
        /// </summary>
        public char RiskStockType { get { return GetValue(() => RiskStockType); } set { SetValue(() => RiskStockType, value); } }

        /// <summary>
        /// 强制委托标志
        /// </summary>
        public char ForceNoticeFlag { get { return GetValue(() => ForceNoticeFlag); } set { SetValue(() => ForceNoticeFlag, value); } }

        /// <summary>
        /// 是否启用标志
        /// </summary>
        public char EnableFlag { get { return GetValue(() => EnableFlag); } set { SetValue(() => EnableFlag, value); } }

        /// <summary>
        /// 风控通知信息
        /// </summary>
        public string RiskNoticeInfo { get { return GetValue(() => RiskNoticeInfo); } set { SetValue(() => RiskNoticeInfo, value); } }

        /// <summary>
        /// 用户Id
        /// </summary>
        [JsonIgnore]
        public string ClientId { get { return GetValue(() => ClientId); } set { SetValue(() => ClientId, value); } }
    }
}
