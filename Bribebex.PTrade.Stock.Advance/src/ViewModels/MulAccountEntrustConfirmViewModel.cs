/*
 * Backs a confirmation dialog whose caller fills ConfirmInfos with per-group entries and sets
 * IsRefApply, then reads DialogResult. OkCommand sets DialogResult to true and CancelCommand sets
 * it to false. Neither command calls TryClose, so closing the view is left to whatever observes
 * DialogResult.
 */
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class MulAccountEntrustConfirmViewModel : Core.Plugin
    {
        /// <summary>
        /// 是否执行
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 操作账户的分组信息集合
        /// </summary>
        public List<MulAccountEntrustConfirmInfo> ConfirmInfos
        {
            get { return GetValue(() => ConfirmInfos); }
            set { SetValue(() => ConfirmInfos, value); }
        }

        /// <summary>
        /// 是否申请引用证券归还
        /// </summary>
        public bool IsRefApply
        {
            get { return GetValue(() => IsRefApply); }
            set { SetValue(() => IsRefApply, value); }
        }

        #region 构造函数
        public MulAccountEntrustConfirmViewModel()
        {
            // The list is created here so it is non-null from construction until a caller assigns
            // a different value.
            ConfirmInfos = new List<MulAccountEntrustConfirmInfo>();
        }
        #endregion

        #region 确定命令
        public DelegateCommand OkCommand
        {
            // Each read of the property builds a new DelegateCommand wrapping Ok.
            get { return new DelegateCommand(Ok); }
        }
        #endregion

        #region 取消命令
        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(Cancel); }
        }
        #endregion

        private void Ok()
        {
            // True means the user confirmed. DialogResult keeps whatever value it had until one of
            // the two commands runs.
            DialogResult = true;
        }

        private void Cancel()
        {
            DialogResult = false;
        }
    }
}
