/*
 * Describes one strategy listed in the strategy mall: its identity, status, author, score, display
 * flags, subscribe links, return and drawdown figures, and whether the user has subscribed to it
 * or collected it. Most properties store through GetValue and SetValue keyed by a lambda naming
 * the property, but a few shape their values. EndDate stores a full notice sentence rather than
 * the raw value, SuitFundText is built from StrategySuitFund on every read, and EnableCreate is
 * derived from IsSucribe and StrategyForbidFlag. Setting IsSucribe also announces a change to
 * EnableCreate so that bound controls re-read it.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class StrategyMallData : BindableBase
    {
        /// <summary>
        /// Sets nothing; the caller fills every property after construction.
        /// </summary>
        public StrategyMallData()
        {
              
        }
        /// <summary>
        /// 链接类型1-策略书2-积木
        /// </summary>
        public string LinkType
        {
            get { return GetValue(() => LinkType); }
            set { SetValue(() => LinkType, value); }
        }

        /// <summary>
        /// 策略Key
        /// </summary>
        public string StrategyKey
        {
            get { return GetValue(() => StrategyKey); }
            set { SetValue(() => StrategyKey, value); }
        }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }

        /// <summary>
        /// 策略状态
        /// </summary>
        public string StrategyStatus
        {
            get { return GetValue(() => StrategyStatus); }
            set { SetValue(() => StrategyStatus, value); }
        }

        /// <summary>
        ///是否授权
        /// </summary>
        public bool IsAuth
        {
            // IsAuth, IsSucribe and IsCollect are independent flags, and only IsSucribe feeds
            // EnableCreate.
            get { return GetValue(() => IsAuth); }
            set { SetValue(() => IsAuth, value); }
        }

        /// <summary>
        ///策略标记
        /// </summary>
        public string StrategyMark
        {
            get { return GetValue(() => StrategyMark); }
            set {
                SetValue(() => StrategyMark, value);  
            }
        }
        /// <summary>
        ///策略简介
        /// </summary>
        public string StrategyIntroduce
        {
            get { return GetValue(() => StrategyIntroduce); }
            set { SetValue(() => StrategyIntroduce, value); }
        }

        /// <summary>
        ///创建日期
        /// </summary>
        public int CreateDate
        {
            get { return GetValue(() => CreateDate); }
            set { SetValue(() => CreateDate, value); }
        }

        /// <summary>
        ///数据更新至
        /// </summary>
        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set {
                // The value is wrapped by GetEnddate before it is stored, so the getter returns
                // the sentence, not the value passed in. Assigning EndDate's own result back to it
                // would wrap it a second time.
                SetValue(() => EndDate, GetEnddate(value));  
            }
        }
        /// <summary>
        /// Wraps a non-empty value v in the sentence 以上策略收益数据更新至v，仅供参考。, so an input of abc becomes
        /// 以上策略收益数据更新至abc，仅供参考。. Null and empty input both return null, which leaves EndDate null
        /// instead of holding a sentence with nothing after 至.
        /// </summary>
        private string GetEnddate(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                string str = $"以上策略收益数据更新至{value}，仅供参考。";
                return str;
            }
            return null;
        }
        /// <summary>
        ///策略标签
        /// </summary>
        public string StrategyTag
        {
            get { return GetValue(() => StrategyTag); }
            set { SetValue(() => StrategyTag, value); }
        }

        /// <summary>
        ///策略作者
        /// </summary>
        public string StrategyAuthor
        {
            get { return GetValue(() => StrategyAuthor); }
            set { SetValue(() => StrategyAuthor, value); }
        }

        /// <summary>
        ///策略评分
        /// </summary>
        public int StrategyScore
        {
            // The score is an int, so it cannot hold a fractional rating.
            get { return GetValue(() => StrategyScore); }
            set { SetValue(() => StrategyScore, value); }
        }

        /// <summary>
        ///适用资金
        /// </summary>
        public string StrategySuitFund
        {
            get { return GetValue(() => StrategySuitFund); }
            set { SetValue(() => StrategySuitFund, value); }
        }

        /// <summary>
        ///回测展示标志
        /// </summary>
        public string StrategyBacktestFlag
        {
            get { return GetValue(() => StrategyBacktestFlag); }
            set { SetValue(() => StrategyBacktestFlag, value); }
        }

        /// <summary>
        ///实盘仓位标志
        /// </summary>
        public string StrategyPositionFlag
        {
            get { return GetValue(() => StrategyPositionFlag); }
            set { SetValue(() => StrategyPositionFlag, value); }
        }

        /// <summary>
        ///调仓记录标志
        /// </summary>
        public string StrategyAdjustFlag
        {
            get { return GetValue(() => StrategyAdjustFlag); }
            set { SetValue(() => StrategyAdjustFlag, value); }
        }
        /// <summary>
        ///策略说明标志
        /// </summary>
        public string StrategyContentFlag
        {
            get { return GetValue(() => StrategyContentFlag); }
            set { SetValue(() => StrategyContentFlag, value); }
        }

        /// <summary>
        ///订阅按钮链接
        /// </summary>
        public string StrategySubscribeUrl
        {
            get { return GetValue(() => StrategySubscribeUrl); }
            set { SetValue(() => StrategySubscribeUrl, value); }
        }

        /// <summary>
        ///取消按钮链接
        /// </summary>
        public string StrategyUnsubscribeUrl
        {
            get { return GetValue(() => StrategyUnsubscribeUrl); }
            set { SetValue(() => StrategyUnsubscribeUrl, value); }
        }
        /// <summary>
        ///禁止标志（禁止创建运行）
        /// </summary>
        public string StrategyForbidFlag
        {
            // EnableCreate compares this with the exact string "0", so any other text, including
            // null or " 0", blocks creation.
            get { return GetValue(() => StrategyForbidFlag); }
            set { SetValue(() => StrategyForbidFlag, value); }
        }

        /// <summary>
        ///策略状态文本
        /// </summary>
        public string NewStrategyStatus
        {
            get { return GetValue(() => NewStrategyStatus); }
            set { SetValue(() => NewStrategyStatus, value); }
        }

        /// <summary>
        /// 策略区间收益率
        /// </summary>
        public double AlgorithmPeriodReturn
        {
            // Return figures are doubles kept as given; nothing here scales them to percent or
            // rounds them.
            get { return GetValue(() => AlgorithmPeriodReturn); }
            set { SetValue(() => AlgorithmPeriodReturn, value); }
        }

        /// <summary>
        ///基准区间收益率
        /// </summary>
        public double BenchmarkPeriodReturn
        {
            get { return GetValue(() => BenchmarkPeriodReturn); }
            set { SetValue(() => BenchmarkPeriodReturn, value); }
        }

        /// <summary>
        ///最大回撤
        /// </summary>
        public double MaxDrawdown
        {
            get { return GetValue(() => MaxDrawdown); }
            set { SetValue(() => MaxDrawdown, value); }
        }
        /// <summary>
        ///年化收益率
        /// </summary>
        public double AnnualizedReturn
        {
            get { return GetValue(() => AnnualizedReturn); }
            set { SetValue(() => AnnualizedReturn, value); }
        }

        /// <summary>
        ///策略的租用收费类型
        /// </summary>
        public string StrategyPayFlag
        {
            get { return GetValue(() => StrategyPayFlag); }
            set { SetValue(() => StrategyPayFlag, value); }
        }

        /// <summary>
        ///策略是否已经订阅
        /// </summary>
        public bool IsSucribe
        {
            get { return GetValue(() => IsSucribe); }
            // Passes SetValue a callback that raises a change notice for EnableCreate.
            // EnableCreate has no setter and is computed partly from IsSucribe, so the notice lets
            // bindings re-read it after a subscription change.
            set { SetValue(() => IsSucribe, value, () =>
            {
                OnPropertyChanged("EnableCreate");
            }); }
        }
        
        /// <summary>
        ///策略是否已经收藏
        /// </summary>
        public bool IsCollect
        {
            get { return GetValue(() => IsCollect); }
            set { SetValue(() => IsCollect, value);  }
        }

        private string suitFundText;
        public string SuitFundText
        {
            // Rebuilt from StrategySuitFund on every read: a StrategySuitFund of 10万 gives
            // 本策略建议10万资金使用, and a null StrategySuitFund gives 本策略建议资金使用.
            get { return $"本策略建议{StrategySuitFund}资金使用";}
            set
            {
                suitFundText = value;
                // Announces a change to SuitFundText so that bindings call the getter again and
                // pick up the current StrategySuitFund text.
                OnPropertyChanged("SuitFundText");
            }
        }

        /// <summary>
        /// True only when IsSucribe is true and StrategyForbidFlag is exactly "0". Subscribed with
        /// "0" gives true; subscribed with "1" or null gives false; not subscribed always gives
        /// false.
        /// </summary>
        public bool EnableCreate => IsSucribe && StrategyForbidFlag == "0";
    }
}
