/*
 * Declares the row returned by the combination entrust flow query (function 47472, per its
 * summary): one property per returned field, covering the combination, its two option legs,
 * amounts, margin and price figures. No property has a backing field of its own. Each getter and
 * setter passes a lambda naming that property to the inherited GetValue or SetValue, so the values
 * live wherever the Response base keeps them. The two legs are mirrored sets of fields prefixed
 * First and Second. No accessor checks, converts or derives a value: each one reads or writes a
 * single entry.
 */
using Bribebex.Debug;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///  [47472]fa.conb.组合委托流水查询响应
    /// </summary>
    public class OptionQryCombEntrustFlowResponse : Response
    {
        /// <summary>
        /// 初始日期
        /// </summary>		
		public int InitDate
		{
			get
            {
                // The lambda names InitDate itself. GetValue can only use it to identify the
                // property; if GetValue ran the lambda, this getter would call itself again and
                // never return.
                return GetValue(() => InitDate);
            }
			set
            {
                // The setter is keyed by the same property lambda as the getter. If a copied
                // accessor pair is left naming another property, writes here land where that other
                // property reads.
                SetValue(() => InitDate, value);
            }
		}
        /// <summary>
        /// 合同序号
        /// </summary>		
		public string EntrustNo
		{
			get
            {
                // EntrustNo is a string while InitDate is an int. Whatever GetValue yields for
                // this lambda must therefore convert to string here, so changing a property's type
                // changes what the base has to hand back.
                return GetValue(() => EntrustNo);
            }
			set
            {
                SetValue(() => EntrustNo, value);
            }
		}
        /// <summary>
        /// 委托时间
        /// </summary>		
		public int EntrustTime
		{
			get
            {
                return GetValue(() => EntrustTime);
            }
			set
            {
                SetValue(() => EntrustTime, value);
            }
		}
        /// <summary>
        /// 委托状态
        /// </summary>		
		public char EntrustStatus
		{
			get
            {
                // EntrustStatus is a single char code. The class defines none of its values and
                // stores whatever character is set.
                return GetValue(() => EntrustStatus);
            }
			set
            {
                SetValue(() => EntrustStatus, value);
            }
		}
        /// <summary>
        /// 申报结果
        /// </summary>		
		public string EntrustProp
		{
			get
            {
                return GetValue(() => EntrustProp);
            }
			set
            {
                SetValue(() => EntrustProp, value);
            }
		}
        /// <summary>
        /// 组合代码
        /// </summary>		
		public string OptCombId
		{
			get
            {
                return GetValue(() => OptCombId);
            }
			set
            {
                SetValue(() => OptCombId, value);
            }
		}
        /// <summary>
        /// 合约代码1
        /// </summary>		
		public string FirstOptionCode
		{
			get
            {
                // First and Second fields mirror the two legs field for field. When a leg field is
                // added or renamed, both the getter and the setter lambda of the copy must be
                // updated.
                return GetValue(() => FirstOptionCode);
            }
			set
            {
                SetValue(() => FirstOptionCode, value);
            }
		}
        /// <summary>
        /// 合约名称1
        /// </summary>		
		public string FirstOptionName
		{
			get
            {
                return GetValue(() => FirstOptionName);
            }
			set
            {
                SetValue(() => FirstOptionName, value);
            }
		}
        /// <summary>
        /// 期权备兑标识1
        /// </summary>		
		public char FirstOptholdType
		{
			get
            {
                return GetValue(() => FirstOptholdType);
            }
			set
            {
                SetValue(() => FirstOptholdType, value);
            }
		}
        /// <summary>
        /// 期权权利类型1
        /// </summary>		
		public char FirstOptionType
		{
			get
            {
                return GetValue(() => FirstOptionType);
            }
			set
            {
                SetValue(() => FirstOptionType, value);
            }
		}
        /// <summary>
        /// 期权申报数量1
        /// </summary>		
		public int FirstOptAmount
		{
			get
            {
                // FirstOptAmount is an int per leg. It is kept apart from EntrustAmount, and
                // nothing here ties one to the other.
                return GetValue(() => FirstOptAmount);
            }
			set
            {
                SetValue(() => FirstOptAmount, value);
            }
		}
        /// <summary>
        /// 合约代码2
        /// </summary>		
		public string SecondOptionCode
		{
			get
            {
                // SecondOptionCode reads its own entry. An accessor copied from the first leg that
                // still names FirstOptionCode would silently return the first leg's code.
                return GetValue(() => SecondOptionCode);
            }
			set
            {
                SetValue(() => SecondOptionCode, value);
            }
		}
        /// <summary>
        /// 合约名称2
        /// </summary>		
		public string SecondOptionName
		{
			get
            {
                return GetValue(() => SecondOptionName);
            }
			set
            {
                SetValue(() => SecondOptionName, value);
            }
		}
        /// <summary>
        /// 期权备兑标识2
        /// </summary>		
		public char SecondOptholdType
		{
			get
            {
                return GetValue(() => SecondOptholdType);
            }
			set
            {
                SetValue(() => SecondOptholdType, value);
            }
		}
        /// <summary>
        /// 期权权利类型2
        /// </summary>		
		public char SecondOptionType
		{
			get
            {
                return GetValue(() => SecondOptionType);
            }
			set
            {
                SetValue(() => SecondOptionType, value);
            }
		}
        /// <summary>
        /// 期权申报数量2
        /// </summary>		
		public int SecondOptAmount
		{
			get
            {
                return GetValue(() => SecondOptAmount);
            }
			set
            {
                SetValue(() => SecondOptAmount, value);
            }
		}
        /// <summary>
        /// 组合方向
        /// </summary>		
		public char CombBS
		{
			get
            {
                // CombBS is stored as a bare char. Any meaning of its values is left to the code
                // that reads the response.
                return GetValue(() => CombBS);
            }
			set
            {
                SetValue(() => CombBS, value);
            }
		}
        /// <summary>
        /// 组合代码
        /// </summary>		
		public string OptCombCode
		{
			get
            {
                // OptCombCode and OptCombId carry the same summary text but are separate
                // properties with separate lambdas. Setting one leaves the other unchanged.
                return GetValue(() => OptCombCode);
            }
			set
            {
                SetValue(() => OptCombCode, value);
            }
		}
        /// <summary>
        /// 委托数量
        /// </summary>		
		public int EntrustAmount
		{
			get
            {
                // EntrustAmount, BusinessAmount and WithdrawAmount are independent entries. No
                // accessor enforces that filled plus withdrawn stays within the entrusted amount;
                // values are stored as given.
                return GetValue(() => EntrustAmount);
            }
			set
            {
                SetValue(() => EntrustAmount, value);
            }
		}
        /// <summary>
        /// 成交数量
        /// </summary>		
		public int BusinessAmount
		{
			get
            {
                return GetValue(() => BusinessAmount);
            }
			set
            {
                SetValue(() => BusinessAmount, value);
            }
		}
        /// <summary>
        /// 交易所类型
        /// </summary>		
		public string ExchangeType
		{
			get
            {
                return GetValue(() => ExchangeType);
            }
			set
            {
                SetValue(() => ExchangeType, value);
            }
		}
        /// <summary>
        /// 取消信息
        /// </summary>		
		public string CancelInfo
		{
			get
            {
                // CancelInfo is a plain string with no default assigned here. Before anything is
                // set, the getter returns whatever GetValue yields for an entry never written.
                return GetValue(() => CancelInfo);
            }
			set
            {
                SetValue(() => CancelInfo, value);
            }
		}
        /// <summary>
        /// 委托前冻结保证金
        /// </summary>		
		public double PreUsedBailBalance
		{
			get
            {
                // The margin figures are doubles, so sums of them can carry binary rounding. For
                // example, 0.1 plus 0.2 gives 0.30000000000000004 rather than exactly 0.3.
                return GetValue(() => PreUsedBailBalance);
            }
			set
            {
                SetValue(() => PreUsedBailBalance, value);
            }
		}
        /// <summary>
        /// 本次冻结保证金
        /// </summary>		
		public double UsedBailBalance
		{
			get
            {
                return GetValue(() => UsedBailBalance);
            }
			set
            {
                SetValue(() => UsedBailBalance, value);
            }
		}
        /// <summary>
        /// 组合维持保证金
        /// </summary>		
		public double MarginPreUfz
		{
			get
            {
                // MarginPreUfz and MarginUfz are distinct entries. Neither one is computed from
                // the other or from the bail balances.
                return GetValue(() => MarginPreUfz);
            }
			set
            {
                SetValue(() => MarginPreUfz, value);
            }
		}
        /// <summary>
        /// 组合成交保证金
        /// </summary>		
		public double MarginUfz
		{
			get
            {
                return GetValue(() => MarginUfz);
            }
			set
            {
                SetValue(() => MarginUfz, value);
            }
		}
        /// <summary>
        /// 额方向
        /// </summary>		
		public char EntrustBS
		{
			get
            {
                // EntrustBS, EntrustOC and CoveredFlag are independent char codes. Setting one
                // does not affect the other two.
                return GetValue(() => EntrustBS);
            }
			set
            {
                SetValue(() => EntrustBS, value);
            }
		}
        /// <summary>
        /// 额开平
        /// </summary>		
		public char EntrustOC
		{
			get
            {
                return GetValue(() => EntrustOC);
            }
			set
            {
                SetValue(() => EntrustOC, value);
            }
		}
        /// <summary>
        /// 额备兑标识
        /// </summary>		
		public char CoveredFlag
		{
			get
            {
                return GetValue(() => CoveredFlag);
            }
			set
            {
                SetValue(() => CoveredFlag, value);
            }
		}
        /// <summary>
        /// 额委托价格
        /// </summary>		
		public double EntrustPrice
		{
			get
            {
                // EntrustPrice is kept apart from BusinessPrice. A fill at a price other than the
                // entrusted one shows up only through these two separate entries.
                return GetValue(() => EntrustPrice);
            }
			set
            {
                SetValue(() => EntrustPrice, value);
            }
		}
        /// <summary>
        /// 成交价格
        /// </summary>		
		public double BusinessPrice
		{
			get
            {
                return GetValue(() => BusinessPrice);
            }
			set
            {
                SetValue(() => BusinessPrice, value);
            }
		}
        /// <summary>
        /// 成交金额
        /// </summary>		
		public double BusinessBalance
		{
			get
            {
                // BusinessBalance is stored, not derived. With BusinessPrice 0.5 and
                // BusinessAmount 10, it stays at whatever was set rather than becoming 5.
                return GetValue(() => BusinessBalance);
            }
			set
            {
                SetValue(() => BusinessBalance, value);
            }
		}
        /// <summary>
        /// 撤单数量
        /// </summary>		
		public int WithdrawAmount
		{
			get
            {
                // WithdrawAmount is set independently of EntrustStatus. A nonzero withdrawn amount
                // does not change the status entry here.
                return GetValue(() => WithdrawAmount);
            }
			set
            {
                SetValue(() => WithdrawAmount, value);
            }
		}
        /// <summary>
        /// 操作类型
        /// </summary>		
		public char EntrustType
		{
			get
            {
                // EntrustType ends the row. Like every property above, it stores and returns the
                // raw char through the same lambda-keyed pair of calls.
                return GetValue(() => EntrustType);
            }
			set
            {
                SetValue(() => EntrustType, value);
            }
		}

    }

}
