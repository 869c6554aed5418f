/*
 * Holds one strategy-mall entry as a bindable model, with each value read and written through
 * BindableBase's GetValue and SetValue, keyed by the property expression. Most properties are
 * plain stored values, but a few are derived: EndDate is rewritten on assignment, SuitFundText is
 * built from StrategySuitFund, and EnableCreate is computed from IsSucribe and StrategyForbidFlag.
 * The setters of those inputs pass a callback to SetValue that raises a change notification for
 * the dependent name, so bindings on the derived properties refresh when their sources change.
 */
using System;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Quantization.Models
{
    public class StrategyMallData : BindableBase
    {
        public StrategyMallData()
        {

        }
        //链接类型
        public string LinkType
        {
            get { return GetValue(() => this.LinkType); }
            set { SetValue(() => this.LinkType, value); }
        }
        //策略ID
        public string StrategyKey
        {
            get { return GetValue(()=> this.StrategyKey); }
            set { SetValue(() => this.StrategyKey, value); }
        }

        //策略名称
        public string StrategyName
        {
            get { return GetValue(() => this.StrategyName); }
            set { SetValue(() => this.StrategyName, value); }
        }

        //策略状态
        public string StrategyStatus
        {
            get { return GetValue(() => this.StrategyStatus); }
            set { SetValue(()=>this.StrategyStatus,value); }
        }
        public bool IsAuth
        {
            get { return GetValue(() => this.IsAuth); }
            set { SetValue(() => this.IsAuth, value); }
        }
        //策略标记
        public string StrategyMark
        {
            get { return GetValue(() => this.StrategyMark); }
            set { SetValue(() => this.StrategyMark, value); }
        }
        //策略简介
        public string StrategyIntroduce
        {
            get { return GetValue(() => this.StrategyIntroduce); }
            set { SetValue(() => this.StrategyIntroduce, value); }
        }

        //发布日期
        public int CreateDate
        {
            get { return GetValue(() => this.CreateDate); }
            set { SetValue(() => this.CreateDate, value); }
        }
        
        //结束日期
        public string EndDate
        {
            get { return GetValue(() => this.EndDate); }
            // The stored value is the output of RenW rather than the raw input, so reading EndDate
            // returns the decorated text, and assigning that text back would append the suffix a
            // second time.
            set { SetValue(() => this.EndDate, RenW(value)); }
        }

        /// <summary>
        /// Appends the stop-subscription suffix, so an input of "X" becomes "X后停止订阅"; null or empty
        /// input yields null, which leaves the bound text blank instead of showing the suffix on
        /// its own.
        /// </summary>
        string RenW(string a)
        {
            if (!string.IsNullOrEmpty(a))
            {
                return $"{a}后停止订阅";
            }
            else
                return null;
        }

        //策略标签
        public string StrategyTag
        {
            get { return GetValue(() => this.StrategyTag); }
            set { SetValue(() => this.StrategyTag, value); }
        }

        //策略作者
        public string StrategyAuthor
        {
            get { return GetValue(() => this.StrategyAuthor); }
            set { SetValue(() => this.StrategyAuthor, value); }
        }

        //策略口碑评分
        public int StrategyScore
        {
            get { return GetValue(() => this.StrategyScore); }
            set { SetValue(() => this.StrategyScore, value); }
        }

        private string _suitFundText;
        //策略适合资金
        public string StrategySuitFund
        {
            get { return GetValue(() => this.StrategySuitFund); }
            // SuitFundText has no stored value of its own and is computed from this property, so
            // its notification is raised here; without it, a label bound to SuitFundText would
            // keep showing the old amount.
            set { SetValue(() => this.StrategySuitFund, value, () => {
                OnPropertyChanged("SuitFundText");
            }); }
        }
        public string SuitFundText
        {
            get
            {
                // Derived on every read, so StrategySuitFund "50" yields "50万", while a null fund
                // still yields the bare "万" unit.
                return $"{this.StrategySuitFund}万";
            }
            set
            {
                _suitFundText = value;
                OnPropertyChanged("StrategyForbidFlag");
            }
        }

        //策略回测标识
        public string StrategyBacktestFlag
        {
            get { return GetValue(() => this.StrategyBacktestFlag); }
            set { SetValue(() => this.StrategyBacktestFlag, value); }
        }

        //策略持仓显示标识
        public string StrategyPositionFlag
        {
            get { return GetValue(() => this.StrategyPositionFlag); }
            set { SetValue(() => this.StrategyPositionFlag, value); }
        }

        //调仓开关标识
        public string StrategyAdjustFlag
        {
            get { return GetValue(() => this.StrategyAdjustFlag); }
            set { SetValue(() => this.StrategyAdjustFlag, value); }
        }

        //查看策略说明
        public string StrategyContentFlag
        {
            get { return GetValue(() => this.StrategyContentFlag); }
            set { SetValue(() => this.StrategyContentFlag, value); }
        }

        //订阅策略
        public string StrategySubscribeUrl
        {
            get { return GetValue(() => this.StrategySubscribeUrl); }
            set { SetValue(() => this.StrategySubscribeUrl, value); }
        }

        //退订策略
        public string StrategyUnsubscribeUrl
        {
            get { return GetValue(() => this.StrategyUnsubscribeUrl); }
            set { SetValue(() => this.StrategyUnsubscribeUrl, value); }
        }

        //策略是否禁止新增
        public string StrategyForbidFlag
        {
            get { return GetValue(() => this.StrategyForbidFlag); }
            // EnableCreate reads this flag, so it is re-announced here; the IsSucribe setter does
            // the same for EnableCreate's other input.
            set { SetValue(() => this.StrategyForbidFlag, value, () => {
                OnPropertyChanged("EnableCreate");
            }); }
        }
        //策略状态
        public string NewStrategyStatus
        {
            get { return GetValue(() => this.NewStrategyStatus); }
            set { SetValue(() => this.NewStrategyStatus, value); }
        }
        public bool EnableCreate
        {
            get
            {
                // True only when the user is subscribed and the flag is exactly "N". The
                // comparison is case-sensitive, so "n", "Y", null or empty all make this false.
                return IsSucribe && this.StrategyForbidFlag == "N";
            }
        }
        //组合策略收益
        public Double AlgorithmPeriodReturn
        {
            get { return GetValue(() => this.AlgorithmPeriodReturn); }
            set { SetValue(() => this.AlgorithmPeriodReturn, value); }
        }

        //基准收益
        public Double BenchmarkPeriodReturn
        {
            get { return GetValue(() => this.BenchmarkPeriodReturn); }
            set { SetValue(() => this.BenchmarkPeriodReturn, value); }
        }

        //最大回撤
        public Double MaxDrawdown
        {
            get { return GetValue(() => this.MaxDrawdown); }
            set { SetValue(() => this.MaxDrawdown, value); }
        }

        //年化收益
        public Double AnnualizedReturn
        {
            get { return GetValue(() => this.AnnualizedReturn); }
            set { SetValue(() => this.AnnualizedReturn, value); }
        }
        //付费标识
        public string StrategyPayFlag
        {
            get { return GetValue(() => this.StrategyPayFlag); }
            set { SetValue(() => this.StrategyPayFlag, value); }
        }

        //用户是否订阅策略
        public bool IsSucribe
        {
            get { return GetValue(() => this.IsSucribe); }
            // Re-announces EnableCreate because the subscription state is one of its two inputs;
            // without this, anything bound to EnableCreate would keep its previous value after a
            // subscription change.
            set { SetValue(() =>this.IsSucribe, value,()=> {
                OnPropertyChanged("EnableCreate");
            }); }
        }
        
        //用户是否收藏策略
        public bool IsCollect
        {
            get { return GetValue(() => this.IsCollect); }
            set { SetValue(() => this.IsCollect, value); }
        }
    }
}
