namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// 篮子交易参数信息
    /// </summary>
    public class BasketTradePramInfo
    {
        /// <summary>
        /// 买卖方向,0是买，1是卖
        /// </summary>
        public string EntrustBsType { get; set; }

        /// <summary>
        /// 篮子名称
        /// </summary>
        public string BasketName { get; set; }

        /// <summary>
        /// 篮子Key
        /// </summary>
        public string BasketKey { get; set; }

        /// <summary>
        /// 交易价格类型,S市价委托，L限价委托
        /// </summary>
        public string EntrustPriceType { get; set; }

        /// <summary>
        /// 超价类型，Rate比例，Value数值
        /// </summary>
        public string OverPriceType { get; set; }


        /// <summary>
        /// 超价数值
        /// </summary>
        public double OverPriceValue { get; set; }


        /// <summary>
        /// 投赔标志
        /// </summary>
        public string EntrustType { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public double EntrustAmount { get; set; }

        /// <summary>
        ///是否轧差交易 
        /// </summary>
        public bool IsPosition { get; set; }
    }
}
