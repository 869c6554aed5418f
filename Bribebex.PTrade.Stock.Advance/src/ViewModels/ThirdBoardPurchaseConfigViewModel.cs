/*
 * View model for a dialog that edits a third-board purchase setting: a begin time, an end time, an
 * entrust amount and a blacklist of codes. SetParameterValue copies these values in from a
 * ThirdBoardPurchaseParameter, the commands edit the blacklist, and IsValid checks the values
 * before deferring to the base checks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class ThirdBoardPurchaseConfigViewModel : ConfigDialog
    {
        public ThirdBoardPurchaseConfigViewModel(IToolParameter parameter)
            : base(parameter)
        {
        }
        /// <summary>
        /// 起始时间
        /// </summary>
        public int BeginTime
        {
            get { return GetValue(() => BeginTime); }
            set { SetValue(() => BeginTime, value); }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public int EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }
        /// <summary>
        /// 委买数量
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public ObservableCollection<string> BlackList
        {
            get { return GetValue(() => BlackList); }
            set { SetValue(() => BlackList, value); }
        }

        public ICommand AddCommand
        {
            // Each read builds a new command. An entry can be added only when it is non-null,
            // exactly six characters long and not already listed, so a code such as "600000" can
            // be added once.
            get { return new DelegateCommand<string>(p => BlackList.Add(p), q => { return q != null && (q.Length == 6) && !BlackList.Any(i => i == q); }); }
        }

        public ICommand DeleteCommand
        {
            get { return new DelegateCommand<string>(p => BlackList.Remove(p)); }
        }

        public ICommand ClearCommand
        {
            get { return new DelegateCommand(() => BlackList.Clear()); }
        }

        protected override void SetParameterValue(IToolParameter parameter)
        {
            var withdrawPurchase = parameter as Models.ThirdBoardPurchaseParameter;
            if (withdrawPurchase != null)
            {
                BeginTime = withdrawPurchase.BeginTime;
                EndTime = withdrawPurchase.EndTime;
                EntrustAmount = withdrawPurchase.EntrustAmount;
                // Only the keys of the parameter's blacklist are kept, and they go into a new
                // collection.
                BlackList = new ObservableCollection<string>(withdrawPurchase.BlackList.Select(i => i.Key));
            }
        }

        protected override bool IsValid()
        {
            // Equal begin and end values fail here as well.
            if (BeginTime >= EndTime)
            {
                MessageBox.Warn("起始时间必须大于结束时间", "参数设置异常");
                return false;
            }

            // Zero also fails, so the amount must be at least 1.
            if (EntrustAmount <= 0)
            {
                MessageBox.Warn("委买金额必须大于0", "参数设置异常");
                return false;
            }

            // The base checks run only when both checks above pass.
            return base.IsValid();
        }
    }
}
