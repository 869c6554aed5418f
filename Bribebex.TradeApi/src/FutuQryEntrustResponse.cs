/*
 * Holds one row of a futures order query result, mostly as plain auto-properties. A subset of
 * fields (IsChecked, EntrustStatus, EntrustSubmitStatus, the Business values, WithdrawAmount,
 * AccountCode and AssetNo) is stored through the base class's GetValue/SetValue with a
 * property-selector lambda instead of a backing field. CanCancel is the only computed member. It
 * combines HSFlag with EntrustStatus and the sets in EntrustStatusConfig. As a side effect of
 * being read, it clears IsChecked when the order cannot be cancelled.
 */
namespace Bribebex.TradeApi
{
    public class FutuQryEntrustResponse : Response
    {
        /// <summary>
        /// 是否可撤单
        /// </summary>
        public bool CanCancel
        {
            get
            {
                // Starts false, so a status that matches neither branch reports the order as not
                // cancellable.
                var result = false;
                // With HSFlag set, the config set acts as a blacklist: every status not listed is
                // cancellable. The char status is turned into a one-character string by ToString,
                // so both config sets are matched against single-character strings.
                if(HSFlag && !EntrustStatusConfig.CannotCancelStatus.Contains(EntrustStatus.ToString()))
                {
                    result = true;
                }
                else if(!HSFlag && EntrustStatusConfig.CanCancelComponentStatus.Contains(EntrustStatus.ToString()))
                {
                    // Without HSFlag the rule flips to a whitelist: only statuses listed in
                    // CanCancelComponentStatus are cancellable, and an unlisted status leaves the
                    // result false.
                    result = true;
                }

                // Reading this getter has a side effect: a selected order that is no longer
                // cancellable gets unselected. For example, if IsChecked is true and the status
                // has moved into the blacklist, the result is false and IsChecked becomes false.
                // The selection is not cleared until CanCancel is read, and the write goes through
                // SetValue like any other set.
                if(!result && IsChecked)
                {
                    IsChecked = false;
                }

                return result;
            }
        }

