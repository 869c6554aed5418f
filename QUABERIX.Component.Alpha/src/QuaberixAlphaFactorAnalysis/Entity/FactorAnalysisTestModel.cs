/*
 * Describes one factor test task as the client sees it: the factor and stock pool being tested,
 * the preprocessing and portfolio settings, and the run times. Plain auto-properties hold settings
 * that are filled in and read as values. The selection, favorite, name and time properties are
 * stored through the base class's GetValue/SetValue, so views can bind to them and follow their
 * changes. OldName keeps the earlier name so that a rename can be detected by comparing it with
 * Name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    public class FactorAnalysisTestModel : ViewModelBase
    {
        //测试任务ID
        public string Id { get; set; }
        //因子ID
        public string FactorID { get; set; }
        //因子名称
        public string FactorName { get; set; }
        //因子所属公司ID
        public string CompanyID { get; set; }
        //因子方向
        public string FactorSort { get; set; }
        //股票池ID
        public string StockPoolID { get; set; }
        //测试类型（快速测试 /深度测试）
        public string AnalysisType { get; set; }
        //是否加入意向
        public bool IsFavorites
        {
            // Stored in the ViewModelBase value store keyed by the property expression, not in a
            // field; a new property of this kind must use the same lambda in both accessors.
            get { return GetValue(() => IsFavorites); }
            set { SetValue(() => IsFavorites, value); }
        }
        //剔除上市不足N个月股票类型：默认传0（目前只有0）
        public string NewStockFilter { get; set; }
        //是否剔除ST股：Y（剔除） N（不剔除）
        public bool IsStFilter { get; set; }
        //行业划分标准：申万一级（安装2014标准） 申万二级（安装2014标准）
        public string IndustryCategory { get; set; }
        //基准指数ID：比如取值“ INDEX_ZXSZ_000906”表示取自带的“中证500”
        public string Benchmark { get; set; }
        //调仓频率：月度调仓（“Month”）
        public string HoldPositions { get; set; }
        //股票加权方式：等权加权（“Median”）
        public string StockWeightType { get; set; }
        //空值处理方式：行业中值法（“INDMEDIAN”）
        public string EmptyHandle { get; set; }
        //数据对齐
        public string DataBelong { get; set; }
        //离群值处理方式：Raw (原始)、StdMean(标准差剔除)、Quar(四分位剔除)
        public string OutliersHandle { get; set; }
        //中性化处理方式：None（无中性化）、BM（按市值中性）、BMI（按市值、行业中性）
        public string NeutralHandle { get; set; }

        /// <summary>
        /// Starts as an empty list, so code that adds style factors can do so without a null check,
        /// unless a caller assigns null.
        /// </summary>
        public List<String> StyleFactors { get; set; } = new List<string>();
        //是否选中
        public bool IsSelected
        {
            get { return GetValue(() => IsSelected); }
            set { SetValue(() => IsSelected, value); }
        }
        //测试名称
        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        //老的测试名称，用于和新名称对比是否发生改变以决定是否需要修改任务
        public string OldName { get; set; }

        //测试任务开始时间
        public DateTime StartTime
        {
            // Inside this class, DateTime refers to System.DateTime, because no member here is
            // named DateTime; the view-model classes below that declare a DateTime property do not
            // have this.
            get { return GetValue(() => StartTime); }
            set { SetValue(() => StartTime, value); }
        }
        //测试任务最近运行时间
        public DateTime RunTime
        {
            get { return GetValue(() => RunTime); }
            set { SetValue(() => RunTime, value); }
        }
        //测试任务结束时间
        public DateTime EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }

        /// <summary>
        /// Stays null until a caller assigns a source; the shown code never creates, cancels or
        /// disposes it.
        /// </summary>
        public CancellationTokenSource Token { get; set; }

    }
}
