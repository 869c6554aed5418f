/*
 * Carries one trade entrust for confirmation. It holds the security code, name and market, the
 * buy/sell flag, and the price, quantity and amount. It also holds a fund net value and dividend
 * method, the buyback and conversion values used by multi-function window operations, the account,
 * client name, entrust number, a split group count, the business name and the entrust type. Every
 * member is a property stored through the base class's GetValue/SetValue, keyed by the property's
 * own expression, so none has a backing field of its own. Codes and flags are strings or single
 * chars. Prices, amounts and fund shares are double, while the entrust quantity and split count
 * are int.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// EntrustBalance is stored on its own; nothing here derives it from EntrustPrice and
    /// EntrustAmount. If the three are meant to agree, the caller sets all of them: for example, a
    /// price of 10.5 and an amount of 200 give a balance of 2100. Because the quantity is an int,
    /// fractional shares fit only BuyBackShare and TransferShare.
    /// </summary>
    public class TradeConfirmInfo : BindableBase
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get => GetValue<string>(() => StockCode); set => SetValue(() => StockCode, value); }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get => GetValue<string>(() => StockName); set => SetValue(() => StockName, value); }
        
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get => GetValue<string>(() => ExchangeType); set => SetValue(() => ExchangeType, value); }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get => GetValue<string>(() => EntrustProp); set => SetValue(() => EntrustProp, value); }

        /// <summary>
        /// 买卖标志
        /// </summary>
        public char EntrustBS { get => GetValue<char>(() => EntrustBS); set => SetValue(() => EntrustBS, value); }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get => GetValue<double>(() => EntrustPrice); set => SetValue(() => EntrustPrice, value); }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get => GetValue<int>(() => EntrustAmount); set => SetValue(() => EntrustAmount, value); }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double EntrustBalance { get => GetValue<double>(() => EntrustBalance); set => SetValue(() => EntrustBalance, value); }

        /// <summary>
        /// 基金净值
        /// </summary>
        public double Nav { get => GetValue<double>(() => Nav); set => SetValue(() => Nav, value); }

        /// <summary>
        /// 分红方式（现金或红股）
        /// </summary>
        public char DividendMethod { get => GetValue<char>(() => DividendMethod); set => SetValue(() => DividendMethod, value); }

        /// <summary>
        /// 限价买入卖出(多功能窗口操作)
        /// </summary>
        public string OperationType { get => GetValue<string>(() => OperationType); set => SetValue(() => OperationType, value); }

        /// <summary>
        /// 回购数量(多功能窗口操作)
        /// </summary>
        public double BuyBackShare { get => GetValue<double>(() => BuyBackShare); set => SetValue(() => BuyBackShare, value); }

        /// <summary>
        /// 转出基金代码(多功能窗口操作)
        /// </summary>
        public string OutCode { get => GetValue<string>(() => OutCode); set => SetValue(() => OutCode, value); }

        /// <summary>
        /// 转入基金代码(多功能窗口操作)
        /// </summary>
        public string InCode { get => GetValue<string>(() => InCode); set => SetValue(() => InCode, value); }

        /// <summary>
        /// 转换数量(多功能窗口操作)
        /// </summary>
        public double TransferShare { get => GetValue<double>(() => TransferShare); set => SetValue(() => TransferShare, value); }

        /// <summary>
        /// The account is kept as a string like the other identifiers and is read and written
        /// through GetValue/SetValue with no extra checks.
        /// </summary>
        public string StockAccount { get => GetValue<string>(() => StockAccount); set => SetValue(() => StockAccount, value); }

        /// <summary>
        /// The client name is a free string with no format or length rule enforced here.
        /// </summary>
        public string ClientName { get => GetValue<string>(() => ClientName); set => SetValue(() => ClientName, value); }

        /// <summary>
        /// 合约编号
        /// </summary>
        public string EntrustNo { get => GetValue<string>(() => EntrustNo); set => SetValue(() => EntrustNo, value); }

        /// <summary>
        /// 拆分线程分组数量
        /// </summary>
        public int SplitNumber { get => GetValue<int>(() => SplitNumber); set => SetValue(() => SplitNumber, value); }

        /// <summary>
        /// 交易业务名称
        /// </summary>
        public string EntrustName { get => GetValue<string>(() => EntrustName); set => SetValue(() => EntrustName, value); }

        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType { get => GetValue<char>(() => EntrustType); set => SetValue(() => EntrustType, value); }
    }
}
