/*
 * Holds one row of the reverse-repo maturing-contract query: the contract's identifiers, accounts,
 * amounts, rates, dates and status codes. Each property reads and writes through BindableBase's
 * GetValue and SetValue, keyed by a lambda that names the property itself, so no backing fields
 * are declared here. The class does no checking or conversion of its own. Whatever code fills it
 * must supply values in the declared types: int dates, single-char codes and double money. It
 * implements IResponse, as the other query result types here do.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// 逆回购到期合约查询数据
	/// </summary>
	public class RefLendCompactQryResponse : BindableBase, IResponse
	{
		/// <summary>
        ///融出日期
		///YYYYMMDD格式
        /// </summary>
		public int CreateDate
		{
			// The date is kept as an int in YYYYMMDD form, so comparing two such values
			// numerically also orders them by calendar day. Year digits outweigh month digits,
			// which outweigh day digits, so 20231231 is less than 20240101.
			get { return GetValue(() => CreateDate); }
            set { SetValue(() => CreateDate, value); }
		}

		/// <summary>
        ///合同编号
        /// </summary>
		public string CompactId
		{
			get { return GetValue(() => CompactId); }
            set { SetValue(() => CompactId, value); }
		}

		/// <summary>
        ///券商合约编号
        /// </summary>
		public string CsfcCompactId
		{
			get { return GetValue(() => CsfcCompactId); }
            set { SetValue(() => CsfcCompactId, value); }
		}

		/// <summary>
        ///原始合约编号
        /// </summary>
		public string OrigCompactId
		{
			get { return GetValue(() => OrigCompactId); }
            set { SetValue(() => OrigCompactId, value); }
		}

		/// <summary>
        ///资金账户
        /// </summary>
		public string FundAccount
		{
			get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
		}

		/// <summary>
        ///交易市场
		///0：A股市场
		///1：B股市场
		///2：B转H市场
		///3：港通市场
        /// </summary>
		public string ExchangeType
		{
			// The market code is a string, not a char like the status fields below. A test against
			// it must therefore compare with a one-character string such as "0", not the char '0'.
			get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
		}

		/// <summary>
        ///证券账户
        /// </summary>
		public string StockAccount
		{
			get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
		}

		/// <summary>
        ///委托编号
        /// </summary>
		public string EntrustNo
		{
			get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
		}

		/// <summary>
        ///证券代码
        /// </summary>
		public string StockCode
		{
			get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
		}

		/// <summary>
        ///证券名称
        /// </summary>
		public string StockName
		{
			get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
		}

		/// <summary>
        ///板块
        /// </summary>
		public string StockType
		{
			get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
		}

		/// <summary>
        ///合约待开仓待平仓资金
        /// </summary>
		public double CompactBalance
		{
			// Money amounts are doubles, so decimal fractions such as 0.1 are not held exactly.
			// Round before display or before comparing with an exact value.
			get { return GetValue(() => CompactBalance); }
            set { SetValue(() => CompactBalance, value); }
		}

		/// <summary>
        ///合约原始数量
        /// </summary>
		public int CompactAmount
		{
			// CompactAmount and ReturnAmount are separate counts. Nothing in this class derives an
			// outstanding quantity from them, so any such figure must be computed by the code that
			// reads them.
			get { return GetValue(() => CompactAmount); }
            set { SetValue(() => CompactAmount, value); }
		}

		/// <summary>
        ///已归还数量
        /// </summary>
		public int ReturnAmount
		{
			get { return GetValue(() => ReturnAmount); }
            set { SetValue(() => ReturnAmount, value); }
		}

		/// <summary>
        ///已归还金额
        /// </summary>
		public double ReturnBalance
		{
			get { return GetValue(() => ReturnBalance); }
            set { SetValue(() => ReturnBalance, value); }
		}

		/// <summary>
        ///交易类型
        ///Q：质押式融出
		///T：融券开仓
		///L：融券平仓
		///P：实物划拨
		///N：非交易过户
		///X：协议续作
		///Y：协议购回
		///B：指定交易
		///S：撤销指定
		///D：划款申请
        /// </summary>
		public char RefType
		{
			// This is a single-character code, and the letters listed above match only by exact
			// case. A test for 'q' will not match a value of 'Q'.
			get { return GetValue(() => RefType); }
            set { SetValue(() => RefType, value); }
		}

		/// <summary>
        ///期限
        /// </summary>
		public int RefTerm
		{
			get { return GetValue(() => RefTerm); }
            set { SetValue(() => RefTerm, value); }
		}

		/// <summary>
        ///约定购回式合约编号
        /// </summary>
		public string AgreementId
		{
			get { return GetValue(() => AgreementId); }
            set { SetValue(() => AgreementId, value); }
		}

		/// <summary>
        ///有效日期
		///YYYYMMDD格式
        /// </summary>
		public int ValidDate
		{
			// This uses the same YYYYMMDD int form as CreateDate, so the two can be compared
			// numerically.
			get { return GetValue(() => ValidDate); }
            set { SetValue(() => ValidDate, value); }
		}

		/// <summary>
        ///预扣罚息
        /// </summary>
		public double PreInterest
		{
			get { return GetValue(() => PreInterest); }
            set { SetValue(() => PreInterest, value); }
		}

		/// <summary>
        ///约定购回初始交易申报编号
        /// </summary>
		public string CbpconferId
		{
			get { return GetValue(() => CbpconferId); }
            set { SetValue(() => CbpconferId, value); }
		}

		/// <summary>
        ///延期状态
		///1：申报态
		///2：到期待处理
		///3：处理中
		///4：处理失败
		///9：已延期
        /// </summary>
		public char PostponeStatus
		{
			// The status is a digit held as a char, so a test must use '9'. The plain number 9
			// converted to a char is a tab character, not '9'.
			get { return GetValue(() => PostponeStatus); }
            set { SetValue(() => PostponeStatus, value); }
		}

		/// <summary>
        ///提前购回状态
		///0：非提前购回状态
		///1：交易日提前购回状态
		///2：非交易日提前购回申报态
		///3：非交易日提前购回待处理态
		///4：非交易日提前购回处理中状态
		///5：非交易日提前购回购回失败状态
        /// </summary>
		public char PreendStatus
		{
			// '0' marks a contract that is not in early repurchase. '1' through '5' split the
			// trading-day and non-trading-day early repurchase states.
			get { return GetValue(() => PreendStatus); }
            set { SetValue(() => PreendStatus, value); }
		}

		/// <summary>
        ///合约状态
		///1：待归还未还完
		///2：融券合同履约确认成功
        /// </summary>
		public char RefcompactStatus
		{
			// Only two codes are documented for this field. Any other char that arrives is stored
			// unchanged, since the setter does no checking.
			get { return GetValue(() => RefcompactStatus); }
            set { SetValue(() => RefcompactStatus, value); }
		}

		/// <summary>
        ///备注
        /// </summary>
		public string Remark
		{
			get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
		}

		/// <summary>
        ///定位串
        /// </summary>
		public string PositionStr
		{
			get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
		}

		/// <summary>
        ///关联委托编号
        /// </summary>
		public string OppcsfcCompactId
		{
			get { return GetValue(() => OppcsfcCompactId); }
            set { SetValue(() => OppcsfcCompactId, value); }
		}

		/// <summary>
        ///基准利率
        /// </summary>
		public double RefbaseRate
		{
			get { return GetValue(() => RefbaseRate); }
            set { SetValue(() => RefbaseRate, value); }
		}

		/// <summary>
        ///首次融出日期
        /// </summary>
		public int OpenDate
		{
			// Unlike CreateDate and ValidDate, this date has no format note, though it is also
			// held as an int.
			get { return GetValue(() => OpenDate); }
            set { SetValue(() => OpenDate, value); }
		}
		/// <summary>
		/// These properties have no doc comments. They use the same GetValue and SetValue pattern
		/// written on one line each, so the lambda inside each accessor must still name its own
		/// property when the code is edited.
		/// </summary>
		public double CompactInterest { get { return GetValue(() => CompactInterest); } set { SetValue(() => CompactInterest, value); } }
		public int PostponeTimes { get { return GetValue(() => PostponeTimes); } set { SetValue(() => PostponeTimes, value); } }
		public char RefcompactType { get { return GetValue(() => RefcompactType); } set { SetValue(() => RefcompactType, value); } }
		public string RefpreapplyId { get { return GetValue(() => RefpreapplyId); } set { SetValue(() => RefpreapplyId, value); } }
		public double RefusedRate { get { return GetValue(() => RefusedRate); } set { SetValue(() => RefusedRate, value); } }
		public int UsedAmount { get { return GetValue(() => UsedAmount); } set { SetValue(() => UsedAmount, value); } }
		public double UsedBalance { get { return GetValue(() => UsedBalance); } set { SetValue(() => UsedBalance, value); } }
	}
}
