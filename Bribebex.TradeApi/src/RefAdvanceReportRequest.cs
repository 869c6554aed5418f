using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 标的证券最近操作时间请求类
    /// </summary>
    public class RefAdvanceReportRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefAdvanceReportRequest(IUser user):base(user){}
        /// <summary>
        /// 系统合同序号
        /// </summary>
        /// <remarks>初始交易委托返回。</remarks>
        public string CompactId {get;set;}

        /// <summary>
        /// 建仓成交日期
        /// </summary>
        /// <remarks>字段长度（8）<br/>必填<br/>初始交易委托返回</remarks>
        public int PreendDate {get;set;}

        /// <summary>
        /// 基准利率
        /// </summary>
        /// <remarks>字段长度（7.6）<br/>必填<br/>初始交易委托返回</remarks>
        public double RefbaseRate {get;set;}

        /// <summary>
        /// 沪深市场
        /// </summary>
        /// <remarks>字段长度（1）<br/>必填<br/>数据格式：0=沪A<br/>/1=深A<br/>初始交易委托返回</remarks>
        public string ExchangeType {get;set;}

        /// <summary>
        /// 合约数量
        /// </summary>
        /// <remarks>字段长度（16）<br/>必填<br/>初始交易委托返回</remarks>
        public int CompactAmount {get;set;}

        /// <summary>
        /// 开仓日期
        /// </summary>
        /// <remarks>字段长度（8）<br/>必填<br/>初始交易委托返回</remarks>
        public int OpenDate {get;set;}

    }
}
