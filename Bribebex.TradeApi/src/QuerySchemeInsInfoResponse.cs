/*
 * Holds one algorithmic order instance as bindable values: its identity, status codes, instructed,
 * entrusted and dealt quantities, profit figures, submit and reject counters, and a buy/sell
 * split. Two getters compute the display status and whether cancelling is allowed from AlgoStatus
 * on every read. Three update methods copy a newer record of the same type into this one, each
 * touching a different subset of fields. TotalEntrustTimes and TotalCanceledTimes are grown by the
 * change in the per-reply counters rather than copied. UpdateDetailInfo folds a separate sell
 * record into a buy record and returns the buy record.
 */
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class QuerySchemeInsInfoResponse : BindableBase, IResponse
    {
        /// <summary>
        /// Match type by which 018's AlgoBarService pairs the basket group's cancel rows; no reply of this version fills it.
        /// </summary>
        public int MatchType { get; set; }

        /// <summary>
        /// 出资帐户
        /// </summary>
        public string FundAccount
        {
            // FundAccount, like every stored property here, has no field in this class. Its value
            // is held by BindableBase and reached through GetValue and SetValue, identified by the
            // property expression passed in. None of the update methods copy it, so it keeps
            // whatever its creator assigned.
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 资产属性
        /// 一般为 0
        /// </summary>
        public char AssetProp
        {
            get { return GetValue(() => AssetProp); }
            set { SetValue(() => AssetProp, value); }
        }

        /// <summary>
        /// 策略实例编号
        /// </summary>
        public int StrategyId
        {
            get { return GetValue(() => StrategyId); }
            set { SetValue(() => StrategyId, value); }
        }

        /// <summary>
        /// 策略实例代码
        /// char(12)，最新的或当前的策略实例代码
        /// </summary>
        public string SchemeInsCode
        {
            get { return GetValue(() => SchemeInsCode); }
            set { SetValue(() => SchemeInsCode, value); }
        }

        /// <summary>
        /// 买入策略实例代码
        /// char(12)
        /// </summary>
        public string BuySchemeInsCode
        {
            // BuySchemeInsCode, SellSchemeInsCode, BuyAlgoStatus and SellAlgoStatus are set in
            // this class only by UpdateDetailInfo. UpdateData leaves them as they are.
            get { return GetValue(() => BuySchemeInsCode); }
            set { SetValue(() => BuySchemeInsCode, value); }
        }

        /// <summary>
        /// 卖出策略实例代码
        /// char(12)
        /// </summary>
        public string SellSchemeInsCode
        {
            get { return GetValue(() => SellSchemeInsCode); }
            set { SetValue(() => SellSchemeInsCode, value); }
        }

        /// <summary>
        /// 策略实例状态
        /// </summary>
        public char AlgoStatus
        {
            // AlgoStatus drives both computed getters, SchemeInfoStatus and CanCancel. Both pass
            // it to the status helper as a one-character string, so a status code must fit in a
            // single char.
            get { return GetValue(() => AlgoStatus); }
            set { SetValue(() => AlgoStatus, value); }
        }

        /// <summary>
        /// 买入策略实例状态
        /// </summary>
        public char BuyAlgoStatus
        {
            get { return GetValue(() => BuyAlgoStatus); }
            set { SetValue(() => BuyAlgoStatus, value); }
        }

        /// <summary>
        /// 卖出策略实例状态
        /// </summary>
        public char SellAlgoStatus
        {
            get { return GetValue(() => SellAlgoStatus); }
            set { SetValue(() => SellAlgoStatus, value); }
        }

        /// <summary>
        /// 市场代码
        /// char(1)
        /// </summary>
        public string MarketNo
        {
            get { return GetValue(() => MarketNo); }
            set { SetValue(() => MarketNo, value); }
        }

        /// <summary>
        /// 证券代码
        /// char(8)
        /// </summary>
        public string ReportCode
        {
            get { return GetValue(() => ReportCode); }
            set { SetValue(() => ReportCode, value); }
        }

        /// <summary>
        /// 证券名称
        /// varchar(64)
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 委托方向
        /// 买入
        /// 卖出
        /// </summary>
        public string EntrustDirection
        {
            get { return GetValue(() => EntrustDirection); }
            set { SetValue(() => EntrustDirection, value); }
        }

        /// <summary>
        /// 算法指令状态
        /// </summary>
        public string SchemeInfoStatus
        {
            // While AlgoStatus is not terminal, the order is still running and its AlgoStatus code
            // is shown. Once terminal, the status is derived from quantities: if DealAmount reaches
            // InsAmount within DoubleHelper's tolerance, the order shows as completed; anything
            // short of that shows as terminated. With InsAmount 0, any non-negative DealAmount
            // counts as completed.
            get
            {
                // For example, a terminal AlgoStatus with InsAmount 1000 and DealAmount 600 yields
                // the Terminated text, while DealAmount 1000 yields Completed. A running status
                // returns the raw char as a string, not a text from GetStatus. There is no setter;
                // the value is recomputed on every read.
                if (!TradeApiStrategyInsStatusHelper.IsTerminal(AlgoStatus.ToString()))
                    return AlgoStatus.ToString();
                if (DoubleHelper.DoubleGreaterThanEquals(DealAmount, InsAmount))
                    return TradeApiStrategyInsStatusHelper.GetStatus(TradeApiStrategyInsStatus.Completed);
                else
                    return TradeApiStrategyInsStatusHelper.GetStatus(TradeApiStrategyInsStatus.Terminated);
            }
        }

        /// <summary>
        /// 指令数量
        /// </summary>
        public double InsAmount
        {
            // InsAmount is the target that SchemeInfoStatus compares DealAmount against. Only
            // UpdateData refreshes it, so a record fed only through UpdateAmountData keeps its
            // original target.
            get { return GetValue(() => InsAmount); }
            set { SetValue(() => InsAmount, value); }
        }

        /// <summary>
        /// 指令价格
        /// </summary>
        public double InsPrice
        {
            get { return GetValue(() => InsPrice); }
            set { SetValue(() => InsPrice, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public double EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public double DealAmount
        {
            get { return GetValue(() => DealAmount); }
            set { SetValue(() => DealAmount, value); }
        }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double DealBalance
        {
            get { return GetValue(() => DealBalance); }
            set { SetValue(() => DealBalance, value); }
        }

        /// <summary>
        /// 成交均价
        /// </summary>
        public double DealAvgPrice
        {
            get { return GetValue(() => DealAvgPrice); }
            set { SetValue(() => DealAvgPrice, value); }
        }

        /// <summary>
        /// 委托次数
        /// </summary>
        public int EntrustTimes
        {
            // EntrustTimes holds the count from the latest reply. It is the baseline that the
            // update methods subtract from the incoming count before adding the difference to
            // TotalEntrustTimes.
            get { return GetValue(() => EntrustTimes); }
            set { SetValue(() => EntrustTimes, value); }
        }

        /// <summary>
        /// 买入委托次数
        /// </summary>
        public int BuyEntrustTimes
        {
            get { return GetValue(() => BuyEntrustTimes); }
            set { SetValue(() => BuyEntrustTimes, value); }
        }

        /// <summary>
        /// 卖出委托次数
        /// </summary>
        public int SellEntrustTimes
        {
            get { return GetValue(() => SellEntrustTimes); }
            set { SetValue(() => SellEntrustTimes, value); }
        }

        /// <summary>
        /// 总委托次
        /// </summary>
        public int TotalEntrustTimes
        {
            // TotalEntrustTimes is accumulated, not copied. Each UpdateData or UpdateAmountData
            // call adds the change in EntrustTimes, and UpdateDetailInfo overwrites it with the
            // buy plus sell sum.
            get { return GetValue(() => TotalEntrustTimes); }
            set { SetValue(() => TotalEntrustTimes, value); }
        }

        /// <summary>
        /// 委托失败次数
        /// </summary>
        public int CanceledTimes
        {
            get { return GetValue(() => CanceledTimes); }
            set { SetValue(() => CanceledTimes, value); }
        }

        /// <summary>
        /// 买入废单次数
        /// </summary>
        public int BuyCanceledTimes
        {
            get { return GetValue(() => BuyCanceledTimes); }
            set { SetValue(() => BuyCanceledTimes, value); }
        }

        /// <summary>
        /// 卖出废单次数
        /// </summary>
        public int SellCanceledTimes
        {
            get { return GetValue(() => SellCanceledTimes); }
            set { SetValue(() => SellCanceledTimes, value); }
        }

        /// <summary>
        /// 总废单次数
        /// </summary>
        public int TotalCanceledTimes
        {
            // TotalCanceledTimes follows the same rule as TotalEntrustTimes, driven by changes in
            // CanceledTimes.
            get { return GetValue(() => TotalCanceledTimes); }
            set { SetValue(() => TotalCanceledTimes, value); }
        }

        /// <summary>
        /// 消息摘要
        /// </summary>
        public string Message
        {
            get { return GetValue(() => Message); }
            set { SetValue(() => Message, value); }
        }

        /// <summary>
        /// 算法指令代码
        /// </summary>
        public long SchemeCode
        {
            // SchemeCode is refreshed only by UpdateData, not by the status-only or amount-only
            // updates.
            get { return GetValue(() => SchemeCode); }
            set { SetValue(() => SchemeCode, value); }
        }

        /// <summary>
        /// 交易所委托编号
        /// 特殊算法返回，用于撤单
        /// </summary>
        public long OriginNo
        {
            // OriginNo is not copied by UpdateStatusData, UpdateAmountData or UpdateData, so it
            // stays as first assigned.
            get { return GetValue(() => OriginNo); }
            set { SetValue(() => OriginNo, value); }
        }

        /// <summary>
        /// 盈亏总金额
        /// </summary>
        public double ProfitBalance
        {
            get { return GetValue(() => ProfitBalance); }
            set { SetValue(() => ProfitBalance, value); }
        }

        /// <summary>
        /// 总费用
        /// </summary>
        public double Fee
        {
            get { return GetValue(() => Fee); }
            set { SetValue(() => Fee, value); }
        }

        /// <summary>
        /// 含费用盈亏总金额
        /// </summary>
        public double ProfitBalanceContainFee
        {
            get { return GetValue(() => ProfitBalanceContainFee); }
            set { SetValue(() => ProfitBalanceContainFee, value); }
        }

        /// <summary>
        /// 买入委托数量
        /// </summary>
        public double BuyEntrustAmount
        {
            get { return GetValue(() => BuyEntrustAmount); }
            set { SetValue(() => BuyEntrustAmount, value); }
        }

        /// <summary>
        /// 卖出委托数量
        /// </summary>
        public double SellEntrustAmount
        {
            get { return GetValue(() => SellEntrustAmount); }
            set { SetValue(() => SellEntrustAmount, value); }
        }

        /// <summary>
        /// 买入成交数量
        /// </summary>
        public double BuyDealAmount
        {
            get { return GetValue(() => BuyDealAmount); }
            set { SetValue(() => BuyDealAmount, value); }
        }

        /// <summary>
        /// 卖出成交数量
        /// </summary>
        public double SellDealAmount
        {
            get { return GetValue(() => SellDealAmount); }
            set { SetValue(() => SellDealAmount, value); }
        }

        /// <summary>
        /// 买入成交金额
        /// </summary>
        public double BuyDealBalance
        {
            get { return GetValue(() => BuyDealBalance); }
            set { SetValue(() => BuyDealBalance, value); }
        }

        /// <summary>
        /// 卖出成交金额
        /// </summary>
        public double SellDealBalance
        {
            get { return GetValue(() => SellDealBalance); }
            set { SetValue(() => SellDealBalance, value); }
        }

        /// <summary>
        /// 买入成交均价
        /// </summary>
        public double BuyDealAvgPrice
        {
            get { return GetValue(() => BuyDealAvgPrice); }
            set { SetValue(() => BuyDealAvgPrice, value); }
        }

        /// <summary>
        /// 卖出成交均价
        /// </summary>
        public double SellDealAvgPrice
        {
            get { return GetValue(() => SellDealAvgPrice); }
            set { SetValue(() => SellDealAvgPrice, value); }
        }


        /// <summary>
        /// 最新修改顺序的标识，局部有效，升序
        /// </summary>
        public int UpdateItemId
        {
            // UpdateStatusData and UpdateData copy UpdateItemId, but UpdateAmountData does not.
            // After an amount-only update, it still reflects the previous status change.
            get { return GetValue(() => UpdateItemId); }
            set { SetValue(() => UpdateItemId, value); }
        }

        /// <summary>
        /// 策略查询最大编号
        /// </summary>
        public int MessageId
        {
            // UpdateDetailInfo compares the MessageId of the buy and sell records to decide which
            // side's profit and fee figures the merged record shows.
            get { return GetValue(() => MessageId); }
            set { SetValue(() => MessageId, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            // IsChecked can also be reset by reading CanCancel, not only by assignment from
            // outside.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 是否允许撤销算法指令
        /// </summary>
        public bool CanCancel
        {
            get
            {
                // r is true while AlgoStatus is not terminal, meaning the instance may still be
                // cancelled.
                var r = !TradeApiStrategyInsStatusHelper.IsTerminal(AlgoStatus.ToString());
                // Reading CanCancel also unchecks a finished row, so a terminal instance does not
                // stay selected. For example, a checked row with a terminal status returns false,
                // and IsChecked becomes false through SetValue as a side effect of the read.
                if(!r && IsChecked)
                {
                    IsChecked = false;
                }
                return r;
            }
        }

        /// <summary>
        /// 更新状态相关的数据
        /// </summary>
        /// <param name="info"></param>
        public void UpdateStatusData(QuerySchemeInsInfoResponse info)
        {
            // Only status, message and item id are copied; quantities stay as they were.
            // SchemeInfoStatus after this call therefore judges the new AlgoStatus against the old
            // DealAmount and InsAmount. info must not be null, since every method here
            // dereferences its argument without a check.
            AlgoStatus = info.AlgoStatus;
            Message = info.Message;
            UpdateItemId = info.UpdateItemId;
        }

        /// <summary>
        /// 更新金额统计数据
        /// </summary>
        public void UpdateAmountData(QuerySchemeInsInfoResponse info)
        {
            // Quantities, balances, profit, fee and the buy/sell split are refreshed. Identity,
            // InsAmount, InsPrice, AlgoStatus, Message, SchemeCode and UpdateItemId are left
            // untouched.
            EntrustAmount = info.EntrustAmount;
            DealAmount = info.DealAmount;
            DealBalance = info.DealBalance;
            DealAvgPrice = info.DealAvgPrice;
            // The difference must be taken before EntrustTimes is overwritten, otherwise it would
            // always be zero. Example: held EntrustTimes 3 and TotalEntrustTimes 3 with incoming 5
            // give a difference of 2, so TotalEntrustTimes becomes 5 and EntrustTimes becomes 5.
            // An incoming count below the held one gives a negative difference and lowers the
            // total.
            var addEntrustTimes1 = info.EntrustTimes - EntrustTimes;
            TotalEntrustTimes += addEntrustTimes1;
            EntrustTimes = info.EntrustTimes;
            // The same delta step applies to rejects. For example, held CanceledTimes 1 and
            // incoming 4 add 3 to TotalCanceledTimes.
            var addCanceledTimes = info.CanceledTimes - CanceledTimes;
            TotalCanceledTimes += addCanceledTimes;
            CanceledTimes = info.CanceledTimes;
            ProfitBalance = info.ProfitBalance;
            Fee = info.Fee;
            ProfitBalanceContainFee = info.ProfitBalanceContainFee;
            BuyEntrustAmount = info.BuyEntrustAmount;
            SellEntrustAmount = info.SellEntrustAmount;
            BuyDealAmount = info.BuyDealAmount;
            SellDealAmount = info.SellDealAmount;
            BuyDealBalance = info.BuyDealBalance;
            SellDealBalance = info.SellDealBalance;
            BuyDealAvgPrice = info.BuyDealAvgPrice;
            SellDealAvgPrice = info.SellDealAvgPrice;
            MessageId = info.MessageId;
        }

        /// <summary>
        /// 更新所有数据
        /// </summary>
        public void UpdateData(QuerySchemeInsInfoResponse info)
        {
            // Almost every field is copied from info. It skips FundAccount, AssetProp, OriginNo,
            // IsChecked, MatchType, the buy and sell scheme codes and statuses, and the buy and
            // sell entrust and cancel counts.
            StrategyId = info.StrategyId;
            SchemeInsCode = info.SchemeInsCode;
            AlgoStatus = info.AlgoStatus;
            MarketNo = info.MarketNo;
            ReportCode = info.ReportCode;
            StockName = info.StockName;
            EntrustDirection = info.EntrustDirection;
            InsAmount = info.InsAmount;
            InsPrice = info.InsPrice;
            EntrustAmount = info.EntrustAmount;
            DealAmount = info.DealAmount;
            DealBalance = info.DealBalance;
            DealAvgPrice = info.DealAvgPrice;
            // This is the same ordered delta accumulation as in UpdateAmountData. Calling both for
            // one reply does not double count, because the second call finds no change in the
            // counter.
            var addEntrustTimes1 = info.EntrustTimes - EntrustTimes;
            TotalEntrustTimes += addEntrustTimes1;
            EntrustTimes = info.EntrustTimes;
            var addCanceledTimes = info.CanceledTimes - CanceledTimes;
            TotalCanceledTimes += addCanceledTimes;
            CanceledTimes = info.CanceledTimes;
            Message = info.Message;
            SchemeCode = info.SchemeCode;
            ProfitBalance = info.ProfitBalance;
            Fee = info.Fee;
            ProfitBalanceContainFee = info.ProfitBalanceContainFee;
            BuyEntrustAmount = info.BuyEntrustAmount;
            SellEntrustAmount = info.SellEntrustAmount;
            BuyDealAmount = info.BuyDealAmount;
            SellDealAmount = info.SellDealAmount;
            BuyDealBalance = info.BuyDealBalance;
            SellDealBalance = info.SellDealBalance;
            BuyDealAvgPrice = info.BuyDealAvgPrice;
            SellDealAvgPrice = info.SellDealAvgPrice;
            UpdateItemId = info.UpdateItemId;
            MessageId = info.MessageId;
        }

        /// <summary>
        /// Works only on its two arguments and never reads or writes the instance it is called on.
        /// The buy record is changed in place and returned; the sell record is only read. Both must
        /// be non-null.
        /// </summary>
        public QuerySchemeInsInfoResponse UpdateDetailInfo(QuerySchemeInsInfoResponse buyDetailInfo, QuerySchemeInsInfoResponse sellDetailInfo)
        {
            buyDetailInfo.StrategyId = buyDetailInfo.StrategyId;
            // The buy record's own totals are mirrored into its Buy fields and the sell record's
            // totals into the Sell fields, so one row carries both sides.
            buyDetailInfo.BuyEntrustAmount = buyDetailInfo.EntrustAmount;
            buyDetailInfo.BuyDealAmount = buyDetailInfo.DealAmount;
            buyDetailInfo.BuyDealBalance = buyDetailInfo.DealBalance;
            buyDetailInfo.BuyDealAvgPrice = buyDetailInfo.DealAvgPrice;
            buyDetailInfo.BuySchemeInsCode = buyDetailInfo.SchemeInsCode;
            buyDetailInfo.BuyAlgoStatus = buyDetailInfo.AlgoStatus;
            buyDetailInfo.SellEntrustAmount = sellDetailInfo.EntrustAmount;
            buyDetailInfo.SellDealAmount = sellDetailInfo.DealAmount;
            buyDetailInfo.SellDealBalance = sellDetailInfo.DealBalance;
            buyDetailInfo.SellDealAvgPrice = sellDetailInfo.DealAvgPrice;
            buyDetailInfo.SellSchemeInsCode = sellDetailInfo.SchemeInsCode;
            buyDetailInfo.SellAlgoStatus = sellDetailInfo.AlgoStatus;
            // TotalEntrustTimes and TotalCanceledTimes are overwritten with buy plus sell,
            // discarding any value accumulated earlier. For example, buy 4 and sell 6 entrust
            // times give 10. A later UpdateData on this record then adds deltas of the buy-side
            // EntrustTimes onto that sum.
            buyDetailInfo.TotalEntrustTimes = buyDetailInfo.EntrustTimes + sellDetailInfo.EntrustTimes;

            buyDetailInfo.TotalCanceledTimes = buyDetailInfo.CanceledTimes + sellDetailInfo.CanceledTimes;
            // Profit, fee and fee-inclusive profit come from the sell record only when its
            // MessageId is strictly larger, for example sell 12 against buy 10. On a tie or a
            // smaller value, the buy record's own figures remain. AlgoStatus, and with it
            // SchemeInfoStatus and CanCancel, stays that of the buy side.
            if (sellDetailInfo.MessageId > buyDetailInfo.MessageId)
            {
                buyDetailInfo.ProfitBalance = sellDetailInfo.ProfitBalance;
                buyDetailInfo.Fee = sellDetailInfo.Fee;
                buyDetailInfo.ProfitBalanceContainFee = sellDetailInfo.ProfitBalanceContainFee;
            }
            return buyDetailInfo;
        }
    }
}
