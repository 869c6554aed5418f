/*
 * Carries one new-stock subscription result as plain text: stock code and name, allotted price and
 * amount, subscription date, funds credited and the luck value. Each property reads and writes its
 * own backing field with no conversion or check. Every value, numeric ones included, is a string
 * and starts as null until set.
 */
namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 新股运气
    /// </summary>
    public class NewStockLuckInfo
    {
        private string stockCode;

        /// <summary>
        /// 股票代码
        /// </summary>
        public string stock_code
        {
            get { return this.stockCode; }
            set { this.stockCode = value; }
        }

        private string stockName;

        /// <summary>
        /// 股票名称
        /// </summary>
        public string stock_name
        {
            get { return this.stockName; }
            set { this.stockName = value; }
        }

        /// <summary>
        /// The price is a string, not a decimal, so empty or non-numeric text is stored as given
        /// and any parsing is left to the reader.
        /// </summary>
        private string businessPrice;

        /// <summary>
        /// 中签价
        /// </summary>
        public string business_price
        {
            get { return this.businessPrice; }
            set { this.businessPrice = value; }
        }

        private string occurAmount;

        /// <summary>
        /// 中签数量
        /// </summary>
        public string occur_amount
        {
            get { return this.occurAmount; }
            set { this.occurAmount = value; }
        }

        private string initDate;

        /// <summary>
        /// 申购日期
        /// </summary>
        public string init_date
        {
            get { return this.initDate; }
            set { this.initDate = value; }
        }

        /// <summary>
        /// The credited amount is also text; nothing here ties it to price times amount.
        /// </summary>
        private string luckyBalance;

        /// <summary>
        /// 到账资金
        /// </summary>
        public string lucky_balance
        {
            get { return this.luckyBalance; }
            set { this.luckyBalance = value; }
        }

        private string ipoLuckyAmount;

        /// <summary>
        /// 运气值
        /// </summary>
        public string ipo_lucky_amount
        {
            get { return this.ipoLuckyAmount; }
            set { this.ipoLuckyAmount = value; }
        }
    }
}
