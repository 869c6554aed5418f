/*
 * Builds the view model for a dialog that adds another trading account. The constructor reads
 * settings and rights to set an optional password length limit, whether a section number is
 * required, and which user types are offered. It then fills the section list from Section.xml.
 * OkCommand checks the bound fields in a fixed order and, when a section number is required,
 * prefixes it onto FundAccount before setting DialogResult to true and closing. CancelCommand only
 * sets DialogResult to false and closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class MultiAccountAddViewModel: Plugin
    {
        public MultiAccountAddViewModel()
        {
            // 是否存在密码长度限制选项
            IsPasswordLengthLimit = !string.IsNullOrEmpty(SettingService.Read<string>("Trade.PasswordLength")) ? true : false;
            if (IsPasswordLengthLimit)
            {
                // This line is reached only when the setting is non-empty. A value such as "8"
                // sets the limit to 8, while text that is not an integer makes int.Parse throw out
                // of the constructor.
                PasswordMaxLength = int.Parse(SettingService.Read<string>("Trade.PasswordLength"));
            }

            // 是否存在特殊权限检查，界面显示不一样
            var specialRight = SpecialRightHelper.GetRightByIndex(9, SpecialRightHelper.SignalGuid);

            // 检查股东代码开关
            NeedSectionNo = SettingService.Read<bool>("Trade.HolderNeed");

            // 交易类型
            UserTypes = new List<UserType>();
            UserTypes.Add(UserType.Secu);

            // The condition reduces to specialRight || Global.HasCreditRight, so holding the
            // special right offers Credit whatever the global flag says.
            if (specialRight || (!specialRight && Global.HasCreditRight))
            {
                UserTypes.Add(UserType.Credit);
            }

            // Same rule as for Credit, applied to the option right.
            if (specialRight || (!specialRight && Global.HasOptionRight))
            {
                UserTypes.Add(UserType.Option);
            }

            // Secu is always added first, so the list is never empty and Secu is the initial
            // selection.
            UserType = UserTypes.First();

            Load();
        }

        public List<UserType> UserTypes
        {
            get { return GetValue(() => UserTypes); }
            set { SetValue(() => UserTypes, value); }
        }

        public UserType UserType
        {
            get { return GetValue(() => UserType); }
            set { SetValue(() => UserType, value); }
        }

        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        public string FundAccountName
        {
            get { return GetValue(() => FundAccountName); }
            set { SetValue(() => FundAccountName, value); }
        }

        public string SectionNo
        {
            get { return GetValue(() => SectionNo); }
            set { SetValue(() => SectionNo, value); }
        }

        /// <summary>
        /// 当前连接上的服务器股东代码信息
        /// </summary>
        public ObservableCollection<SectionInfo> SectionInfo
        {
            get { return GetValue(() => SectionInfo); }
            set { SetValue(() => SectionInfo, value); }
        }

        public bool NeedSectionNo
        {
            get { return GetValue(() => NeedSectionNo); }
            set { SetValue(() => NeedSectionNo, value); }
        }

        public string Password
        {
            get { return GetValue(() => Password); }
            set { SetValue(() => Password, value); }
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public bool IsPasswordLengthLimit
        {
            get { return GetValue(() => IsPasswordLengthLimit); }
            set { SetValue(() => IsPasswordLengthLimit, value); }
        }

        public int PasswordMaxLength
        {
            get { return GetValue(() => PasswordMaxLength); }
            set { SetValue(() => PasswordMaxLength, value); }
        }

        public ICommand OkCommand
        {
            get
            {
                // Each read of OkCommand creates a new command. The first failing check shows a
                // message, returns and leaves the dialog open with DialogResult unchanged.
                return new DelegateCommand(() =>
                {
                    if (NeedSectionNo && string.IsNullOrEmpty(SectionNo))
                    {
                        MessageBox.Info("请选择股东代码.", "增加账户");
                        return;
                    }

                    if (string.IsNullOrEmpty(FundAccount))
                    {
                        MessageBox.Info("资金账户不可以为空.", "增加账户");
                        Focus(() => FundAccount);
                        return;
                    }

                    if (string.IsNullOrEmpty(Password))
                    {
                        MessageBox.Info("登录密码不可以为空.", "增加账户");
                        Focus(() => Password);
                        return;
                    }

                    // 先组合股东代码
                    if (NeedSectionNo)
                        FundAccount = SectionNo + FundAccount;

                    // FundAccount now holds the combined value when a section number is required.
                    // For example, section "A1" and account "1234" leave "A11234".
                    DialogResult = true;
                    TryClose();
                });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The entered fields are left as they are, so DialogResult false is the only
                    // sign that the dialog was cancelled.
                    DialogResult = false;
                    TryClose();
                });
            }
        }

        private void Load()
        {
            List<SectionInfo> sectionInfos = new List<SectionInfo>();
            // Every entry under the Items node of Section.xml becomes one section entry, in file
            // order.
            foreach (ConfigItem item in Config.Open("Section.xml")["Items"].Items)
            {
                // The section number joins the Market and SectionNo attributes, so Market "1" with
                // SectionNo "B22" gives "1B22". This combined text is what OkCommand later
                // prefixes onto the fund account.
                sectionInfos.Add(new SectionInfo
                {
                    SectionNo = item.GetAttribute("Market") + item.GetAttribute("SectionNo"),
                    SectionName = item.GetAttribute("Name")
                });
            }
            // The whole collection is replaced rather than appended to, so calling Load again does
            // not duplicate entries.
            SectionInfo = new ObservableCollection<SectionInfo>(sectionInfos);
        }
    }
}
