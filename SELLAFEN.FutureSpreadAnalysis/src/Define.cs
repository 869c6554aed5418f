namespace SELLAFEN.FutureSpreadAnalysis
{
    /// <summary>
    /// 价格类型
    /// </summary>
    public enum PriceType
    {
        /// <summary>
        /// Values number from 0 in declaration order, so inserting or reordering members changes
        /// the numbers of existing ones.
        /// </summary>
        Buy, Sell, Latest, Pre, Close, Open, Avg
    }

    /// <summary>
    /// Only the two sides of an order; there is no neutral value.
    /// </summary>
    public enum EntrustDirection
    {
        Buy, Sell
    }

    /// <summary>
    /// 指标类型
    /// </summary>
    public enum CurveType
    {
        BuyPrice,       //  买价
        SoldPrice,      //  卖价
        LatestPrice,
        Highest,        //  最高
        Lowest,         //  最低
        Average,        //  平均价
        Llt,            //  模糊函数

        LastDayPrice,   //  昨日价格
    }

    /// <summary>
    /// 监控模式：单合约或组合；计算买卖量时 Nothing 即单合约、Ratio 即组合
    /// </summary>
    public enum FutureSpreadGroupType
    {
        SingleMode, GroupMode, Nothing = SingleMode, Ratio = GroupMode
    }

    /// <summary>
    /// 图表品种名：分时基差图与日线图
    /// </summary>
    public enum ChartType
    {
        分时基差, 日线
    }
}
