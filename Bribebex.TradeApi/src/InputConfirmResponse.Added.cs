namespace Bribebex.TradeApi
{
    public partial class InputConfirmResponse
    {
        private double entrustPrice;
        /// <summary>
        /// 委托价格：018 快速委托的连续委托拿它与面板价格比较；没有文件给出它的回报字段名，股票信息查询不填它（为 0）
        /// BRIBEBEX_FIELD(key="entrust_price",alias="委托价格",required=false,type="N9.3")
        /// </summary>
        public double EntrustPrice { get { return entrustPrice; } set { entrustPrice = value; } }
    }

    /// <summary>
    /// 废单查询的一行：018 快速委托的委托页签把它滤掉；本版本没有返回它的查询
    /// </summary>
    public class EntrustScrapResponse : Response
    {
    }
}
