namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 多账号委托确认信息
    /// </summary>
    public class MulAccountEntrustConfirmInfo : WPF.Core.BindableBase
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get { return GetValue(() => FundAccount); } set { SetValue(() => FundAccount, value); } }

        /// <summary>
        /// 融资融券标识
        /// </summary>
        public string RefpreapplyMode { get { return GetValue(() => RefpreapplyMode); } set { SetValue(() => RefpreapplyMode, value); } }

        /// <summary>
        /// 融资融券期限
        /// </summary>
        public int RefTerm { get { return GetValue(() => RefTerm); } set { SetValue(() => RefTerm, value); } }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }

        /// <summary>
        /// 委托类别
        /// </summary>
        public string EntrustProp { get { return GetValue(() => EntrustProp); } set { SetValue(() => EntrustProp, value); } }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBS { get { return GetValue(() => EntrustBS); } set { SetValue(() => EntrustBS, value); } }

        /// <summary>
        /// 价格
        /// </summary>
        public double EntrustPrice { get { return GetValue(() => EntrustPrice); } set { SetValue(() => EntrustPrice, value); } }

        /// <summary>
        /// 数量
        /// </summary>
        public int EntrustAmount { get { return GetValue(() => EntrustAmount); } set { SetValue(() => EntrustAmount, value); } }

        /// <summary>
        /// 可用数量
        /// </summary>
        public int EnableAmount { get { return GetValue(() => EnableAmount); } set { SetValue(() => EnableAmount, value); } }

        /// <summary>
        /// 金额
        /// </summary>
        public double EntrustBalance { get { return GetValue(() => EntrustBalance); } set { SetValue(() => EntrustBalance, value); } }
    }
}
