/*
 * Holds the state of a login panel plugin that also implements IBoot: the trading API it talks to,
 * flags and wait handles for section loading and boot, and the bindable properties the login view
 * shows. The API is chosen once per type from a stored setting and shared by every instance. Most
 * properties keep their values through GetValue/SetValue, keyed by the property expression. The
 * setters of UserTypeStr, UserType, OperatorNo, IsAutoLogin and IsEnableQuantizationOfflineLogin
 * also pass a callback to SetValue, so editing those fields sets off more logic.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login.ViewModels;
using Bribebex.PBOXFAST.Login.Views;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls.Models;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using System.Net.Sockets;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Login.Models
{
    public partial class LoginPanel : Plugin, IBoot
    {
        /// <summary>
        /// Static and readonly, so every LoginPanel instance shares one API object, and it can only
        /// be assigned in the static constructor below. Changing the setting while the app runs
        /// does not swap the API, because the type is initialized only once per application domain.
        /// </summary>
        private readonly static ISecuApi Api;

        private bool _GetSectionNoAllPanelList;
        private bool _SelectFirstSection;
        /// <summary>
        /// Starts unsignaled (false), so a thread that waits on it blocks until another thread
        /// calls Set. Each Set releases one waiter and then resets by itself, so two waiters need
        /// two Set calls.
        /// </summary>
        private AutoResetEvent GetSectionNoByAllPanelListWaitOne = new AutoResetEvent(false);
        /// <summary>
        /// Runs once, before the first use of LoginPanel, and reads the SYSTEM_ENABLE_PTRADE flag
        /// through SettingService. If the flag is true, Api becomes a PTradeApi; if it is false,
        /// Api becomes a UFTApi, so the flag's default of false leads to UFTApi.
        /// </summary>
        static LoginPanel()
        {
            if (SettingService.Read<bool>(Constant.SYSTEM_ENABLE_PTRADE))
            {
                Api = new PTradeApi();
            }
            else
            {
                Api = new UFTApi();
            }
        }

        private Reply BootReply;

        private bool _isLoginRunning;
        private Global _global;
        private bool _isSectionLoaded;
        /// <summary>
        /// Unlike GetSectionNoByAllPanelListWaitOne, this handle has no initializer, so it stays
        /// null until it is assigned. Waiting on it or setting it before then throws a
        /// NullReferenceException.
        /// </summary>
        private AutoResetEvent _sectionWaitOne;
        private List<SectionInfo> _allSectionInfos;
        /// <summary>
        /// Dictionary&lt;string, string&gt; keys must be unique, so adding a duplicate key with Add
        /// throws, while the indexer overwrites the old value.
        /// </summary>
        private Dictionary<string, string> _placeMap;
        private bool _isBootCompleted;
        private Dictionary<string, string> _extraSettings;
        private string _lastOperatorNo;
        private bool _isLoggingOut;

        /// <summary>
        /// Besides storing the value, the setter hands UserTypeStrChanged to SetValue as a
        /// callback, so this text is tied to the follow-up logic for the user type.
        /// </summary>
        public string UserTypeStr
        {
            get { return GetValue(() => UserTypeStr); }
            set { SetValue(() => UserTypeStr, value, () => UserTypeStrChanged()); }
        }
        public string LoginTitle
        {
            get { return GetValue(() => LoginTitle); }
            set { SetValue(() => LoginTitle, value); }
        }

        public string LoginSmallTitle
        {
            get { return GetValue(() => LoginSmallTitle); }
            set { SetValue(() => LoginSmallTitle, value); }
        }

        public LoginConfigViewModel ConfigPlugin
        {
            get { return GetValue(() => ConfigPlugin); }
            set { SetValue(() => ConfigPlugin, value); }
        }

        public bool IsFirst
        {
            get { return GetValue(() => IsFirst); }
            set { SetValue(() => IsFirst, value); }
        }


        /// <summary>
        /// Plain field-backed property: it does not go through GetValue/SetValue and passes no
        /// callback, so setting it runs nothing else.
        /// </summary>
        private bool _isReLogin;
        public bool IsReLogin
        {
            get { return _isReLogin; }
            set { _isReLogin = value; }
        }

        public string Version
        {
            get { return GetValue(() => Version); }
            set { SetValue(() => Version, value); }
        }

        public List<UserType> UserTypes
        {
            get { return GetValue(() => UserTypes); }
            set { SetValue(() => UserTypes, value); }
        }

        /// <summary>
        /// Hands UserTypeChanged to SetValue, so choosing a different UserType from UserTypes sets
        /// off that handler as well as storing the selection.
        /// </summary>
        public UserType UserType
        {
            get { return GetValue(() => UserType); }
            set { SetValue(() => UserType, value, () => UserTypeChanged()); }
        }

        public List<ConfigItem> TradeStyles
        {
            get { return GetValue(() => TradeStyles); }
            set { SetValue(() => TradeStyles, value); }
        }

        public ConfigItem TradeStyle
        {
            get { return GetValue(() => TradeStyle); }
            set { SetValue(() => TradeStyle, value); }
        }

        public string OperatorNo
        {
            get { return GetValue(() => OperatorNo); }
            // Runs InitailizeTokenAndOperator after the new operator number is stored, so the token
            // saved with the operator follows each edit.
            set { SetValue(() => OperatorNo, value, () => InitailizeTokenAndOperator()); }
        }

        public string SectionNo
        {
            get { return GetValue(() => SectionNo); }
            set { SetValue(() => SectionNo, value); }
        }

        /// <summary>
        /// The section list is an ObservableCollection, so items added to or removed from the same
        /// instance reach bound views without replacing the property. Assigning a new collection
        /// goes through SetValue instead.
        /// </summary>
        public ObservableCollection<SectionInfo> SectionInfo
        {
            get { return GetValue(() => SectionInfo); }
            set { SetValue(() => SectionInfo, value); }
        }

        public ObservableCollection<CloudNodeInfo> CloudNodeInfos
        {
            get { return GetValue(() => CloudNodeInfos); }
            set { SetValue(() => CloudNodeInfos, value); }
        }

        public CloudNodeInfo CloudNodeInfo
        {
            get { return GetValue(() => CloudNodeInfo); }
            set { SetValue(() => CloudNodeInfo, value); }
        }

        /// <summary>
        /// NeedSectionNo and IShowSectionNo are separate flags, so a section number can be required
        /// and its display still be set on its own.
        /// </summary>
        public bool NeedSectionNo
        {
            get { return GetValue(() => NeedSectionNo); }
            set { SetValue(() => NeedSectionNo, value); }
        }
        public bool IShowSectionNo
        {
            get { return GetValue(() => IShowSectionNo); }
            set { SetValue(() => IShowSectionNo, value); }
        }

        public ObservableCollection<string> UserList
        {
            get { return GetValue(() => UserList); }
            set { SetValue(() => UserList, value); }
        }

        public string Password
        {
            get { return GetValue(() => Password); }
            set { SetValue(() => Password, value); }
        }

        public string Captcha
        {
            get { return GetValue(() => Captcha); }
            set { SetValue(() => Captcha, value); }
        }

        public string CaptchaInput
        {
            get { return GetValue(() => CaptchaInput); }
            set { SetValue(() => CaptchaInput, value); }
        }

        public string Message
        {
            get { return GetValue(() => Message); }
            set { SetValue(() => Message, value); }
        }

        public string LoginBackgroundSign
        {
            get { return GetValue(() => LoginBackgroundSign); }
            set { SetValue(() => LoginBackgroundSign, value); }
        }

        /// <summary>
        /// The setter is private, so only LoginPanel assigns this request object. The view can read
        /// it but cannot replace it.
        /// </summary>
        public InteractionRequest CaptchaRefreshRequest { get; private set; }

        public bool CaptchaVisible
        {
            get { return GetValue(() => CaptchaVisible); }
            set { SetValue(() => CaptchaVisible, value); }
        }

        public bool IsCheckLoginManager
        {
            get { return GetValue(() => IsCheckLoginManager); }
            set { SetValue(() => IsCheckLoginManager, value); }
        }
        public string ManagerNo
        {
            get { return GetValue(() => ManagerNo); }
            set { SetValue(() => ManagerNo, value); }
        }

        /// <summary>
        /// Passes AutoLogin to SetValue, so changing the checkbox value sets off the auto-login
        /// handling, not just the stored flag.
        /// </summary>
        public bool IsAutoLogin
        {
            get { return GetValue(() => IsAutoLogin); }
            set { SetValue(() => IsAutoLogin, value, () => AutoLogin()); }
        }

        public bool IsDropDownOpen
        {
            get { return GetValue(() => IsDropDownOpen); }
            set { SetValue(() => IsDropDownOpen, value); }
        }

        public bool IsShowIPv6
        {
            get { return GetValue(() => IsShowIPv6); }
            set { SetValue(() => IsShowIPv6, value); }
        }

        public string LoginOperatorText
        {
            get { return GetValue(() => LoginOperatorText); }
            set { SetValue(() => LoginOperatorText, value); }
        }
        /// <summary>
        /// Backing field with no property wrapper, so changes to it raise nothing through SetValue.
        /// </summary>
        private ConfigItem _eOperatorType;

        public bool IsCheckQryMode
        {
            get { return GetValue(() => IsCheckQryMode); }
            set { SetValue(() => IsCheckQryMode, value); }
        }
        public bool IsShowQryMode
        {
            get { return GetValue(() => IsShowQryMode); }
            set { SetValue(() => IsShowQryMode, value); }
        }

        public bool IsOTCSwapMode
        {
            get { return GetValue(() => IsOTCSwapMode); }
            set { SetValue(() => IsOTCSwapMode, value); }
        }
        public bool IsOTCDirectMode
        {
            get { return GetValue(() => IsOTCDirectMode); }
            set { SetValue(() => IsOTCDirectMode, value); }
        }

        public bool IsSwapMode
        {
            get { return GetValue(() => IsSwapMode); }
            set { SetValue(() => IsSwapMode, value); }
        }

        public bool IsCloudUnityMode
        {
            get { return GetValue(() => IsCloudUnityMode); }
            set { SetValue(() => IsCloudUnityMode, value); }
        }

        public bool IsTopmost
        {
            get { return GetValue(() => IsTopmost); }
            set { SetValue(() => IsTopmost, value); }
        }

        /// <summary>
        /// IsPasswordLengthLimit and PasswordMaxLength are kept apart: the flag says whether a
        /// limit applies, and the int holds the limit, so a maximum can be stored while the limit
        /// is switched off.
        /// </summary>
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

        public bool IsQuantizationOfflineLogin
        {
            get { return GetValue(() => IsQuantizationOfflineLogin); }
            set { SetValue(() => IsQuantizationOfflineLogin, value); }
        }
        /// <summary>
        /// The lambda captures the setter's value and passes it to EnableQuantizationOfflineLogin,
        /// so the handler gets the value that was just assigned and does not have to read the
        /// property back.
        /// </summary>
        public bool IsEnableQuantizationOfflineLogin
        {
            get { return GetValue(() => IsEnableQuantizationOfflineLogin); }
            set { SetValue(() => IsEnableQuantizationOfflineLogin, value, () => EnableQuantizationOfflineLogin(value)); }
        }
        /// <summary>
        /// The font size is kept as a string, not a number, so it can be bound directly to view
        /// properties that take text values.
        /// </summary>
        public string LoginSmallTitleFontSize
        {
            get { return GetValue(() => LoginSmallTitleFontSize); }
            set { SetValue(() => LoginSmallTitleFontSize, value); }
        }

        /// <summary>
        /// The foreground is also a string, so a brush or colour name can come straight from
        /// configuration with no conversion in this class.
        /// </summary>
        public string LoginSmallTitleForeground
        {
            get { return GetValue(() => LoginSmallTitleForeground); }
            set { SetValue(() => LoginSmallTitleForeground, value); }
        }
    }
}
