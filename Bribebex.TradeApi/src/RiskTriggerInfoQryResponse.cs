/*
 * Describes one risk trigger record returned by a query, as a bindable response object. It records
 * which fund account, asset property, security code and market the record concerns, and which risk
 * index type, index and investment detail fired. It also carries the four configured parameters A
 * to D beside four matching trigger values, plus a group number, position text and a remark. Every
 * property stores its value through the base GetValue/SetValue, keyed by the property lambda,
 * rather than through backing fields.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The parameter properties pair by letter: RiskParameterA sits beside ParameterATrigger, and
    /// B, C and D follow the same pattern, so any code that compares a setting with its trigger
    /// value must keep the letters aligned. GroupNo has the same name and int type as the value
    /// that RiskTriggerInfoSaveResponse carries. InitDate and OccurTime are plain integers and
    /// nothing here parses them, so any date or time formatting is left to the code that reads
    /// them. The index type and asset property are single chars, not strings.
    /// </summary>
    public class RiskTriggerInfoQryResponse : BindableBase, IResponse
    {

        /// <summary>
        /// 初始化日期
        /// </summary>
        public int InitDate { get { return GetValue(() => InitDate); } set { SetValue(() => InitDate, value); } }

        /// <summary>
        /// 发生时间
        /// </summary>
        public int OccurTime { get { return GetValue(() => OccurTime); } set { SetValue(() => OccurTime, value); } }

        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get { return GetValue(() => FundAccount); } set { SetValue(() => FundAccount, value); } }

        /// <summary>
        /// 资产属性
        /// </summary>
        public char AssetProp { get { return GetValue(() => AssetProp); } set { SetValue(() => AssetProp, value); } }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }

        /// <summary>
        /// 风控指标类型
        /// </summary>
        public char RiskIndexType { get { return GetValue(() => RiskIndexType); } set { SetValue(() => RiskIndexType, value); } }

        /// <summary>
        /// 风控指标ID
        /// </summary>
        public string RiskIndexId { get { return GetValue(() => RiskIndexId); } set { SetValue(() => RiskIndexId, value); } }

        /// <summary>
        /// 投资细分
        /// </summary>
        public string RiskIndexDetailId { get { return GetValue(() => RiskIndexDetailId); } set { SetValue(() => RiskIndexDetailId, value); } }

        /// <summary>
        /// 指标描述
        /// </summary>
        public string RiskIndexDescription { get { return GetValue(() => RiskIndexDescription); } set { SetValue(() => RiskIndexDescription, value); } }

        /// <summary>
        /// 参数A值
        /// </summary>
        public double RiskParameterA { get { return GetValue(() => RiskParameterA); } set { SetValue(() => RiskParameterA, value); } }

        /// <summary>
        /// 参数B值
        /// </summary>
        public double RiskParameterB { get { return GetValue(() => RiskParameterB); } set { SetValue(() => RiskParameterB, value); } }

        /// <summary>
        /// 参数C值
        /// </summary>
        public double RiskParameterC { get { return GetValue(() => RiskParameterC); } set { SetValue(() => RiskParameterC, value); } }

        /// <summary>
        /// 参数D值
        /// </summary>
        public double RiskParameterD { get { return GetValue(() => RiskParameterD); } set { SetValue(() => RiskParameterD, value); } }

        /// <summary>
        /// 参数A值触发值
        /// </summary>
        public double ParameterATrigger { get { return GetValue(() => ParameterATrigger); } set { SetValue(() => ParameterATrigger, value); } }

        /// <summary>
        /// 参数B值触发值
        /// </summary>
        public double ParameterBTrigger { get { return GetValue(() => ParameterBTrigger); } set { SetValue(() => ParameterBTrigger, value); } }

        /// <summary>
        /// 参数C值触发值
        /// </summary>
        public double ParameterCTrigger { get { return GetValue(() => ParameterCTrigger); } set { SetValue(() => ParameterCTrigger, value); } }

        /// <summary>
        /// 参数D值触发值
        /// </summary>
        public double ParameterDTrigger { get { return GetValue(() => ParameterDTrigger); } set { SetValue(() => ParameterDTrigger, value); } }

        /// <summary>
        /// 风控触发组号
        /// </summary>
        public int GroupNo { get { return GetValue(() => GroupNo); } set { SetValue(() => GroupNo, value); } }

        /// <summary>
        /// 头寸信息
        /// </summary>
        public string PositionStr { get { return GetValue(() => PositionStr); } set { SetValue(() => PositionStr, value); } }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get { return GetValue(() => Remark); } set { SetValue(() => Remark, value); } }
    }
}
