/*
 * Describes one third-board order. Market, code, price, amount and quote number are left for the
 * caller to set. The constructor presets direction and order type, so a request sent without
 * changing them uses those defaults.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 三板委托请求
    /// </summary>
    public class ThirdBoardEntrustRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public ThirdBoardEntrustRequest(IUser user) : base(user)
        {
            // The default direction is the char '1', not the integer 1. Any replacement value must
            // also be a char.
            EntrustBS = '1';
            // Order type defaults to the Field.EntrustProp_NEXTDAY constant until the caller
            // assigns EntrustProp.
            EntrustProp = Field.EntrustProp_NEXTDAY;
        }

        private string exchangeType;
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get { return exchangeType; } set { exchangeType = value; } }

        private string stockCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get { return stockCode; } set { stockCode = value; } }

        private string entrustProp;
        /// <summary>
        /// 委托方式
        /// </summary>
        public string EntrustProp { get { return entrustProp; } set { entrustProp = value; } }

        private char entrustBS;
        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS { get { return entrustBS; } set { entrustBS = value; } }

        private double entrustPrice;
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get { return entrustPrice; } set { entrustPrice = value; } }

        /// <summary>
        /// Amount is an int, so it cannot exceed 2,147,483,647.
        /// </summary>
        private int entrustAmount;
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get { return entrustAmount; } set { entrustAmount = value; } }

        /// <summary>
        /// Gets no default in the constructor, so it stays null unless set.
        /// </summary>
        private string quoteNo;
        /// <summary>
        /// 报价编号
        /// </summary>
        public string QuoteNo { get { return quoteNo; } set { quoteNo = value; } }

    }
}
