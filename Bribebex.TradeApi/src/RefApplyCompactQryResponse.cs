/*
 * Holds one reply record of the financing repayment contract query as a set of bindable
 * properties, with no logic beyond reading and writing them. No property has a backing field. Each
 * getter calls the inherited GetValue and each setter calls the inherited SetValue, and both are
 * passed a lambda that names the property, so every value lives in state kept by BindableBase. The
 * class is also marked with IResponse. Callers may set the properties in any order, and nothing
 * here checks one value against another.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资偿还合约查询业务信息应答
    /// 
    /// </summary>    
    public class RefApplyCompactQryResponse : BindableBase, IResponse
    {
        #region " 属性 "

        /// <summary>
        /// 创建日期
        /// </summary>		
        public int CreateDate
        {
            // The lambda given to GetValue and SetValue must name this same property, or reads and
            // writes would go to separate stored values. Because the property is picked out by an
            // expression rather than a string, renaming it updates both sides together.
            get { return GetValue(() => CreateDate); }
            set { SetValue(() => CreateDate, value); }
        }


        /// <summary>
        /// 负债合约合同编号
        /// </summary>		
        public string CashcompactId
        {
            // Identifiers are kept as strings, so leading zeros survive, and nothing here trims or
            // validates them.
            get { return GetValue(() => CashcompactId); }
            set { SetValue(() => CashcompactId, value); }
        }


        /// <summary>
        /// 融券申请编号
        /// </summary>		
        public string RefpreapplyId
        {
            get { return GetValue(() => RefpreapplyId); }
            set { SetValue(() => RefpreapplyId, value); }
        }


        /// <summary>
        /// 备注
        /// 特殊情况下的备注, 如：错单更正
        /// </summary>		
        public string Remark
        {
            // The setter passes any string straight to SetValue without checking it, including
            // null or an empty string.
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }


        /// <summary>
        /// 原融资合约编号
        /// </summary>		
        public string OrigCashcompactId
        {
            get { return GetValue(() => OrigCashcompactId); }
            set { SetValue(() => OrigCashcompactId, value); }
        }


        /// <summary>
        /// 轧差组合方式
        /// 
        /// </summary>		
        public char CashgroupProp
        {
            // This is a single-character code, and the setter accepts any char; this class defines
            // no list of allowed codes.
            get { return GetValue(() => CashgroupProp); }
            set { SetValue(() => CashgroupProp, value); }
        }


        /// <summary>
        /// 融资类型
        /// 
        /// </summary>		
        public char RefcompactType
        {
            get { return GetValue(() => RefcompactType); }
            set { SetValue(() => RefcompactType, value); }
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
        /// 证券名称
        /// </summary>		
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }


        /// <summary>
        /// 负债类型
        /// 
        /// </summary>		
        public char RefType
        {
            get { return GetValue(() => RefType); }
            set { SetValue(() => RefType, value); }
        }


        /// <summary>
        /// 负债合约签约数量
        /// 
        /// </summary>		
        public int CompactAmount
        {
            // Quantities are whole numbers held as int, while the matching money figures below are
            // double. The setters for the signed, returned and used amounts enforce no relation
            // between them, so ReturnAmount or UsedAmount can be set above CompactAmount without
            // any error here.
            get { return GetValue(() => CompactAmount); }
            set { SetValue(() => CompactAmount, value); }
        }


        /// <summary>
        /// 负债合约归还数量
        /// 
        /// </summary>		
        public int ReturnAmount
        {
            get { return GetValue(() => ReturnAmount); }
            set { SetValue(() => ReturnAmount, value); }
        }


        /// <summary>
        /// 负债合约已用匹配数量
        /// 
        /// </summary>		
        public int UsedAmount
        {
            get { return GetValue(() => UsedAmount); }
            set { SetValue(() => UsedAmount, value); }
        }


        /// <summary>
        /// 负债合约签约金额
        /// 
        /// </summary>		
        public double CompactBalance
        {
            // Money is held as a double, so sums of balances can pick up binary rounding error;
            // for example, 0.1 + 0.2 gives 0.30000000000000004 rather than 0.3.
            get { return GetValue(() => CompactBalance); }
            set { SetValue(() => CompactBalance, value); }
        }


        /// <summary>
        /// 负债合约归还金额
        /// 
        /// </summary>		
        public double ReturnBalance
        {
            get { return GetValue(() => ReturnBalance); }
            set { SetValue(() => ReturnBalance, value); }
        }


        /// <summary>
        /// 负债合约已用匹配金额
        /// 
        /// </summary>		
        public double UsedBalance
        {
            get { return GetValue(() => UsedBalance); }
            set { SetValue(() => UsedBalance, value); }
        }


        /// <summary>
        /// 融资期限（交易日）
        /// 
        /// </summary>		
        public int RefTerm
        {
            // No range is checked on this int, so a term of zero or a negative term is accepted.
            get { return GetValue(() => RefTerm); }
            set { SetValue(() => RefTerm, value); }
        }


        /// <summary>
        /// 约定购回利率
        /// 
        /// </summary>		
        public double RefusedRate
        {
            // This is a plain double with no stated scale, and nothing in the setter shows whether
            // five percent arrives as 5 or as 0.05.
            get { return GetValue(() => RefusedRate); }
            set { SetValue(() => RefusedRate, value); }
        }


        /// <summary>
        /// 负债合约利息金额
        /// 
        /// </summary>		
        public double CompactInterest
        {
            get { return GetValue(() => CompactInterest); }
            set { SetValue(() => CompactInterest, value); }
        }


        /// <summary>
        /// 负债合约状态
        /// 
        /// </summary>		
        public char RefcompactStatus
        {
            // This status is a single char, whereas RefApplyEntrustQryResponse keeps its status as
            // a string.
            get { return GetValue(() => RefcompactStatus); }
            set { SetValue(() => RefcompactStatus, value); }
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
        /// 合约延期次数
        /// </summary>		
        public int PostponeTimes
        {
            // This is an int counter with no upper or lower bound checked.
            get { return GetValue(() => PostponeTimes); }
            set { SetValue(() => PostponeTimes, value); }
        }


        #endregion
        /// <summary>
        /// RefApplyCompactQryResponse
        /// </summary>
        public RefApplyCompactQryResponse()
        {
        }

        /// <summary>
        /// The members from here on use the same GetValue/SetValue pattern in one-line form and
        /// carry no doc comments. They add apply, client, branch and execution details alongside
        /// the contract fields above.
        /// </summary>
        public int Amount { get { return GetValue(() => Amount); } set { SetValue(() => Amount, value); } }
        public char ApplyInterestType { get { return GetValue(() => ApplyInterestType); } set { SetValue(() => ApplyInterestType, value); } }
        public char ApplyType { get { return GetValue(() => ApplyType); } set { SetValue(() => ApplyType, value); } }
        /// <summary>
        /// The name is stored on its own and is not derived from ApplyType, so setting one does not
        /// update the other.
        /// </summary>
        public string ApplyTypeName { get { return GetValue(() => ApplyTypeName); } set { SetValue(() => ApplyTypeName, value); } }
        public double Balance { get { return GetValue(() => Balance); } set { SetValue(() => Balance, value); } }
        public string BranceName { get { return GetValue(() => BranceName); } set { SetValue(() => BranceName, value); } }
        public int BranceNo { get { return GetValue(() => BranceNo); } set { SetValue(() => BranceNo, value); } }
        public string CapitalAccount { get { return GetValue(() => CapitalAccount); } set { SetValue(() => CapitalAccount, value); } }
        public string ClientId { get { return GetValue(() => ClientId); } set { SetValue(() => ClientId, value); } }
        public string ClientName { get { return GetValue(() => ClientName); } set { SetValue(() => ClientName, value); } }
        public int ConfirmTime { get { return GetValue(() => ConfirmTime); } set { SetValue(() => ConfirmTime, value); } }
        public int CreditAmount { get { return GetValue(() => CreditAmount); } set { SetValue(() => CreditAmount, value); } }
        /// <summary>
        /// The date and time are two separate ints, and this class never joins them or checks that
        /// they form a valid moment.
        /// </summary>
        public int CurDate { get { return GetValue(() => CurDate); } set { SetValue(() => CurDate, value); } }
        public int CurTime { get { return GetValue(() => CurTime); } set { SetValue(() => CurTime, value); } }
        public string CurUid { get { return GetValue(() => CurUid); } set { SetValue(() => CurUid, value); } }
        /// <summary>
        /// The record list is held as one property value. Assigning a new list goes through
        /// SetValue, but calling Add or Remove on the list already stored never calls the setter,
        /// so anything tied to SetValue sees only whole-list replacement.
        /// </summary>
        public System.Collections.Generic.List<RefApplyCompactRecord> EntrustItem { get { return GetValue(() => EntrustItem); } set { SetValue(() => EntrustItem, value); } }
        public string EntrustNo { get { return GetValue(() => EntrustNo); } set { SetValue(() => EntrustNo, value); } }
        /// <summary>
        /// This class never reads the message, so a filled-in error does not stop any other field
        /// from being set or read.
        /// </summary>
        public string Errormsg { get { return GetValue(() => Errormsg); } set { SetValue(() => Errormsg, value); } }
        public int ExecuteType { get { return GetValue(() => ExecuteType); } set { SetValue(() => ExecuteType, value); } }
        public string ExecuteTypeName { get { return GetValue(() => ExecuteTypeName); } set { SetValue(() => ExecuteTypeName, value); } }
        /// <summary>
        /// The two execute-type labels are independent of each other and of ExecuteType; setting
        /// one leaves the others unchanged.
        /// </summary>
        public string ExecuteTypeName2 { get { return GetValue(() => ExecuteTypeName2); } set { SetValue(() => ExecuteTypeName2, value); } }
        public int FetchType { get { return GetValue(() => FetchType); } set { SetValue(() => FetchType, value); } }
        public string FetchTypeName { get { return GetValue(() => FetchTypeName); } set { SetValue(() => FetchTypeName, value); } }
        public int FreezeAmt { get { return GetValue(() => FreezeAmt); } set { SetValue(() => FreezeAmt, value); } }
        /// <summary>
        /// This number is held as an int, unlike EntrustNo, which is a string. A value outside the
        /// Int32 range, or one with leading zeros, cannot be kept here as written.
        /// </summary>
        public int FrzNo { get { return GetValue(() => FrzNo); } set { SetValue(() => FrzNo, value); } }
    }
}
