/*
 * Backs the login window's bindable settings and its commands. The constructor reads stored login
 * settings, selects the offered account types through SetOption, and then adjusts the operator
 * text, token requirement and account types for the gateway and counter-framework modes. The
 * commands show the configuration dialog, import a token file into TokenStr, and show the privacy
 * agreement, which ticks the agreement box when it is accepted. LoadHeader applies title and
 * background entries from the product config. LoadSectionInfo fills the section list from branch
 * query results. OnClosed ends the market process after a first-time login that did not pass
 * validation.
 */
using TORREBEX.WPF.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login.ViewModels;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    public partial class LoginPanel : Plugin, IBoot
    {
        /// <summary>
        /// 登录配置副标题字体粗度
        /// </summary>
        public string LoginSmallTitleFontWeight
        {
            // Every property in this file uses this pattern: the lambda names the property whose
            // stored value GetValue and SetValue read and write.
            get { return GetValue<string>(() => LoginSmallTitleFontWeight); }
            set { SetValue(() => LoginSmallTitleFontWeight, value); }
        }

        /// <summary>
        /// Starts as the default description text; the constructor replaces it with the configured
        /// text only when that setting is non-empty.
        /// </summary>
        public string ChildLoginOperatorText
        {
            get { return GetValue<string>(() => ChildLoginOperatorText); }
            set { SetValue(() => ChildLoginOperatorText, value); }
        }

        /// <summary>
        /// Set to true only by the constructor, in counter-framework mode, when the token attribute
        /// equals the enable value.
        /// </summary>
        public bool IsNeedToken
        {
            get { return GetValue<bool>(() => IsNeedToken); }
            set { SetValue(() => IsNeedToken, value); }
        }

        /// <summary>
        /// ImportToken fills this with the trimmed file contents after converting them to
        /// half-width characters.
        /// </summary>
        public string TokenStr
        {
            get { return GetValue<string>(() => TokenStr); }
            set { SetValue(() => TokenStr, value); }
        }

        /// <summary>
        /// 是否启用隐私协议勾选项
        /// </summary>
        public bool IsEnablePrivacyAgreement
        {
            get { return GetValue<bool>(() => IsEnablePrivacyAgreement); }
            set { SetValue(() => IsEnablePrivacyAgreement, value); }
        }

        /// <summary>
        /// 是否勾选隐私协议勾选项
        /// </summary>
        public bool IsCheckedPrivacyAgreement
        {
            // OpenPrivacyAgreement sets this to true only when the agreement dialog returns true.
            get { return GetValue<bool>(() => IsCheckedPrivacyAgreement); }
            set { SetValue(() => IsCheckedPrivacyAgreement, value); }
        }

        /// <summary>
        /// 是否启用仿真标识
        /// </summary>
        public bool IsEnableSimulationLogo
        {
            get { return GetValue<bool>(() => IsEnableSimulationLogo); }
            set { SetValue(() => IsEnableSimulationLogo, value); }
        }

        public LoginPanel()
        {
            // Both events start unsignaled, so a wait on either one blocks until something calls
            // Set.
            quoteInitializedEvent = new AutoResetEvent(false);
            BootReply = new Bribebex.TradeApi.Reply();
            level2ChoiceEvent = new AutoResetEvent(false);
            sectionNoByAccount = new Dictionary<string, string>();
            tokenByAccount = new Dictionary<string, string>();

            IsTopmost = SettingService.Read<bool>(Constant.SYSTEM_LOGINSETTING_IS_TOPMOST);

            // 量化盘离线登录设置
            IsQuantizationOfflineLogin = SettingService.Read<bool>(Constant.SYSTEM_LOGINSETTING_IS_QUANTIZATION_OFFLINE_LOGIN);
            // The offline-login option is disabled at start, whatever the stored setting says.
            IsEnableQuantizationOfflineLogin = false; // 默认不可点

            termsContent = ReadTermsContent();

            // 是否启用隐私协议勾选项
            IsEnablePrivacyAgreement = SettingService.Read<bool>(Constant.SYSTEM_LOGINSETTING_IS_ENABLE_PRIVACY_AGREEMENT);

            // 是否启用仿真标识
            IsEnableSimulationLogo = SettingService.Read<bool>(Constant.SYSTEM_LOGINSETTING_IS_ENABLE_SIMULATION_LOGO);

            //资金归集状态
            hasQuickSetRight = SpecialRightHelper.GetRightByIndex(8, SettingsKey.QuickSet);

            // 是否需要密码长度限制
            IsPasswordLengthLimit = string.IsNullOrEmpty(SettingService.Read<string>(Constant.SYSTEM_LOGINSETTING_PASSWORD_MAX_LENGTH)) ? false : true;
            // The limit is on whenever the setting is non-empty. Int32.Parse then requires a plain
            // integer: "20" gives 20, and text such as "abc" throws here and fails construction.
            if (IsPasswordLengthLimit)
            {
                PasswordMaxLength = Int32.Parse(SettingService.Read<string>(Constant.SYSTEM_LOGINSETTING_PASSWORD_MAX_LENGTH));
            }

            IsFirst = true;
            CaptchaVisible = false;

            // This is a hard cast, so the registered IGlobal must actually be a Global, or an
            // InvalidCastException is thrown.
            _global = (Global)IoC.Get<IGlobal>();
            LoadHeader();

            // Secu is the baseline. The mode branches below call SetOption again and replace it.
            // If both gateway and counter-framework modes are enabled, the counter-framework
            // branch runs last and wins.
            SetOption(UserType.Secu);

            TradeStyles = Global.SystemConfig.GetItem(Constant.MODULE_TRADE_STYLE).Items;
            CaptchaRefreshRequest = new InteractionRequest();

            SectionInfo = new ObservableCollection<SectionInfo>();
            _allSectionInfos = new List<SectionInfo>();

            CloudNodeInfos = new ObservableCollection<CloudNodeInfo>();
            CloudNodeInfo = new CloudNodeInfo();

            isCaptchaCheckEnabled = SettingService.Read<bool>(Constant.DEFAULT_CONFIG_ENABLE_CAPTCHA_CHECK);

            NeedSectionNo = SettingService.Read<bool>(Constant.SYSTEM_CONFIG_LOGIN_NEED_SECTION_NO);

            IsCheckLoginManager = SettingService.Read<bool>(Constant.DEFAULT_CONFIG_ISCHECKLOGINMANAGER);

            IsShowIPv6 = SettingService.Read<bool>(Constant.DEFAULT_CONFIG_IS_SHOW_IPV6);

            IsShowQryMode = SettingService.Read<bool>(Constant.DEFAULT_CONFIG_IS_SHOW_QRYMODE);

            IsOTCSwapMode = SettingService.Read<bool>(Constant.DEFAULT_CONFIG_IS_OTC_SWAP_MODE);      // 中台柜台
            IsOTCDirectMode = SettingService.Read<bool>(Constant.DEFAULT_CONFIG_IS_OTC_DIRECT_MODE);  // 直连柜台
            IsSwapMode = SettingService.Read<bool>(Constant.DEFAULT_CONFIG_IS_SWAP_MODE);      // 柜台框架
            IsCloudUnityMode = SettingService.Read<bool>(Constant.DEFAULT_CONFIG_IS_CLOUD_UNITY_MODE);    // 统一下单台

            ChildLoginOperatorText = Definetokens.LOGIN_DESC_DEFAULT_00;
            if (!string.IsNullOrEmpty(SettingService.Read<string>(Constant.SYSTEM_LOGINSETTING_CHILD_LOGIN_OPERATOR_TEXT)))
            {
                ChildLoginOperatorText = SettingService.Read<string>(Constant.SYSTEM_LOGINSETTING_CHILD_LOGIN_OPERATOR_TEXT);
            }

            // The same default-then-override rule as ChildLoginOperatorText: a null or empty
            // setting keeps the default text.
            LoginOperatorText = Definetokens.LOGIN_DESC_DEFAULT_00;
            if (!string.IsNullOrEmpty(SettingService.Read<string>(Constant.DEFAULT_CONFIG_LOGIN_OPERATOR_TEXT)))
            {
                LoginOperatorText = SettingService.Read<string>(Constant.DEFAULT_CONFIG_LOGIN_OPERATOR_TEXT);
            }

            #region 单登录方式相关UI修正入口
            // 网关模式
            if (IsOTCDirectMode == true)
            {
                // UserTypes becomes Secu and OTCOperator in enum order, and the first of them
                // becomes the selected type.
                SetOption(UserType.Secu | UserType.OTCOperator);

                #region UI变更
                LoginOperatorText = Definetokens.LOGIN_DESC_DEFAULT_01;
                #endregion
            }

            // 柜台框架
            if (IsSwapMode == true)
            {
                SetOption(UserType.Swap);

                #region UI变更
                LoginOperatorText = Definetokens.LOGIN_DESC_DEFAULT_01;
                // The attributes read below come from the same config item whose key switches
                // counter-framework mode on.
                var SwapTradeType = Global.SystemConfig.GetItem(Constant.DEFAULT_CONFIG_IS_SWAP_MODE);

                // 启用Token验证模式
                if (SwapTradeType.GetAttribute(Definetokens.TOKEN_NEED) == Definetokens.ENABLE_VALUE)
                {
                    IsNeedToken = true;
                }

                // 客户启用是否为特殊用户登录
                if (Bribebex.Core.ObjectHelper.CastTo<bool>(SwapTradeType.GetAttribute(Definetokens.SPECIAL_VERIFICATION), false) == true)
                {
                    // Both Secu and Swap are offered instead of Swap alone.
                    SetOption(UserType.Secu | UserType.Swap);
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// 登录命令
        /// </summary>
        public ICommand LoginCommand
        {
            // Each read of the property builds a new command object around the same method.
            get { return new AsyncCommand(Login); }
        }

        /// <summary>
        /// 打开配置命令
        /// </summary>
        public ICommand ShowConfigCommand
        {
            get { return new DelegateCommand(ShowConfig); }
        }

        /// <summary>
        /// 打开系统信息
        /// </summary>
        public ICommand VersionMouseDownCommand
        {
            get { return new DelegateCommand(VersionMouseDown); }
        }

        /// <summary>
        /// 导入令牌命令
        /// </summary>
        public ICommand ImportTokenCommand
        {
            get { return new DelegateCommand(ImportToken); }
        }

        /// <summary>
        /// 隐私协议点击命令
        /// </summary>
        public ICommand OpenPrivacyAgreementCommand
        {
            get { return new DelegateCommand(OpenPrivacyAgreement); }
        }

        /// <summary>
        /// 打开配置面板
        /// </summary>
        private void ShowConfig()
        {
            // ShowDialog returns a nullable bool, so both false and null count as not confirmed.
            var boolVal = WindowManager.ShowDialog(ConfigPlugin);
            if (boolVal != true)
            {
                // On cancel or close, the current UserType is applied again.
                ApplyUserType(UserType);
            }
        }

        /// <summary>
        /// 导入令牌
        /// </summary>
        private void ImportToken()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The dialog lists only .key files.
            openFileDialog.Filter = "Token文件(*.key)|*.key"; // 文件后缀字符串
            var boolVal = openFileDialog.ShowDialog();// 显示文件选择对话框
            if (boolVal == true)
            {

                StringBuilder sb = new StringBuilder();
                using (StreamReader sr = new StreamReader(openFileDialog.FileName, Encoding.UTF8))
                {
                    string line = null;
                    try
                    {
                        // Each line is trimmed and appended with no separator, so the lines "  ab
                        // " and " cd" become "abcd". A read error shows the failure message and
                        // returns, leaving TokenStr unchanged.
                        while ((line = sr.ReadLine()) != null)
                        {
                            sb.Append(line.Trim());
                        }
                    }
                    catch
                    {
                        Bribebex.WPF.Core.MessageBox.Error("导入失败请检查导入Token文件", "失败");
                        return;
                    }
                }

                var tokenResult = sb.ToString();

                //判断Token中是否存在全角字符并处理
                if (InputFullWidthHelper.IsContainsFullWidthChars(tokenResult))
                {
                    // Full-width characters are mapped to their half-width forms, for example "Ａ"
                    // to "A", before the token is stored.
                    tokenResult = InputFullWidthHelper.ConvertToHalfWidth(tokenResult);
                }

                TokenStr = tokenResult;
            }
        }

        private void OpenPrivacyAgreement()
        {
            string link = string.Empty;
            string name = string.Empty;

            // If this config item is absent, the link and name stay empty, and the dialog is still
            // shown with an empty link.
            var item = Global.SystemConfig.GetItem(Constant.SYSTEM_LOGINSETTING_IS_ENABLE_PRIVACY_AGREEMENT);
            if (item != null)
            {
                link = item.GetAttribute(SettingsKey.PrivacyAgreementLink);
                name = item.GetAttribute(SettingsKey.PrivacyAgreementName);
            }

            var privacyAgreementViewModel = new PrivacyAgreementViewModel(link);
            var boolVal = WindowManager.ShowDialog(privacyAgreementViewModel);

            // Only a true result marks the agreement as read and checked. Cancelling leaves both
            // flags as they were.
            if (boolVal == true)
            {
                this.isPrivacyAgreementRead = true;
                IsCheckedPrivacyAgreement = true;
                UcfContext.LogInfo($"已阅读并同意达成{name}隐私协议", "opaLog");
            }
            return;
        }


        /// <summary>
        /// 设置登录类型
        /// </summary>
        /// <param name="option"></param>
        public void SetOption(object option)
        {
            // The option must be a boxed UserType value, or the unboxing cast throws.
            var userTypes = (UserType)option;
            // Each call replaces the list, so types from an earlier call do not carry over.
            UserTypes = new List<UserType>();
            // Every account kind of UserType that the option holds, in the enum's order.
            foreach (UserType type in Enum.GetValues(typeof(UserType)))
            {
                // None is skipped, so only the set flags that match other enum members are listed.
                if (type != UserType.None && userTypes.HasFlag(type))
                {
                    UserTypes.Add(type);
                }
            }

            // First() throws when no known flag is set, so option must include at least one of the
            // checked UserType values. The flags are tested in a fixed order, so the default
            // selection is the earliest one present; Secu | Swap selects Secu.
            UserType = UserTypes.First();

            ApplyUserType(UserType);
        }

        /// <summary>
        /// 关闭配置面板
        /// </summary>
        public override void OnClosed()
        {
            // IsFirst is set to true in the constructor. Only in that state does closing save the
            // login users and check dataValid.
            if (IsFirst == true)
            {
                UpdateLoginUsers();

                if (!dataValid)
                {
                    // The market process is killed unless the login passed.
                    MarketProcess.Instance.Kill();//结束行情（Bridge）
                }
            }
        }

        /// <summary>
        /// 载入头部
        /// </summary>
        private void LoadHeader()
        {
            // 默认的背景图片
            var item = Config.Open(SettingConsts.PRODUCT_CONFIG_FILE_NAME).GetItem(SettingsKey.ProductBackgroundImage);
            // If the product config has no background entry, the sign stays an empty string.
            var img = string.Empty;
            // When the key appears more than once, First takes the earliest entry. The same holds
            // for the title lookups below.
            if (item.Items.Any(c => c.Key == SettingsKey.Background))
            {
                img = item.Items.First(c => c.Key == SettingsKey.Background).Value;
            }

            LoginBackgroundSign = img;

            // 自定义标题
            var found = item.Items.Any(c => c.Key == SettingsKey.TitleFrame);

            // Without a title entry, LoginTitle keeps whatever value it already had.
            if (found)
            {
                LoginTitle = item.Items.First(c => c.Key == SettingsKey.TitleFrame).Value;
            }

            var founded = item.Items.Any(c => c.Key == SettingsKey.SmallTitle);
            if (founded)
            {
                //  加载券商前台副标题
                var configItem = item.Items.First(it => it.Key == SettingsKey.SmallTitle);
                LoginSmallTitle = configItem.Value;
                // Each style attribute falls back separately when it is null or empty: font size
                // "16", colour "#FF909090", weight "Normal".
                LoginSmallTitleFontSize = string.IsNullOrEmpty(configItem.GetAttribute(SettingsKey.FontSize)) ? "16" : configItem.GetAttribute(SettingsKey.FontSize);
                LoginSmallTitleForeground = string.IsNullOrEmpty(configItem.GetAttribute(SettingsKey.Foreground)) ? "#FF909090" : configItem.GetAttribute(SettingsKey.Foreground);
                LoginSmallTitleFontWeight = string.IsNullOrEmpty(configItem.GetAttribute(SettingsKey.FontWeight)) ? "Normal" : configItem.GetAttribute(SettingsKey.FontWeight);
            }
        }

        /// <summary>
        /// 载入板块
        /// </summary>
        /// <param name="lstSectionInfos"></param>
        private void LoadSectionInfo(List<QueryBranchInfoResponse> lstSectionInfos)
        {
            // Entries are added to _allSectionInfos and it is never cleared here, so a second call
            // with the same branches lists each section twice.
            foreach (var section in lstSectionInfos)
            {
                // SectionNo is built with the + operator from the response's Orgid and BranchNo.
                _allSectionInfos.Add(new SectionInfo { SectionNo = section.Orgid + section.BranchNo, SectionName = section.BranchName });
            }
            // A new collection replaces the bound one and copies every accumulated entry.
            SectionInfo = new ObservableCollection<SectionInfo>(_allSectionInfos);
        }
    }
}