        /// <summary>
        /// 是否已经选中
        /// </summary>
        public bool IsChecked
        {
            // The setter does not consult CanCancel, so IsChecked can stay true for an order that
            // cannot be cancelled until CanCancel is next read.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// Chooses which of the two rules in CanCancel applies; as a plain auto-property, changing
        /// it does not touch IsChecked.
        /// </summary>
        public bool HSFlag { get; set; }

        public string ExchangeType { get; set; }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string ContractCode
        {
            get;
            set;
        }

        /// <summary>
        /// 申报单编号
        /// </summary>
        public string EntrustNo { get; set; }

        /// <summary>
        /// 套保标志
        /// </summary>
        public char HedgeType { get; set; }

        public char EntrustBS { get; set; }

        /// <summary>
        /// 多空方向
        /// </summary>
        public char FuturesDirection
        {
            get;
            set;
        }

        /// <summary>
        /// 委托量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus
        {
            // Input to CanCancel; setting a new status does not by itself recompute cancellability
            // or clear IsChecked.
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }

        /// <summary>
        /// 申报状态
        /// </summary>
        public char EntrustSubmitStatus
        {
            get { return GetValue(() => EntrustSubmitStatus); }
            set { SetValue(() => EntrustSubmitStatus, value); }
        }
        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            // No relation between the Business values is enforced here; BusinessBalance is set on
            // its own rather than derived from amount and price.
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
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
        /// 已撤消数量
        /// </summary>
        public int WithdrawAmount
        {
            // Not checked against EntrustAmount or BusinessAmount.
            get { return GetValue(() => WithdrawAmount); }
            set { SetValue(() => WithdrawAmount, value); }
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        public string EntrustTime
        {
            get;
            set;
        }

        public int FrontId
        {
            get;
            set;
        }

        public int SessionId
        {
            get;
            set;
        }

        /// <summary>
        /// 报单引用
        /// </summary>
        public string OrderRef
        {
            get;
            set;
        }

        /// <summary>
        /// 撤单信息
        /// </summary>
        public string CancleInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 提供日期
        /// </summary>
        public int InitDate
        {
            get;
            set;
        }

        /// <summary>
        /// 申请编号
        /// </summary>
        public int RequestId
        {
            get;
            set;
        }

        public int TimeCondition
        {
            get;
            set;
        }

        public int VolumeCondition
        {
            get;
            set;
        }

        public int FexMinVolume
        {
            get;
            set;
        }

        /// <summary>
        /// 客户号
        /// </summary>
        public string AccountCode
        {
            // AccountCode and AssetNo go through GetValue/SetValue, while FundAccount below is a
            // plain auto-property.
            get { return GetValue(() => AccountCode); }
            set { SetValue(() => AccountCode, value); }
        }

        /// <summary>
        /// 交易账户
        /// </summary>
        public string AssetNo
        {
            get { return GetValue(() => AssetNo); }
            set { SetValue(() => AssetNo, value); }
        }

        /// <summary>
        /// 报价编号
        /// </summary>
        public string QuoteNo
        {
            get;
            set;
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get;
            set;
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string EntrustStatusTrans
        {
            // Stored independently of the EntrustStatus char. The same holds for every Trans
            // string in this class, so the code filling this object must keep each one in step
            // with its source field.
            get;
            set;
        }

        public string EntrustProp
        {
            get;
            set;
        }

        public string EntrustPropTrans
        {
            get;
            set;
        }

        public string EntrustType
        {
            get;
            set;
        }

        /// <summary>
        /// 委托类别的中文翻译
        /// </summary>
        public string EntrustTypeTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 交易所类型的翻译
        /// </summary>
        public string ExchangeTypeTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 委托买卖的翻译
        /// </summary>
        public string EntrustBSTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 期货对应的多空方向
        /// </summary>
        public string FuturesDirectionTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 平仓标志
        /// </summary>
        public string CoveredFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 平仓标志的翻译
        /// </summary>
        public string CoveredFlagTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 报价的类型, MW正常报价 IN成交确认 UN重新报价
        /// </summary>
        public string OfferType
        {
            // Free string; nothing here restricts it to the codes listed in the summary.
            get;
            set;
        }

        /// <summary>
        /// 投机套利标志
        /// </summary>
        public char AssetProp
        {
            get;
            set;
        }

        /// <summary>
        /// 交易组
        /// </summary>
        public string CashGroupProp
        {
            get;
            set;
        }

        /// <summary>
        /// 债券结算方式
        /// </summary>
        public string CbpconferID
        {
            get;
            set;
        }

        /// <summary>
        /// 报盘的标志, Conference会议报价交易Biding点击成交有弹出提示框Filling对报直接成交
        /// </summary>
        public string RefTerm
        {
            get;
            set;
        }

        /// <summary>
        /// 交易的方案
        /// </summary>
        public string SchemeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 会议结束时间
        /// </summary>
        public string ExportTime
        {
            get;
            set;
        }

        /// <summary>
        /// 交易执行时间
        /// </summary>
        public int CreateTime
        {
            // Held as an int, unlike EntrustTime and ExportTime, which are strings.
            get;
            set;
        }

        /// <summary>
        /// 批量编号
        /// </summary>
        public string BatchNo
        {
            get;
            set;
        }

        /// <summary>
        /// 清算速度 T+0 T+1
        /// </summary>
        public string SettleWay
        {
            // Free string; the two values named in the summary are not enforced.
            get;
            set;
        }

        /// <summary>
        /// 对手交易员ID
        /// </summary>
        public string OppoTraderId
        {
            get;
            set;
        }

        /// <summary>
        /// 对手投资者ID
        /// </summary>
        public string OppoBondInvestorId
        {
            get;
            set;
        }

        /// <summary>
        /// 成交回报类型,返回记录标志 FillIndep普通独立成交 FillCommon普通非独立成交 FillSplitCommon拆分定制成交 FillCommonSplitCommon非独立拆分定制
        /// </summary>
        public string TradeReportType
        {
            // Free string; nothing here restricts it to the listed report types.
            get;
            set;
        }

        /// <summary>
        /// 组合成交标志
        /// </summary>
        public string CompoFlag
        {
            get;
            set;
        }
    }
}
