using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///     银证转账查询。
    /// </summary>
    public class BankTransferQryRequest : Request
    {
        /// <summary>
        ///     构造一个银证转账查询。
        /// </summary>
        /// <param name="user">交易账户</param>
        public BankTransferQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        ///     如只查询某个银行的,填入银行编码;不填则查询全部
        /// </summary>
        public string BankID
        {
            // Null or empty means all banks are queried.
            get;
            set;
        }

        /// <summary>
        ///     填入人民币序号; 目前只支持"0"-人民币
        /// </summary>
        public string CurrencyID
        {
            get;
            set;
        }

        /// <summary>
        ///     委托序号，如填入委托序号，则只查询此序号的委托信息；不填则查询当天所有委托
        /// </summary>
        public string EntrustNo
        {
            // Empty queries all of today's entrusts; a value restricts to that one.
            get;
            set;
        }

        /// <summary>
        ///     取值范围(0 全部 1 股东个人 2资金 3机构 4 期货 5 港股直接登录 7 港股资金登录) 目前只返回资金帐户
        /// </summary>
        public int ActionIn
        {
            // Range 0 to 7 with 6 unused; only fund accounts are currently returned whatever is
            // passed.
            get;
            set;
        }

        /// <summary>
        ///     开始日期（格式yyyyMMdd）0则以6天前开始查，前端处理默认显示当天及前6个交易日
        /// </summary>
        public int StartDate
        {
            // Int in yyyyMMdd form, so 20240105 not a date type; 0 starts six days back.
            get;
            set;
        }

        /// <summary>
        ///     结束日期,（格式yyyyMMdd）初始填0，返回结果是Nmanageholiday的现金交易日期
        /// </summary>
        public int EndDate
        {
            // Int yyyyMMdd; pass 0 initially.
            get;
            set;
        }

        /// <summary>
        ///     表示最新一条记录的定位串
        /// </summary>
        public string PositionStr
        {
            // Locates the newest record already seen, so repeated queries can page from it.
            get;
            set;
        }

        /// <summary>
        ///     查询内容列数
        /// </summary>
        public int RequestNum
        {
            // Defaults to 0 when unset.
            get;
            set;
        }
    }
}
