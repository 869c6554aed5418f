/*
 * View model for a dialog that takes a trading-group name, either to create a new group or to
 * rename one. The constructor prefills the name and picks the title, and opening the dialog puts
 * focus on the first input. OK accepts the name only if it is neither blank nor the reserved
 * placeholder. On success it sets DialogResult to true. Cancel sets it to false, and it stays null
 * until one of the commands runs.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class HandicapSpreadTradeGroupMgrViewModel : Plugin
    {
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public string GroupName
        {
            get { return GetValue(() => GroupName); }
            set { SetValue(() => GroupName, value); }
        }

        /// <summary>
        /// isRename changes only the window title; in both modes the given name becomes the
        /// starting text of GroupName.
        /// </summary>
        public HandicapSpreadTradeGroupMgrViewModel(string groupName, bool isRename = false)
        {
            this.GroupName = groupName;
            Title = isRename ? "买卖组 - 重命名" : "新建买卖组"; 
            
        }

        public override void OnOpened()
        {
            base.OnOpened();
            FocusedElement = FocusedElement.FirstInput;
        }

        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(
                   () =>
                   {
                       // A name that is empty or of only spaces fails this check.
                       if (string.IsNullOrWhiteSpace(GroupName))
                       {
                           MessageBox.Info("买卖组名称无效", "交易客户端");
                           FocusedElement = FocusedElement.FirstInput;
                           return;
                       }
                       // The comparison is exact, so only the reserved string itself, with nothing
                       // added around it, is rejected here.
                       if (GroupName == "<未分组>")
                       {
                           MessageBox.Info("请勿使用保留字符串[<未分组>]作为买卖组名称", "交易客户端");
                           FocusedElement = FocusedElement.FirstInput;
                           return;
                       }
                       // Reached only when both checks pass; a failed check leaves DialogResult
                       // unchanged and sends focus back to the name box.
                       DialogResult = true;
                   });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(
                   () =>
                   {
                       // Cancel does not look at GroupName at all, so an invalid name can still be
                       // dismissed.
                       DialogResult = false;
                   });
            }
        }



    }
}
