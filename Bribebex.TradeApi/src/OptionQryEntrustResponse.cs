using System;
using System.Linq;
using System.Linq.Expressions;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// 期权查委托响应
	/// </summary>
	public class OptionQryEntrustResponse : Response
    {
        #region 属性 版本1.01

        /// <summary>
        /// 是否更新
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// "20160311", 初始日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// "1876",  批号
        /// </summary>
        public int BatchNo { get; set; }
        /// <summary>
        /// 32458 委托编号
        /// </summary>
        public string EntrustNo { get; set; }
        /// <summary>
        /// "1", 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 资金帐号
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 期权账户
        /// </summary>
        public string OptionAccount { get; set; }

        /// <summary>
        /// 10000628 期权代码
        /// </summary>
        public string OptionCode { get; set; }

        /// <summary>
        /// ＂50ETF购学＂ 期权名称
        /// </summary>
        public string OptionName
        {
            // This value lives in the base class store and not in a field. Reading it before any
            // set returns whatever GetValue gives for a missing key.
            get => GetValue(() => OptionName);
            // SetValue takes a lambda and not a string, so renaming the property also renames the
            // key it is stored under. The getter and setter must use the same lambda, or they
            // would read and write different entries.
            set => SetValue(() => OptionName, value);
        }

        /// <summary>
        /// 商品代码 ＂510050＂
        /// </summary>
        public string ContractCode { get; set; }
        /// <summary>
        /// 证券代码 ＂1＂
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 委托数量 5
        /// </summary>
        public int EntrustAmount
        {
            get => GetValue(() => EntrustAmount);
            set => SetValue(() => EntrustAmount, value);
        }
        /// <summary>
        /// 委托价格 2
        /// </summary>
        public double EntrustPrice
        {
            get => GetValue(() => EntrustPrice);
            set => SetValue(() => EntrustPrice, value);
        }

        /// <summary>
        ///成交数量
        /// </summary>
        public int BusinessAmount
        {
            get => GetValue(() => BusinessAmount);
            set => SetValue(() => BusinessAmount, value);
        }
        /// <summary>
        /// 成交均价 ＂D＂
        /// </summary>
        public double BusinessPrice
        {
            get => GetValue(() => BusinessPrice);
            set => SetValue(() => BusinessPrice, value);
        }
        /// <summary>
        /// 成交金额 ＂C＂
        /// </summary>
        public double BusinessBalance
        {
            get => GetValue(() => BusinessBalance);
            set => SetValue(() => BusinessBalance, value);
        }

        /// <summary>
        /// 撤单数量
        /// </summary>
        public int WithdrawAmount
        {
            get => GetValue(() => WithdrawAmount);
            set => SetValue(() => WithdrawAmount, value);
        }

        /// <summary>
        /// '委托类型
        /// </summary>
        public char EntrustType
        {
            get => GetValue(() => EntrustType);
            set => SetValue(() => EntrustType, value);
        }
        /// <summary>
        /// "1", 委托状态
        /// </summary>
        public char EntrustStatus
        {
            // EntrustStatus is the only property whose setter raises a second notice. Any other
            // property that CanCancel comes to depend on would need the same extra
            // OnPropertyChanged call.
            get => GetValue(() => EntrustStatus);
            set
            {
                SetValue(() => EntrustStatus, value);
                // EntrustStatus changes what CanCancel returns, so a binding to CanCancel only
                // refreshes if this change notice is raised. It must follow SetValue, or the view
                // would read CanCancel while the old status is still in place.
                OnPropertyChanged("CanCancel");
            }
        }
        /// <summary>
        /// 是否可选
        /// </summary>
        public bool CanCancel => !EntrustStatusConfig.CannotCancelStatus.Contains(EntrustStatus.ToString());

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            // IsChecked is a plain stored flag. Nothing in this class clears it when CanCancel
            // turns false, so a row can stay ticked after its order can no longer be cancelled.
            get => GetValue(() => IsChecked);
            set => SetValue(() => IsChecked, value);
        }

        /// <summary>
        /// "1", 委托类型
        /// </summary>
        public char EntrustBS { get; set; }
        /// <summary>
        /// "0", 委托开平标志
        /// </summary>
        public char EntrustOC { get; set; }
        /// <summary>
        /// "0", 备兑标志
        /// </summary>
        public char CoveredFlag { get; set; }

        /// <summary>
        /// 撤单错误信息描述
        /// </summary>
        public string CancelInfo
        {
            // CancelInfo notifies the view, so a cancel error written after the row is shown still
            // reaches the screen.
            get => GetValue(() => CancelInfo);
            set => SetValue(() => CancelInfo, value);
        }
        /// <summary>
        /// 申报序号
        /// </summary>
        public int ReportNo
        {
            get => GetValue(() => ReportNo);
            set => SetValue(() => ReportNo, value);
        }

        /// <summary>
        /// 申报时间
        /// </summary>
        public int ReportTime
        {
            get => GetValue(() => ReportTime);
            set => SetValue(() => ReportTime, value);
        }

        /// <summary>
        /// 委托日期
        /// </summary>
        public int EntrustDate
        {
            get => GetValue(() => EntrustDate);
            set => SetValue(() => EntrustDate, value);
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {
            // EntrustDate and EntrustTime are kept as int and not DateTime. Any time formatting
            // has to happen where they are displayed.
            get => GetValue(() => EntrustTime);
            set => SetValue(() => EntrustTime, value);
        }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            get => GetValue(() => EntrustProp);
            set => SetValue(() => EntrustProp, value);
        }

        #endregion

        #region  属性 版本 1.02
        /// <summary>
        /// 请求识别码
        /// THS方返回 其他方不返回
        /// </summary>
        public int RequestId { get; set; }
        /// <summary>
        /// 账户代码
        /// </summary>
        public string AccountCode
        {
            get => GetValue(() => AccountCode);
            set => SetValue(() => AccountCode, value);
        }
        /// <summary>
        /// 资管类型
        /// </summary>
        public string AssetNo 
        {
            get => GetValue(() => AssetNo);
            set => SetValue(() => AssetNo, value);
        }
        /// <summary>
        /// 同花顺是否已经收到对手方响应
        /// THS方返回 其他方不返回
        /// </summary>
        public bool IsGetResponse { get; set; }
        /// <summary>
        /// 要约编号
        /// </summary>
        public string QuoteNo { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string EntrustStatusTrans { get; set; }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustPropTrans { get; set; }

        /// <summary>
        /// 委托类别
        /// </summary>
        public string EntrustTypeTrans { get; set; }

        /// <summary>
        /// 交易所类别
        /// </summary>
        public string ExchangeTypeTrans { get; set; }

        /// <summary>
        /// 委托买卖标志
        /// </summary>
        public string EntrustBSTrans { get; set; }

        /// <summary>
        /// 委托开平标志
        /// </summary>
        public string EntrustOCTrans { get; set; }

        /// <summary>
        /// 备兑标志
        /// </summary>
        public string CoveredFlagTrans { get; set; }

        /// <summary>
        /// 套保类型
        /// </summary>
        public string HedgeType { get; set; }

        /// <summary>
        /// 最小成交数量
        /// </summary>
        public int FexMinVolume { get; set; }

        /// <summary>
        /// 要约类型
        /// </summary>
        public string OfferType { get; set; }

        /// <summary>
        /// 资产属性
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 头寸组
        /// </summary>
        public string CashGroupProp { get; set; }

        /// <summary>
        /// 同业客户代码
        /// </summary>
        public string CbpconferID { get; set; }

        /// <summary>
        /// 参考期限
        /// </summary>
        public string RefTerm { get; set; }

        /// <summary>
        /// 方案代码
        /// </summary>
        public string SchemeCode { get; set; }

        /// <summary>
        /// 散列值
        /// </summary>
        public string HashValue { get; set; }

        /// <summary>
        /// 期权推送时间
        /// </summary>
        public string ExportTime { get; set; }

        /// <summary>
        /// 期权生成时间
        /// </summary>
        public int CreateTime { get; set; }

        /// <summary>
        /// 清算方式
        /// </summary>
        public string SettleWay { get; set; }

        /// <summary>
        /// 对手方交易员ID
        /// </summary>
        public string OppoTraderId { get; set; }

        /// <summary>
        /// 对手方债券投资员ID
        /// </summary>
        public string OppoBondInvestorId { get; set; }

        /// <summary>
        /// 交易报表类型
        /// </summary> 
        public string TradeReportType { get; set; }

        /// <summary>
        /// 是否复合交易标志
        /// </summary> 
        public string CompoFlag { get; set; }

        #endregion
        /// <summary>
        /// The parameterless constructor keeps the type constructible through new() and by JSON
        /// deserializers that create the object first and then set each property.
        /// </summary>
        public OptionQryEntrustResponse()
        {
        }
    }
}
