/*
 * Holds one ask-price query row: its date and serial keys, status and trade type, underlying,
 * direction, balances, amounts, ratios, date range and position string. It implements IResponse
 * directly and declares no error code or error text of its own, unlike the apply reply.
 */
namespace Bribebex.TradeApi
{
    public class OTCSwapAskPriceQryResponse:IResponse
    {

        //插入日期

        public int InitDate { get; set;}

        //序列号

        public int SerialNo { get; set;}

        //当前时间

        public int CurrTime { get; set;}

        //期转出引出行编号

        public string OptquoteNo { get; set;}

        //期转出引出状态

        public char OptquoteStatus { get; set;}

        //期转出引出交易类型

        public char OptExchangeType { get; set;}

        //期转出引出标的代码

        public string OptUnderlyCode { get; set;}

        //期转出引出标的名称

        public string OptUnderlyName { get; set;}

        //期转出引出多空方向

        public char EquityPosition { get; set;}

        //期转出引出发生余额

        public double OccurBalance { get; set;}

        //期转出引出业务余额

        public double BusinessBalance { get; set;}

        //期转出引出发生金额

        public double OccurAmount { get; set;}

        //期转出引出业务金额

        public double BusinessAmount { get; set;}

        //期转出引出起始日期

        public int BeginDate { get; set;}

        //期转出引出结束日期

        public int EndDate { get; set;}

        //期转出引出固定赎回比例

        public double FixedRatio { get; set;}

        //期转出引出初始保证金比例

        public double InitMarginRatio { get; set;}

        //期转出引出有效日期

        public int ValidDate { get; set;}

        //持久化汉字
        public string PositionStr { get; set;}


        public OTCSwapAskPriceQryResponse()
        {
        }
    }
}
