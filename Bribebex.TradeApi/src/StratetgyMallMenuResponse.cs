using System.Xml.Serialization;
using Newtonsoft.Json;
using Bribebex.Core;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    //Name:StrategyID                  Type:String Desc:策略ID
    //Name:StrategyPayFlag             Type:String Desc:是否收费标识
    //Name:StrategyName                Type:String Desc:策略名称
    //Name:StrategyStatus              Type:String Desc:策略状态
    //Name:Remark                      Type:String Desc:备注
    //Name:StrategyIntroduce           Type:String Desc:策略简介
    //Name:CreateDate                  Type:Int    Desc:创建日期
    //Name:StrategyTag                 Type:String Desc:策略标签
    //Name:StrategyAuthor              Type:String Desc:策略作者
    //Name:StrategyScore               Type:Int    Desc:策略评分
    //Name:StrategySuitFund            Type:String Desc:策略适合资金
    //Name:StrategyBacktestFlag        Type:String Desc:策略回测参数
    //Name:StrategyPositionFlag        Type:String Desc:策略仓位设置
    //Name:StrategyAdjustFlag          Type:String Desc:调仓频率设置
    //Name:StrategyContentFlag         Type:String Desc:策略标的、调用函数
    //Name:StrategySubscribeUrl        Type:String Desc:策略订阅跳转地址
    //Name:StrategyUnsubscribeUrl      Type:String Desc:退订策略跳转地址
    //Name:StrategyForbidFlag          Type:String Desc:暂时禁用策略
    //Name:NewStrategyStatus           Type:String Desc:策略标识
    //Name:MarkStrategyType            Type:Char   Desc:标的策略类型
    //Name:BeginDate                   Type:Int    Desc:申购开始日期
    //Name:EndDate                     Type:Int    Desc:申购结束日期
    //Name:LinkType                    Type:String Desc:申购点击跳转方式
    /// </summary>
	public class StratetgyMallMenuResponse : Response
    {
        /// <summary>
        /// Unlike the other replies here, this derives from Response rather than implementing
        /// IResponse, so it inherits that base's members.
        /// </summary>
        public string StrategyID { get; set; }
        /// <summary>
        /// Most flags are strings, not bools or enums, so compare them as text and expect null when
        /// a field is absent.
        /// </summary>
        public string StrategyPayFlag { get; set; }
        public string StrategyName { get; set; }
        public string StrategyStatus { get; set; }
        public string Remark { get; set; }
        public string StrategyIntroduce { get; set; }
        /// <summary>
        /// Dates here are ints, so an absent value reads as zero, not as null.
        /// </summary>
        public int CreateDate { get; set; }
        public string StrategyTag { get; set; }
        public string StrategyAuthor { get; set; }
        /// <summary>
        /// An int score cannot tell "no score" from a real zero.
        /// </summary>
        public int StrategyScore { get; set; }
        public string StrategySuitFund { get; set; }
        public string StrategyBacktestFlag { get; set; }
        public string StrategyPositionFlag { get; set; }
        public string StrategyAdjustFlag { get; set; }
        public string StrategyContentFlag { get; set; }
        public string StrategySubscribeUrl { get; set; }
        public string StrategyUnsubscribeUrl { get; set; }
        public string StrategyForbidFlag { get; set; }
        public string NewStrategyStatus { get; set; }
        /// <summary>
        /// Only this marker is a char, so its default when absent is '\0'.
        /// </summary>
        public char MarkStrategyType { get; set; }
        public int BeginDate { get; set; }
        public int EndDate { get; set; }
        public string LinkType { get; set; }
        public string StrConfig { get; set; }
	}
}
