/*
 * Holds one row of a historical order and fill query result for an A-share fund account as a set
 * of bindable properties, with no logic of its own. Every property reads and writes through the
 * BindableBase GetValue and SetValue methods, passing a lambda that names the property itself, so
 * the values live in the base class rather than in fields declared here. The class also implements
 * IResponse, so it can be passed wherever that interface is expected. Values are filled in by
 * whatever code builds the response; nothing here validates or converts them.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// A股账户委托历史成交查询返回结果
    /// </summary>
    public class AHFundHisEntrustQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 委托合同序号
        /// </summary>
        public string EntrustNo 
        {
            // The getter and setter must both name this same property in their lambdas; when
            // copying this block for a new field, update both lambdas along with the type, or the
            // new accessors will pass the old property's expression to the base class.
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); } 
        }
        /// <summary>
        /// 当前日期
        /// </summary>
        public int CurrDate 
        {
            // Date and time arrive as plain integers rather than DateTime, so any formatting,
            // parsing or comparison is left to the caller.
            get { return GetValue(() => CurrDate); }
            set { SetValue(() => CurrDate, value); } 
        }
        /// <summary>
        /// 当前时间
        /// </summary>
        public int CurrTime 
        {
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); } 
        }
        /// <summary>
        /// 营业部代码
        /// </summary>
        public int BranchNo 
        {
            get { return GetValue(() => BranchNo); }
            set { SetValue(() => BranchNo, value); } 
        }
        /// <summary>
        /// 资金帐号
        /// </summary>
        public string FundAccount 
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); } 
        }
        /// <summary>
        /// 客户代码
        /// </summary>
        public string ClientId 
        {
            get { return GetValue(() => ClientId); }
            set { SetValue(() => ClientId, value); } 
        }
        /// <summary>
        /// 交易市场代码
        /// </summary>
        public string ExchangeType 
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); } 
        }
        /// <summary>
        /// 股东编号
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
        /// 委托总数量
        /// </summary>
        public int EntrustAmount 
        {
            // Quantities are int while amounts such as EntrustBalance below are double, so totals
            // built from them carry binary rounding; compare money values with a tolerance rather
            // than exact equality.
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); } 
        }
        /// <summary>
        /// 委托总金额(冻结金额)
        /// </summary>
        public double EntrustBalance 
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); } 
        }
        /// <summary>
        /// 交易所处理时间
        /// </summary>
        public int ReportTime 
        {
            get { return GetValue(() => ReportTime); }
            set { SetValue(() => ReportTime, value); } 
        }
        /// <summary>
        /// 成交合同序号
        /// </summary>
        public string AllotNo 
        {
            get { return GetValue(() => AllotNo); }
            set { SetValue(() => AllotNo, value); } 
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
        /// 返回代码： 0－成功， 1－失败
        /// </summary>
        public string ReturnCode 
        {
            // Stored as a string, so callers test success with ReturnCode == "0"; comparing with
            // the number 0 will not compile, and a null code equals neither "0" nor "1".
            get { return GetValue(() => ReturnCode); }
            set { SetValue(() => ReturnCode, value); } 
        }
        /// <summary>
        /// 返回信息
        /// </summary>
        public string ReturnInfo 
        {
            get { return GetValue(() => ReturnInfo); }
            set { SetValue(() => ReturnInfo, value); } 
        }
        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus 
        {
            // Held as a single char rather than a string, so each status value is exactly one
            // character.
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); } 
        }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public int BusinessFlag 
        {
            // BusinessFlag is the numeric direction and BusinessName its display text; they are
            // set independently, so nothing here keeps the two in step.
            get { return GetValue(() => BusinessFlag); }
            set { SetValue(() => BusinessFlag, value); } 
        }
        /// <summary>
        /// 买卖方向名称
        /// </summary>
        public string BusinessName 
        {
            get { return GetValue(() => BusinessName); }
            set { SetValue(() => BusinessName, value); } 
        }
        /// <summary>
        /// 折扣率
        /// </summary>
        public double Discount 
        {
            get { return GetValue(() => Discount); }
            set { SetValue(() => Discount, value); } 
        }
        /// <summary>
        /// 申报代码
        /// </summary>
        public string TransCode 
        {
            get { return GetValue(() => TransCode); }
            set { SetValue(() => TransCode, value); } 
        }
        /// <summary>
        /// 佣金
        /// </summary>
        public double Fare 
        {
            get { return GetValue(() => Fare); }
            set { SetValue(() => Fare, value); } 
        }
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr 
        {
            // PositionStr and the Position property at the end are separate entries with separate
            // setters; setting one does not change the other.
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); } 
        }
        /// <summary>
        /// AvailableRows and Position follow the same GetValue/SetValue pattern as the properties
        /// above, only written on one line each.
        /// </summary>
        public int AvailableRows { get { return GetValue(() => AvailableRows); } set { SetValue(() => AvailableRows, value); } }
        public string Position { get { return GetValue(() => Position); } set { SetValue(() => Position, value); } }
    }
}
