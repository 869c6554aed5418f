using TORREBEX.WPF.Core;
namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// One row of the fund allotment table (收益目标分配): a return target or capital share, ticked or not.
    /// </summary>
    public class StrategyFundAllotVm : ViewModelBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this.GetValue(() => IsChecked);
            }
            set
            {
                this.SetValue(() => IsChecked, value);
            }
        }

        /// <summary>
        /// 序号
        /// </summary>
        public string AllotNo
        {
            get
            {
                return this.GetValue(() => AllotNo);
            }
            set
            {
                this.SetValue(() => AllotNo, value);
            }
        }

        /// <summary>
        /// 分配维度
        /// </summary>
        public string AllotCondition
        {
            get
            {
                return this.GetValue(() => AllotCondition);
            }
            set
            {
                this.SetValue(() => AllotCondition, value);
            }
        }

        /// <summary>
        /// 分配key
        /// </summary>
        public string AllotKey
        {
            get
            {
                return this.GetValue(() => AllotKey);
            }
            set
            {
                this.SetValue(() => AllotKey, value);
            }
        }

        /// <summary>
        /// 分配值
        /// </summary>
        public decimal AllotValue
        {
            get
            {
                return this.GetValue(() => AllotValue);
            }
            set
            {
                this.SetValue(() => AllotValue, value);
            }
        }

        /// <summary>
        /// 分配单位
        /// </summary>
        public string AllotUnit
        {
            get
            {
                return this.GetValue(() => AllotUnit);
            }
            set
            {
                this.SetValue(() => AllotUnit, value);
            }
        }
    }
}
