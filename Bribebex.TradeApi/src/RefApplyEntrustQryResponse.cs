/*
 * Holds one reply record of the margin pre-processing contract query as bindable properties. Every
 * getter and setter passes a lambda that names its property to the inherited GetValue and
 * SetValue, so the class keeps no fields of its own. Besides flat fields for the account,
 * security, amounts, term and status, it can carry a list of history replies in
 * RefApplyEntrustRecordObj. Nothing here validates values or ties one field to another.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券预处理合同查询
    /// </summary>    
    public class RefApplyEntrustQryResponse : BindableBase, IResponse
    {
        #region " 属性 "

        /// <summary>
        /// 结算日
        /// </summary>		
        public int InitDate
        {
            // The getter and setter must name this same property in their lambdas, because a
            // mismatch would read and write different stored values.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }


        /// <summary>
        /// 负债合约合同编号
        /// </summary>		
        public string RefpreapplyId
        {
            get { return GetValue(() => RefpreapplyId); }
            set { SetValue(() => RefpreapplyId, value); }
        }


        /// <summary>
        /// 当前日期
        /// </summary>		
        public int CurrDate
        {
            // The date and time are two separate ints, and this class never joins them or checks
            // that they form a valid moment.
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
        /// 资金账户
        /// </summary>		
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }


        /// <summary>
        /// 板块代码
        /// </summary>		
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }


        /// <summary>
        /// 股东代码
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
        /// 证券类别
        /// </summary>		
        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }


        /// <summary>
        /// 合约申请方式
        /// </summary>		
        public char RefpreapplyMode
        {
            // The char codes here accept any character, and no allowed set is defined in this
            // class.
            get { return GetValue(() => RefpreapplyMode); }
            set { SetValue(() => RefpreapplyMode, value); }
        }


        /// <summary>
        /// 负债类型
        /// </summary>		
        public char RefType
        {
            get { return GetValue(() => RefType); }
            set { SetValue(() => RefType, value); }
        }


        /// <summary>
        /// 合约申请类型
        /// </summary>		
        public char RefpreapplyType
        {
            get { return GetValue(() => RefpreapplyType); }
            set { SetValue(() => RefpreapplyType, value); }
        }


        /// <summary>
        /// 申报数量
        /// </summary>		
        public int EntrustAmount
        {
            // The entered and filled figures are set independently, so a BusinessAmount above
            // EntrustAmount, or a negative value, is not rejected by these setters.
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }


        /// <summary>
        /// 申报金额
        /// </summary>		
        public double EntrustBalance
        {
            // Money held as a double carries binary rounding error; for example, 0.1 + 0.2 yields
            // 0.30000000000000004.
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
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
        /// 融资期限（交易日）
        /// </summary>		
        public int RefTerm
        {
            get { return GetValue(() => RefTerm); }
            set { SetValue(() => RefTerm, value); }
        }


        /// <summary>
        /// 融资融券预处理合同状态
        /// </summary>		
        public string RefpreapplyStatus
        {
            // This status is a string, whereas RefApplyCompactQryResponse keeps its contract
            // status as a char, so code copying between the two types must convert it.
            get { return GetValue(() => RefpreapplyStatus); }
            set { SetValue(() => RefpreapplyStatus, value); }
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
        /// 持仓描述
        /// </summary>		
        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }


        /// <summary>
        /// 开始日期
        /// </summary>		
        public int StartDate
        {
            get { return GetValue(() => StartDate); }
            set { SetValue(() => StartDate, value); }
        }


        /// <summary>
        /// 约定购回利率
        /// </summary>		
        public double RefusedRate
        {
            // This is a plain double with no stated scale, and the setter accepts any value.
            get { return GetValue(() => RefusedRate); }
            set { SetValue(() => RefusedRate, value); }
        }


        /// <summary>
        /// 备注
        /// </summary>		
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }


        #endregion
        /// <summary>
        /// RefApplyEntrustQryResponse
        /// </summary>
        public RefApplyEntrustQryResponse()
        {
        }

        /// <summary>
        /// The nested history list is held as one property value. Replacing the list goes through
        /// SetValue, while Add or Remove on the stored list bypasses the setter. Its elements are
        /// RefApplyEntrustHistoryResponse objects, not instances of this class.
        /// </summary>
        public System.Collections.Generic.List<RefApplyEntrustHistoryResponse> RefApplyEntrustRecordObj { get { return GetValue(() => RefApplyEntrustRecordObj); } set { SetValue(() => RefApplyEntrustRecordObj, value); } }
    }
}
