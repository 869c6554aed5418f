/*
 * Backs a login dialog that takes a password and a captcha, alongside account and group fields
 * that are only stored here. The constructor reads an optional maximum password length from
 * settings and creates the captcha refresh request. Login runs its checks in a fixed order:
 * password present, captcha entered, captcha equal to Captcha. The first failing check shows a
 * message, moves focus to that field and stops. Only a full pass sets DialogResult to true and
 * closes; Cancel sets false and closes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class MulAccountLoginViewModel : Core.Plugin
    {
        #region 构造函数
        public MulAccountLoginViewModel()
        {
            // The limit is on whenever the "MaxPasswordLength" setting is neither null nor empty.
            // For example, a stored "8" gives IsPasswordLengthLimit true and PasswordMaxLength 8.
            // An absent or empty value turns the limit off and leaves PasswordMaxLength
            // unassigned.
            IsPasswordLengthLimit = string.IsNullOrEmpty(SettingService.Read<string>("MaxPasswordLength")) ? false : true;
            if (IsPasswordLengthLimit)
            {
                // The setting is read a second time and passed to int.Parse, so it must hold a
                // plain integer string.
                PasswordMaxLength = int.Parse(SettingService.Read<string>("MaxPasswordLength"));
            }

            // Created during construction because Login calls Raise on it without a null check
            // after a captcha mismatch.
            CaptchaRefreshRequest = new InteractionRequest();
        }

        public override void OnOpened()
        {
            // The cursor starts in Password, the first field Login validates.
            Focus(() => Password);
        }

        private InteractionRequest _captchaRefreshRequest;

        /// <summary>
        /// The setter is private, so only the constructor assigns the request object.
        /// </summary>
        public InteractionRequest CaptchaRefreshRequest { get { return _captchaRefreshRequest; } private set { _captchaRefreshRequest = value; } }

        #endregion

        #region 属性
        /// <summary>
        /// 账户分组数据源
        /// </summary>
        public List<string> GroupInfos
        {
            get { return GetValue(() => GroupInfos); }
            set { SetValue(() => GroupInfos, value); }
        }
        /// <summary>
        /// 当前选中分组名称
        /// </summary>
        public string CurrGroupName
        {
            get { return GetValue(() => CurrGroupName); }
            set { SetValue(() => CurrGroupName, value); }
        }
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return GetValue(() => Password); }
            set { SetValue(() => Password, value); }
        }
        /// <summary>
        /// 验证码
        /// </summary>
        public string Captcha
        {
            get { return GetValue(() => Captcha); }
            set { SetValue(() => Captcha, value); }
        }
        /// <summary>
        /// 执行结果
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }
        /// <summary>
        /// 是否是分组登录
        /// </summary>
        public bool IsGroup
        {
            get { return GetValue(() => IsGroup); }
            set { SetValue(() => IsGroup, value); }
        }
        /// <summary>
        /// 输入验证码
        /// </summary>
        public string CaptchaInput
        {
            get { return GetValue(() => CaptchaInput); }
            set { SetValue(() => CaptchaInput, value); }
        }
        /// <summary>
        /// 是否是密码最大长度限制
        /// </summary>
        public bool IsPasswordLengthLimit
        {
            get { return GetValue(() => IsPasswordLengthLimit); }
            set { SetValue(() => IsPasswordLengthLimit, value); }
        }
        /// <summary>
        /// 密码最大长度
        /// </summary>
        public int PasswordMaxLength
        {
            get { return GetValue(() => PasswordMaxLength); }
            set { SetValue(() => PasswordMaxLength, value); }
        }
        #endregion

        /// <summary>
        /// 登录命令
        /// </summary>
        public System.Windows.Input.ICommand LoginCommand
        {
            get { return new DelegateCommand(Login); }
        }

        void Login()
        {
            // Because each check returns early, one click reports only the first problem found.
            if (string.IsNullOrEmpty(Password))
            {
                MessageBox.Info("请先输入密码", "信息");
                Focus(() => Password);
                return;
            }

            if (string.IsNullOrEmpty(CaptchaInput))
            {
                MessageBox.Info("请先输入验证码", "信息");
                Focus(() => CaptchaInput);
                return;
            }

            // This is an ordinal, case-sensitive string comparison. For example, typing "aB3x"
            // against a Captcha of "AB3X" counts as a mismatch.
            if (CaptchaInput != Captcha)
            {
                MessageBox.Info("验证码输入错误，请重新输入", "信息");
                Focus(() => CaptchaInput);
                // Raising the request lets its handlers replace the captcha. The wrong
                // CaptchaInput is not cleared here.
                CaptchaRefreshRequest.Raise();
                return;

            }

            // Reached only when all three checks pass; no other field is validated before the
            // dialog closes.
            DialogResult = true;
            TryClose();
        }

        public System.Windows.Input.ICommand CancelCommand
        {
            get { return new DelegateCommand(Cancel); }
        }

        void Cancel()
        {
            // Setting false lets the caller tell an explicit cancel apart from the true that a
            // successful login sets.
            DialogResult = false;
            TryClose();
        }
    }
}
