
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 收益凭证委托
    /// </summary>
    public class IncomeEntrustRequest: Request
    {
        /// <summary>
        /// The char fields EntrustBs and RegisteSureFlag default to '\0' when unset, which matches
        /// none of the listed codes ('S'/'Q', 'Y'/'N'), so set them on every order. EntrustPrice is
        /// a double and EntrustAmount an int, so both read 0 when left unset. SettleWay is a string
        /// code ("1" or "2"), not a number, and EntrustProp takes the letter codes W or Z.
        /// </summary>
        public IncomeEntrustRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 报价编号
        /// </summary>
        public string QuoteNo {get;set;}

        /// <summary>
        /// 市场代码
        /// </summary>
        public string ExchangeType {get;set;}

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode {get;set;}

        /// <summary>
        /// 对手方机构
        /// </summary>
        public string OppoAgency {get;set;}

        /// <summary>
        /// 对手方交易员
        /// </summary>
        public string OppoTraderId {get;set;}

        /// <summary>
        /// 对手方证券账户
        /// </summary>
        public string OppoStkAccount {get;set;}

        /// <summary>
        /// 对手方席位号
        /// </summary>
        public string OppoSeatno {get;set;}

        /// <summary>
        /// 撤销报价编号
        /// </summary>
        public string WithdrawNo {get;set;}

        /// <summary>
        /// 委托属性 --
        /// W -- 网上发行
        /// Z -- 上市席位转报价系统
        /// </summary>
        public string EntrustProp {get;set;}

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice {get;set;}

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount {get;set;}

        /// <summary>
        /// 委托方向
        /// 'S' -- 申购 'Q' -- 认购
        /// </summary>
        public char EntrustBs {get;set;}

        /// <summary>
        /// 校验登记日标志
        /// 'Y' -- 校验 'N' -- 不校验
        /// </summary>
        public char RegisteSureFlag {get;set;}

        /// <summary>
        /// 发行人证券账号
        /// </summary>
        public string StockAccount {get;set;}

        /// <summary>
        /// 发行人名称
        /// </summary>
        public string BrpInvestorName {get;set;}

        /// <summary>
        /// 结算方式
        /// 1 -- 差价结算  2--收益互换为固定对价
        /// </summary>
        public string SettleWay {get;set;}
    }
}
