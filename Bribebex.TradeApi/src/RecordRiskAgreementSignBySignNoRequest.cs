using System;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 签署风险揭示书请求类
    /// </summary>
    public class RecordRiskAgreementSignBySignNoRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RecordRiskAgreementSignBySignNoRequest(IUser user):base(user){}
        /// <summary>
        /// 接口版本的版本
        /// </summary>
        /// <remarks>必填<br/></remarks>
        public string Version {get;set;}

        /// <summary>
        /// 市场
        /// </summary>
        /// <remarks>字段长度(1)<br/>必填<br/>数据格式：<br/><br/>固定值0<br/></remarks>
        public string ExchangeType {get;set;}

        /// <summary>
        /// 股东号
        /// </summary>
        /// <remarks>字段长度(30)<br/>必填<br/></remarks>
        public string StockAccount {get;set;}

        /// <summary>
        /// 证券代码
        /// </summary>
        /// <remarks>字段长度(6)<br/>必填<br/></remarks>
        public string StockCode {get;set;}

        /// <summary>
        /// 业务类型
        /// </summary>
        /// <remarks>字段长度(1)<br/>必填<br/>数据格式：<br/>1:单参数<br/>2:融资交易<br/>3:融券交易<br/>4:市值转证券<br/>5:市值转资金<br/></remarks>
        public char EntrustType {get;set;}

        /// <summary>
        /// 买卖方向
        /// </summary>
        /// <remarks>字段长度(1)<br/>必填<br/>数据格式：<br/>买B<br/>卖S<br/></remarks>
        public char EntrustBs {get;set;}

        /// <summary>
        /// 顺向委托属性
        /// </summary>
        /// <remarks>字段长度(8)<br/>必填<br/></remarks>
        public string EntrustProp {get;set;}

        /// <summary>
        /// signNo
        /// </summary>
        /// <remarks>必填<br/></remarks>
        public string RiskSignNo {get;set;}

    }
}
