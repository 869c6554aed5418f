using System;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券风险揭示签署流程请求类
    /// </summary>
    public class RecordRiskAgreementSignFlowRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RecordRiskAgreementSignFlowRequest(IUser user):base(user){}
        /// <summary>
        /// 签署类型
        /// </summary>
        /// <remarks>必填<br/>数据格式：EntrustProp:标志专项交易性质签署成功<br/>RiskType:标志风险揭示书签署成功</remarks>
        public string SignType {get;set;}

        /// <summary>
        /// 接口版本的版本
        /// </summary>
        public string Version {get;set;}

        /// <summary>
        /// 市场
        /// </summary>
        /// <remarks>必填固定值为0</remarks>
        public string ExchangeType {get;set;}

        /// <summary>
        /// 股东号
        /// </summary>
        /// <remarks>股东号</remarks>
        public string StockAccount {get;set;}

        /// <summary>
        /// 证券代码
        /// </summary>
        /// <remarks>证券代码</remarks>
        public string StockCode {get;set;}

        /// <summary>
        /// 业务类型
        /// </summary>
        /// <remarks>字段长度（1）<br/>1:单参数<br/>2:融资交易<br/>3:融券交易<br/>4:市值转证券<br/>5:市值转资金</remarks>
        public char EntrustType {get;set;}

        /// <summary>
        /// 备注：买B
        /// </summary>
        /// <remarks>备注：买B|卖S</remarks>
        public char EntrustBs {get;set;}

        /// <summary>
        /// 顺向委托属性
        /// </summary>
        /// <remarks>顺向委托属性</remarks>
        public string EntrustProp {get;set;}

        /// <summary>
        /// 确认标志
        /// </summary>
        /// <remarks>必填</remarks>
        public char ConfirmFlag {get;set;}

    }
}
