using System;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// One row of the exchange share-reduction quota query. Amounts and quotas are doubles, but
    /// RealQuota and BlockRealQuota are ints, so fractional values cannot be stored in those two.
    /// Several fields share the same Chinese summary (UsedQuota and ReduceUsedQuota,
    /// PreblockUsedQuota and BlockUsedQuota, BlockEnableQuota and BlockEnableQuota1), so the
    /// property name, not the summary, tells them apart. InitDate and CompanyNo are ints, so any
    /// leading zeros in their source values are not kept. The block-basket figures are held beside
    /// the ordinary ones rather than merged into them.
    /// </summary>
    public class SHReductionQryResponse : IResponse
    {
        /// <summary>
        /// 初始日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// 公司代码
        /// </summary>
        public int CompanyNo { get; set; }

        /// <summary>
        /// 市场代码 
        /// </summary>
        public String ExchangeType { get; set; }

        /// <summary>
        /// 股东卡号
        /// </summary>
        public String StockAccount { get; set; }

        /// <summary>
        /// 股票代码 
        /// </summary>
        public String StockCode { get; set; }

        /// <summary>
        /// 席位代码
        /// </summary>
        public String SeatNo { get; set; }

        /// <summary>
        /// 公股股票可撤额度 LONG
        /// </summary>
        public double CognizancestockAmount1 { get; set; }

        /// <summary>
        /// 公股股票开仓冻结
        /// </summary>
        public double CognizancestockAmount2 { get; set; }

        /// <summary>
        /// 减仓占用
        /// </summary>
        public double ReducectrlAmount { get; set; }

        /// <summary>
        /// 一揽冻减持仓占用 
        /// </summary>
        public double BlockreducectrlAmount { get; set; }

        /// <summary>
        /// 净余减持仓占用
        /// </summary>
        public double SurplusstockAmount { get; set; }

        /// <summary>
        /// 一揽子股票占用
        /// </summary>
        public double BlockrecectrlAmount { get; set; }

        /// <summary>
        /// 冻结可用余额 
        /// </summary>
        public double FrozenAmount { get; set; }

        /// <summary>
        /// 上次结算余额
        /// </summary>
        public double BeginEnableQuota { get; set; }

        /// <summary>
        /// 一揽子 上次结算余额 
        /// </summary>
        public double BlockEnableQuota { get; set; }

        /// <summary>
        /// 已使用额度
        /// </summary>
        public double PreUsedQuota { get; set; }

        /// <summary>
        /// 减仓占用金额 
        /// </summary>
        public double PrereduceUsedQuota { get; set; }

        /// <summary>
        /// 已使用额度 
        /// </summary>
        public double UsedQuota { get; set; }

        /// <summary>
        /// 已使用额度 
        /// </summary>
        public double ReduceUsedQuota { get; set; }

        /// <summary>
        /// 一揽子 上次结算余额 
        /// </summary>
        public double BlockEnableQuota1 { get; set; }

        /// <summary>
        /// 一揽子 已使用额度
        /// </summary>
        public double PreblockUsedQuota { get; set; }

        /// <summary>
        /// 一揽子 已使用额度
        /// </summary>
        public double BlockUsedQuota { get; set; }

        /// <summary>
        /// 流通股数 
        /// </summary>
        public double StockCirculateAmount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Remark { get; set; }

        /// <summary>
        /// 头寸字符串
        /// </summary>
        public String PositionStr { get; set; }

        /// <summary>
        /// 真实额度
        /// </summary>
        public int RealQuota { get; set; }

        /// <summary>
        /// 真实额度 
        /// </summary>
        public int BlockRealQuota { get; set; }
    }

}
