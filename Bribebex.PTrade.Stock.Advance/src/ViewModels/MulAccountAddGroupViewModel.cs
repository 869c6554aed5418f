/*
 * Backs a dialog that collects a group name and an optional remark. Save needs a non-empty name;
 * if it has one, it sets DialogResult to true and closes, while Cancel sets false and closes. The
 * opener can then read GroupName and Remark once the result is true.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class MulAccountAddGroupViewModel : Core.Plugin
    {
        public string GroupName
        {
            get { return GetValue(() => GroupName); }
            set { SetValue(() => GroupName, value); }
        }
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public System.Windows.Input.ICommand CancelCommand
        {
            get { return new WPF.Core.DelegateCommand(DoCancel); }
        }
        void DoCancel()
        {
            this.DialogResult = false;
            TryClose();
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get { return new WPF.Core.DelegateCommand(Save); }
        }

        void Save()
        {
            // string.IsNullOrEmpty rejects null and "", but a name made only of spaces passes and
            // is accepted.
            if (string.IsNullOrEmpty(GroupName))
            {
                WPF.Core.MessageBox.Info("请输入分组名", "提示");
                Focus(() => this.GroupName);
                return;
            }

            // DialogResult is assigned before TryClose so the result is already in place when
            // closing begins.
            this.DialogResult = true;
            TryClose();

        }

        /// <summary>
        /// 页面打开式调用
        /// </summary>
        public override void OnOpened()
        {
            // A name assigned before the dialog opens sends the first focus to Remark instead of
            // the name field.
            if (string.IsNullOrEmpty(GroupName))
            {
                Focus(() => GroupName);
            }
            else
            {
                Focus(() => Remark);
            }
        }
    }
}
