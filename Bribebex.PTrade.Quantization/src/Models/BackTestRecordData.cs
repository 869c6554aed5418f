/*
 * Holds view-model records for back-test runs and strategy parameter entries. All three classes
 * derive from BindableBase, and each property reads and writes its value through the base's
 * GetValue and SetValue, passing a lambda that names the property. BackTestRecordData keeps one
 * run's id and name, a selection flag, profit, progress, maximum drawdown and its settings. Times,
 * range, frequency and base capital are held as strings, so any parsing or formatting happens
 * outside these classes. ShowParamsData wraps a single parameter string, and ShowParamsDataV2 adds
 * an optional details flag and details text. No class here validates its values or keeps them
 * consistent with each other.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 回测记录
    /// </summary>
    public class BackTestRecordData : BindableBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// 回测Id
        /// </summary>
        public string BackTestId { get { return GetValue(() => BackTestId); } set { SetValue(() => BackTestId, value); } }

        /// <summary>
        /// 回测名称
        /// </summary>
        public string BackTestName { get { return GetValue(() => BackTestName); } set { SetValue(() => BackTestName, value); } }

        /// <summary>
        /// 收益
        /// </summary>
        public decimal Profit { get { return GetValue(() => Profit); } set { SetValue(() => Profit, value); } }

        /// <summary>
        /// 进度
        /// </summary>
        public decimal Progress { get { return GetValue(() => Progress); } set { SetValue(() => Progress, value); } }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get { return GetValue(() => CreateTime); } set { SetValue(() => CreateTime, value); } }

        /// <summary>
        /// 测试时间段（如 2021.01.01-2021.02.01）
        /// </summary>
        public string RangeTime { get { return GetValue(() => RangeTime); } set { SetValue(() => RangeTime, value); } }

        /// <summary>
        /// 回测频率(如 25s秒，15m分钟)
        /// </summary>
        public string Frequency { get { return GetValue(() => Frequency); } set { SetValue(() => Frequency, value); } }

        /// <summary>
        /// 基准资金
        /// </summary>
        public string BaseCapital { get { return GetValue(() => BaseCapital); } set { SetValue(() => BaseCapital, value); } }

        /// <summary>
        /// 最大回撤
        /// </summary>
        public decimal MaxDrawdown { get { return GetValue(() => MaxDrawdown); } set { SetValue(() => MaxDrawdown, value); } }

        /// <summary>
        /// 回测开始时间
        /// </summary>
        public string StartTime { get { return GetValue(() => StartTime); } set { SetValue(() => StartTime, value); } }

        /// <summary>
        /// 回测结束时间
        /// </summary>
        public string EndTime { get { return GetValue(() => EndTime); } set { SetValue(() => EndTime, value); } }
    }

    /// <summary>
    /// 策略参数
    /// </summary>
    public class ShowParamsData : BindableBase
    {
        /// <summary>
        /// Stores the parameter text as given through the SingleParam setter, without checking it
        /// for null or empty.
        /// </summary>
        public ShowParamsData(string singleParam)
        {
            SingleParam = singleParam;
        }
        /// <summary>
        /// 参数详情
        /// </summary>
        public string SingleParam { get { return GetValue(() => SingleParam); } set { SetValue(() => SingleParam, value); } }
    }

    /// <summary>
    /// Parameter entry that can carry a longer details text alongside the short one. Its optional
    /// constructor arguments let callers create a plain entry with only the short text.
    /// </summary>
    public class ShowParamsDataV2 : BindableBase
    {
        /// <summary>
        /// With the defaults, new ShowParamsDataV2("x") has IsDetails false and DetailsParams set
        /// to an empty string rather than null.
        /// </summary>
        public ShowParamsDataV2(string singleParam,bool isDetails=false,string detailsParams="")
        {
            SingleParam = singleParam;
            // IsDetails is taken from its argument independently of DetailsParams, so passing true
            // with an empty details string is accepted.
            IsDetails = isDetails;
            DetailsParams = detailsParams;
        }
        /// <summary>
        /// 是否有详情
        /// </summary>
        public bool IsDetails { get { return GetValue(() => IsDetails); } set { SetValue(() => IsDetails, value); } }

        /// <summary>
        /// 详情参数
        /// </summary>
        public string DetailsParams { get { return GetValue(() => DetailsParams); } set { SetValue(() => DetailsParams, value); } }

        /// <summary>
        /// 简要参数
        /// </summary>
        public string SingleParam { get { return GetValue(() => SingleParam); } set { SetValue(() => SingleParam, value); } }
    }
}
