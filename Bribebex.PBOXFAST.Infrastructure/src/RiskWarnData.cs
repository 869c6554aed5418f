namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 风控预警数据
    /// </summary>
    public class RiskWarnData
    {
        /// <summary>
        /// 委托文本
        /// </summary>
        public byte[] EntrustClob { get; set; }

        /// <summary>
        /// 风险信息文本
        /// </summary>
        public byte[] RiskInfoClob { get; set; }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 营业部代码
        /// </summary>
        public int BranchNo { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int SerialNo { get; set; }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 委托属性
        /// 0 限价委托\r\n1 本方最优\r\n2 对手方最优\r\n3 最优五档即时成交
        /// 剩余转撤销
        /// 5 上交所最优五档即时成交剩余转限价\r\n6 深交所对手方最优价格转限价\r\n7 深交所本方最优价格转限价
        /// C 两方最优
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 委托购销标志
        /// B 买入\r\nS 卖出
        /// </summary>
        public char EntrustBs { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }

        /// <summary>
        /// 初始日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 交易类型
        /// 市价交易/融资融券
        /// </summary>
        public string ExchangeKind { get; set; }

        /// <summary>
        /// 风控类型
        /// D 提醒\r\n1 限制 − 虚仓\r\n2 限制 − 资金\r\n3 禁止交易
        /// </summary>
        public char RiskcontrolKind { get; set; }

        /// <summary>
        /// 管理指标公式id
        /// </summary>
        public string PtriskindexId { get; set; }

        /// <summary>
        /// 风控提示模板ID
        /// </summary>
        public string RisktemplateId { get; set; }

        /// <summary>
        /// 风控提示模板名称
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// 风控指标名称
        /// </summary>
        public string ThresholdName { get; set; }

        /// <summary>
        /// 集中度类型大类
        /// </summary>
        public string RcriskindexKind { get; set; }

        /// <summary>
        /// 集中度类型
        /// </summary>
        public string RcsubRiskindexKind { get; set; }

        /// <summary>
        /// 风险因数
        /// </summary>
        public int RiskfactorId { get; set; }

        /// <summary>
        /// 风控阀值
        /// </summary>
        public double ThresholdValue { get; set; }

        /// <summary>
        /// 风控触发值（比例或金额： 如1表示 100%，0.2表示20%,50000 即触发金额）
        /// </summary>
        public double RctriggeredValue { get; set; }

        /// <summary>
        /// 风控触发标识
        /// 0 否\r\n1 是
        /// </summary>
        public char TriggerFlag { get; set; }

        /// <summary>
        /// 风控判断逻辑规则
        /// 0 或\r\n1 且
        /// </summary>
        public char RclogicalRelation { get; set; }

        /// <summary>
        /// 委托类型
        /// 1普通，2自动
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// 账户级别
        /// 1客户，2营业部
        /// </summary>
        public char AccountLevel { get; set; }
    }
}
