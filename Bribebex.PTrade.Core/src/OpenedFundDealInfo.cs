/*
 * Holds one executed trade for display, as a set of properties with no logic of its own. Every
 * property reads and writes through BindableBase's GetValue and SetValue, passing a lambda that
 * names the property itself, so this class declares no backing fields. Direction, real-time status
 * and real-time type are kept as single chars, and prices and amounts as raw numbers, with no
 * conversion or checks here.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 用于继投显示用的成交信息
    /// </summary>
    public class OpenedFundDealInfo : BindableBase
    {
        /// <summary>
        /// 签署日期
        /// </summary>
        public int InitDate
        {
            // The getter and setter pass the same lambda; a new property copied from this one must
            // change both lambdas to name itself, or they will point at a different property than
            // the one declared.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }
        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 交易类别
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }
        /// <summary>
        /// 成交编号
        /// </summary>
        public string BusinessId
        {
            get { return GetValue(() => BusinessId); }
            set { SetValue(() => BusinessId, value); }
        }
        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS
        {
            // Stored as a single char code; no set of allowed values is checked here, so any char
            // is accepted.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }
        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            // BusinessPrice, BusinessAmount and BusinessBalance are set independently; nothing in
            // this class keeps the balance equal to price times amount, so 10.5 with 200 need not
            // show a balance of 2100.
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }
        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }
        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }
        /// <summary>
        /// 实时成交状态
        /// </summary>
        public char RealStatus
        {
            // RealStatus and RealType are raw char codes with no translation into display text in
            // this class.
            get { return GetValue(() => RealStatus); }
            set { SetValue(() => RealStatus, value); }
        }
        /// <summary>
        /// 实时成交类型
        /// </summary>
        public char RealType
        {
            get { return GetValue(() => RealType); }
            set { SetValue(() => RealType, value); }
        }
    }
}
