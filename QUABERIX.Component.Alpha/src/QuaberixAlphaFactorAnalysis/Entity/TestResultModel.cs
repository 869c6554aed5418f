/*
 * Holds one dated row of grouped factor test results. There are three families of five values
 * each, one per group Q1 to Q5, followed by long-short year rate, max drawdown, IR and the group
 * order. All values except Id go through the base class value store so that bound views update.
 * The five-group layout is fixed by the properties, so results with a different number of groups
 * have nowhere to go.
 */
using System;
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    public class TestResultModel : ViewModelBase
    {
        //任务Id
        public string Id { get; set; }
        //交易日期
        public string DateTime
        {
            // String date; inside this class the name DateTime refers to this property, not
            // System.DateTime.
            get { return GetValue(() => DateTime); }
            set { SetValue(() => DateTime, value); }
        }

        //第1组因子平均值
        public double Q1ForYear
        {
            // First of the "ForYear" family, Q1 to Q5. A mapping must fill each of the five by
            // group index, because there is no collection to loop over.
            get { return GetValue(() => Q1ForYear); }
            set { SetValue(() => Q1ForYear, value); }
        }
        //第2组因子平均值
        public double Q2ForYear
        {
            get { return GetValue(() => Q2ForYear); }
            set { SetValue(() => Q2ForYear, value); }
        }
        //第3组因子平均值
        public double Q3ForYear
        {
            get { return GetValue(() => Q3ForYear); }
            set { SetValue(() => Q3ForYear, value); }
        }
        //第4组因子平均值
        public double Q4ForYear
        {
            get { return GetValue(() => Q4ForYear); }
            set { SetValue(() => Q4ForYear, value); }
        }
        //第5组因子平均值
        public double Q5ForYear
        {
            get { return GetValue(() => Q5ForYear); }
            set { SetValue(() => Q5ForYear, value); }
        }

        //第1组因子年收益率
        public double Q1ForRate
        {
            // First of the "ForRate" family; each group number here lines up with the same number
            // in the other two families.
            get { return GetValue(() => Q1ForRate); }
            set { SetValue(() => Q1ForRate, value); }
        }
        //第2组因子年收益率
        public double Q2ForRate
        {
            get { return GetValue(() => Q2ForRate); }
            set { SetValue(() => Q2ForRate, value); }
        }
        //第3组因子年收益率
        public double Q3ForRate
        {
            get { return GetValue(() => Q3ForRate); }
            set { SetValue(() => Q3ForRate, value); }
        }
        //第4组因子年收益率
        public double Q4ForRate
        {
            get { return GetValue(() => Q4ForRate); }
            set { SetValue(() => Q4ForRate, value); }
        }
        //第5组因子年收益率
        public double Q5ForRate
        {
            get { return GetValue(() => Q5ForRate); }
            set { SetValue(() => Q5ForRate, value); }
        }

        //第1组因子最大回撤率
        public double Q1ForBack
        {
            // First of the "ForBack" family. Whether drawdowns are stored as positive or negative
            // numbers is decided by the code that fills them.
            get { return GetValue(() => Q1ForBack); }
            set { SetValue(() => Q1ForBack, value); }
        }
        //第2组因子最大回撤率
        public double Q2ForBack
        {
            get { return GetValue(() => Q2ForBack); }
            set { SetValue(() => Q2ForBack, value); }
        }
        //第3组因子最大回撤率
        public double Q3ForBack
        {
            get { return GetValue(() => Q3ForBack); }
            set { SetValue(() => Q3ForBack, value); }
        }
        //第4组因子最大回撤率
        public double Q4ForBack
        {
            get { return GetValue(() => Q4ForBack); }
            set { SetValue(() => Q4ForBack, value); }
        }
        //第5组因子最大回撤率
        public double Q5ForBack
        {
            get { return GetValue(() => Q5ForBack); }
            set { SetValue(() => Q5ForBack, value); }
        }
        //多空组合年收益率
        public double YearRate
        {
            // Long-short values describe the whole combination, not a single group, so they sit
            // outside the per-group families.
            get { return GetValue(() => YearRate); }
            set { SetValue(() => YearRate, value); }
        }
        //多空组合最大回撤率
        public double MaxBack
        {
            get { return GetValue(() => MaxBack); }
            set { SetValue(() => MaxBack, value); }
        }
        //IR
        public double IR
        {
            // Named IR, the same as the IR in RateCombineModel, but both classes are filled
            // independently.
            get { return GetValue(() => IR); }
            set { SetValue(() => IR, value); }
        }
        //分组排序
        public string GroupSort
        {
            // The group order is kept as one string, while the JSON summary row carries
            // bracket_order as a list; joining the list into this string is done by the code that
            // fills it.
            get { return GetValue(() => GroupSort); }
            set { SetValue(() => GroupSort, value); }
        }
    }

}
