/*
 * Builds and runs the system-settings dialog: when it opens, it copies the settings menu tree from
 * the global menu configuration and filters it by password mode, quota distribution, quantization
 * rights, node type and two encrypted licence files. Picking a menu selects its first child, and
 * each settings page is created lazily through LazyFunction and cached in configPlugins. Save,
 * CanClose and OnClosed then fan out to every cached page. A SettingMenuSelectMessage subscriber
 * can preselect a page and clears the flag that makes OnOpened rebuild the menus. In
 * password-forced-update mode only "main" pages are shown, and closing the dialog ends the
 * process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// SystemSetting系统设置的ViewModel
    /// </summary>
    [Export("SystemSettingViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SystemSettingViewModel : Screen
    {
        /// <summary>
        /// 已创建的配置界面
        /// </summary>
        private List<IConfigPlugin> configPlugins = new List<IConfigPlugin>();
        /// <summary>
        /// Global instance fetched from IoC in the constructor, read for the current user,
        /// quantization context and password mode, and saved on close.
        /// </summary>
        private Global _global;

        /// <summary>
        /// OnOpened rebuilds and filters the menus only while this is true; the settings-selection
        /// message handler sets it to false so a page chosen by message is not replaced by the
        /// default first menu.
        /// </summary>
        private bool _isNeedAutoSelVersionSell = true;
        private bool _isForceSystemSetUpdate;//是否自动选择竞价标志

        /// <summary>
        /// 弹出对话框的返回结果
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue<bool?>(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }
        /// <summary>
        /// 左侧菜单
        /// </summary>
        public List<ConfigItem> Menus
        {
            get { return GetValue<List<ConfigItem>>(() => Menus); }
            set { SetValue(() => Menus, value); }
        }

        /// <summary>
        /// 选择的左侧菜单
        /// </summary>
        public ConfigItem Menu
        {
            get { return GetValue<ConfigItem>(() => Menu); }
            set
            {
                // After a new top-level menu is stored, its first child becomes the selected
                // content item, so switching menus always shows a page; a menu with no children
                // leaves the previous content selection as it was.
                SetValue(() => Menu, value, () =>
                {
                    if (Menu != null && Menu.Items.Count > 0)
                    {
                        MenuContentSelectItem = Menu.Items[0];
                    }
                });
            }
        }
        /// <summary>
        /// 获取配置接口
        /// </summary>
        public Func<string, IConfigPlugin> LazyFunction
        {
            // The view calls this with a plugin key to get the settings page to show.
            get { return GetValue<Func<string, IConfigPlugin>>(() => LazyFunction); }
            set { SetValue(() => LazyFunction, value); }
        }

        /// <summary>
        /// 当前选中的导航项
        /// </summary>
        public ConfigItem MenuContentSelectItem
        {
            get { return GetValue<ConfigItem>(() => MenuContentSelectItem); }
            set
            {
                SetValue(() => MenuContentSelectItem, value);
            }
        }
        /// <summary>
        /// 系统设置是否处于密码强制修改模式
        /// </summary>
        public bool IsPasswordForceUpdateMode
        {
            get { return GetValue<bool>(() => IsPasswordForceUpdateMode); }
            set { SetValue(() => IsPasswordForceUpdateMode, value); }
        }

        /// <summary>
        /// SystemSetting系统设置构造
        /// </summary>
        public SystemSettingViewModel()
        {
            _isNeedAutoSelVersionSell = true;
            // The cast yields null if the registered IGlobal is not a Global, and the next lines
            // would then throw.
            _global = IoC.Get<IGlobal>() as Global;

            Menus = new List<ConfigItem>();
            //从AllGlobal来获取竞价标志
            _isForceSystemSetUpdate = SettingService.Read<bool>(ConfigItem.SettingAutoSelectMalowbuySellOrder);
            //是否密码强制修改模式
            IsPasswordForceUpdateMode = _global.PasswordForceUpdateInfo.IsNeedPasswordForceUpdate;

            // Looks for an already created page whose runtime class name equals the key and reuses
            // it; otherwise it resolves a new one from IoC by that key and adds it to
            // configPlugins. Only pages created here take part in Save, CanClose and OnClosed. A
            // page whose class name differs from its key is never matched, so a new one is
            // resolved and added on each call.
            LazyFunction = (type) =>
            {
                var config = configPlugins.FirstOrDefault(p => p.GetType().Name == type);
                if (config == null)
                {
                    config = IoC.Get<IConfigPlugin>(type);
                    configPlugins.Add(config);
                }
                return config;
            };

            // Subscribing in the constructor lets a selection message reach this instance before
            // OnOpened runs.
            RegisterMessage();
        }

        /// <summary>
        /// 窗口打开时按权限和账户加载左侧菜单
        /// </summary>
        public override void OnOpened()
        {
            if (_isNeedAutoSelVersionSell)
            {
                Global global = IoC.Get<IGlobal>() as Global;

                Config menuConfig = global.MenuConfig;
                // ToList makes a new list, so removing top-level entries below does not change the
                // global module list. Find returns null when no module has the system-setting key,
                // and the Items access then throws.
                List<ConfigItem> copyMenus = menuConfig.Modules.Find(m => m.Key == Constant.MENU_SYSTEM_SETTING).Items.ToList();
                #region 针对不同产品的菜单过滤
                if (IsPasswordForceUpdateMode)
                {
                    // In password-forced-update mode every other filter is skipped and only
                    // entries whose type attribute is "main" remain.
                    copyMenus = copyMenus.FindAll(i => i.GetAttribute("type") == "main");
                }
                else
                {
                    if (QuotaDistributionService.EnableQuotaDistribution)
                    {
                        // With quota distribution on, only entries named in EnableSettingName
                        // survive. Inside the order-allocation entry, every child except the quota
                        // parameter page is removed and a quantization-condition flag page is
                        // appended.
                        copyMenus = copyMenus.FindAll(i => QuotaDistributionService.EnableSettingName.Contains(i.Name));
                        ConfigItem childSetting = copyMenus.FirstOrDefault(m => m.Name == "报单分配设置");
                        if (childSetting != null)
                        {
                            childSetting.Items.RemoveAll(i => i.Name != "额度管理参数设置");
                            ConfigItem flagItem = new ConfigItem() { Name = "量化附加条件标记" };
                            flagItem.SetAttribute("type", "QuantizationConditionFlagControl");
                            childSetting.Items.Add(flagItem);
                        }

                    }


                    var context = (IoC.Get<IGlobal>() as Global).QuantizationContext;
                    //交易端并没有这两个权限，要单独关闭
                    if (!context.HasLocalTradeAuthority && !context.HasLocalBackTestingAuthority)
                    {
                        // Runs only when the user has neither local trading nor local back-testing
                        // rights, and then strips both the main-node and back-testing pages from
                        // the quantization entry.
                        ConfigItem quatizationItem = copyMenus.FirstOrDefault(m => m.GetAttribute("type") == "Quantization");
                        if (quatizationItem != null)
                        {
                            ConfigItem removeItem = quatizationItem.Items.FirstOrDefault(m => m.GetAttribute("type") == "MainNodeSettingControl");
                            if (removeItem != null)
                            {
                                quatizationItem.Items.Remove(removeItem);
                            }
                            ConfigItem removeItem2 = quatizationItem.Items.FirstOrDefault(m => m.GetAttribute("type") == "BackTestingSettingControl");
                            if (removeItem2 != null)
                            {
                                quatizationItem.Items.Remove(removeItem2);
                            }
                        }
                    }


                    //有量化相关权限时才显示该设置
                    ConfigItem systemSettingItem = copyMenus.FirstOrDefault(m => m.Name == "System");

                    if (systemSettingItem != null)
                    {
                        bool hasQuantizationSystem = false;
                        bool hasRobotSystem = false;
                        bool hasAiRobotSystem = false;
                        bool hasAlphaMindSystem = false;
                        bool hasInvestSystem = false;
                        // The "System" entry stays if at least one of five features is both listed
                        // under System_1 and present in the user's menus; the robot and AI robot
                        // features also need their licence checks to pass.
                        List<ConfigItem> items = (IoC.Get<IGlobal>() as Global).MenuConfig["System_1"].Items;
                        if (items != null)
                        {
                            hasQuantizationSystem = items.Any(m => m.Key == Constant.MENU_QUANTIZATION) && (IoC.Get<IGlobal>() as Global).UserMenus.ContainsKey(Constant.MENU_QUANTIZATION);
                            hasRobotSystem = items.Any(m => m.Key == Constant.MENU_SRTATEGY_MALL) && (IoC.Get<IGlobal>() as Global).UserMenus.ContainsKey(Constant.MENU_SRTATEGY_MALL) && IsAllowQuantizationWhite();
                            hasAiRobotSystem = items.Any(m => m.Key == Constant.MENU_AIROBOT) && (IoC.Get<IGlobal>() as Global).UserMenus.ContainsKey(Constant.MENU_AIROBOT) && IsAllowAiRobotFunction();
                            hasAlphaMindSystem = items.Any(m => m.Key == Constant.MENU_ALPHA_MIND) && (IoC.Get<IGlobal>() as Global).UserMenus.ContainsKey(Constant.MENU_ALPHA_MIND);
                            hasInvestSystem = items.Any(m => m.Key == Constant.MENU_INVEST) && (IoC.Get<IGlobal>() as Global).UserMenus.ContainsKey(Constant.MENU_INVEST);
                        }
                        //只要有权限，就显示
                        if (!(hasQuantizationSystem || hasRobotSystem || hasAiRobotSystem || hasAlphaMindSystem || hasInvestSystem))
                        {
                            // Reached only when all five checks are false, for example when
                            // System_1 has no items and every flag keeps its false default.
                            copyMenus.Remove(systemSettingItem);
                        }
                    }

                    if (!_isForceSystemSetUpdate)
                    {
                        // When no entry has that name, FirstOrDefault gives null, and
                        // List.Remove(null) just returns false, so a missing entry is harmless
                        // here and at the other single-entry removals below.
                        copyMenus.Remove(copyMenus.FirstOrDefault(e => e.Name == "手动设置竞价标志"));
                    }

                    //只有特定节点类型才可以使用该设置
                    if (_global.SecuUser.NodeType != NodeType.LX_ONLINE)
                    {

                        // The quota parameter entry is kept only for users on the LX_ONLINE node
                        // type.
                        copyMenus.Remove(copyMenus.FirstOrDefault(e => e.Name == "额度管理参数设置"));
                    }

                    //只有特定节点的双中心账户才显示该配置选项
                    if (_global.SecuUser.NodeType != NodeType.TR_TORBEVEL || _global.SecuUser.IsTwoHub == false)
                    {
                        // The trade-server allocation page is removed unless the user is on the
                        // TR_TORBEVEL node and IsTwoHub is true.
                        var dd = copyMenus.FirstOrDefault(item => item.Name == "报单分配设置");
                        if (dd != null)
                        {
                            var ss = dd.Items.FirstOrDefault(item => item.Name == "交易服务器分配策略");
                            if (ss != null)
                            {
                                dd.Items.Remove(ss);
                            }
                        }
                    }
                }

                #endregion
                Menus = copyMenus;
                // Assigning Menu goes through its setter, which also selects the first child page.
                // Menus[0] throws if filtering left the list empty.
                Menu = Menus[0];
            }
        }

        /// <summary>
        /// 当系统设置界面关闭时销毁所有的配置界面
        /// </summary>
        public override void OnClosed()
        {
            // Environment.Exit does not return, so in password-forced-update mode neither the
            // pages' OnClosed nor _global.Save below runs.
            if (IsPasswordForceUpdateMode)
                Environment.Exit(0);
            else
                configPlugins.ForEach((m => { m.OnClosed(); }));

            //所有设置界面关闭后，保存设置界面
            _global.Save();
        }

        /// <summary>
        /// 窗口是否能关闭？
        /// </summary>
        /// <returns></returns>
        public override bool CanClose()
        {
            if (IsPasswordForceUpdateMode)
            {
                // In password-forced-update mode only the user's answer decides; the pages' own
                // CanClose checks are skipped.
                MessageBoxResult result = MessageBox.Confirm("修改自动更新密码模式", "当前系统已处于密码自动更新强制修改模式，强制修改模式下终端不能执行操作，是否确认关闭系统设置？");
                if (result != MessageBoxResult.Yes)
                    return false;
                else
                    return true;
            }

            // Any single page that refuses to close keeps the whole dialog open; pages never
            // opened are not asked.
            foreach (var item in configPlugins)
            {
                if (item.CanClose() == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 订阅选择的消息
        /// </summary>
        void RegisterMessage()
        {
            // Handles requests to open a specific settings page; an empty page name leaves menus,
            // selection and the auto-build flag unchanged.
            EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Subscribe((model) =>
            {
                if (!string.IsNullOrEmpty(model.SelectMeunName))
                {
                    Config menuConfig = (IoC.Get<IGlobal>() as Global).MenuConfig;
                    // Unlike OnOpened, this uses the global item list directly and applies none of
                    // the permission filters.
                    Menus = menuConfig.Modules.Find(m => m.Key == Constant.MENU_SYSTEM_SETTING).Items;
                    if (model.IsParentMenu)
                    {
                        // With IsParentMenu set, the name is matched against the top-level type
                        // attribute; First throws if nothing matches.
                        Menu = Menus.First(m => m.GetAttribute("type") == model.SelectMeunName);
                    }
                    else
                    {
                        if (model.SelectMeunName == "SendOrderSettingPlugin")//下单设置
                        {
                            // All four recognised child pages are looked up under the second
                            // top-level menu, so that menu must exist and contain a child with the
                            // matching type attribute, or First throws. Any other child name
                            // leaves the selection unchanged.
                            Menu = Menus[1];
                            MenuContentSelectItem = Menu.Items.First(m => m.GetAttribute("type") == model.SelectMeunName);
                        }
                        if (model.SelectMeunName == "TradeOrderSettingPlugin")//成交回报设置
                        {
                            Menu = Menus[1];
                            MenuContentSelectItem = Menu.Items.First(m => m.GetAttribute("type") == model.SelectMeunName);
                        }
                        if (model.SelectMeunName == "IndexQuoteSetPlugin")//主要指标行情设置
                        {
                            Menu = Menus[1];
                            MenuContentSelectItem = Menu.Items.First(m => m.GetAttribute("type") == model.SelectMeunName);
                        }
                        if (model.SelectMeunName == "AutoMarketChangeSettingPlugin")//自动挂撤优化设置
                        {
                            Menu = Menus[1];
                            MenuContentSelectItem = Menu.Items.First(m => m.GetAttribute("type") == model.SelectMeunName);
                        }
                    }
                    // Cleared only after a non-empty name was handled, so a later OnOpened keeps
                    // this selection.
                    _isNeedAutoSelVersionSell = false;
                }
            });
        }

        /// <summary>
        /// 保存Command
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // Each read of the property returns a new command object bound to Save.
                return new DelegateCommand(Save);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        void Save()
        {
            // Every created page is validated before any page saves, so one failed validation
            // means nothing is written and the dialog stays open.
            foreach (var item in configPlugins)
            {
                if (item.Validate() == false)
                    return;
            }
            // Saving runs in creation order. After the success message, TryClose(true) starts
            // closing, and OnClosed then persists the global settings.
            foreach (var item in configPlugins)
            {
                item.SaveConfig();
            }
            MessageBox.Success("设置", "保存成功。。。");
            TryClose(true);
        }

        /// <summary>
        /// 取消Command
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(Cancel);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        void Cancel()
        {
            // Closes with a false result without calling SaveConfig on any page, but OnClosed
            // still runs the pages' OnClosed and _global.Save.
            TryClose(false);
        }


        private bool IsAllowAiRobotFunction()
        {
            // Allowed when the Permit_AiRobot item is missing or its value is anything other than
            // "1", and the AI licence file passes ReadFile.
            return (IoC.Get<IGlobal>() as Global).SystemConfig.GetItem("Permit_AiRobot")?.Value != "1" && ReadFile();
        }
        private bool IsAllowQuantizationWhite()
        {
            // Same rule as the AI check, using Permit_Quantization_White and the whitelist file
            // read by WhiteReadFile.
            return (IoC.Get<IGlobal>() as Global).SystemConfig.GetItem("Permit_Quantization_White")?.Value != "1" && WhiteReadFile();
        }
        private bool ReadFile()
        {
            try
            {
                // The licence file is read from the cfg folder under the application base
                // directory; a missing file returns false.
                string RealPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"cfg\aisell.ini");

                if (File.Exists(RealPath))
                {
                    using (StreamReader sr1 = new StreamReader(RealPath, Encoding.Default))
                    {
                        string acar_code1 = sr1.ReadToEnd();
                        sr1.Close();
                        if (acar_code1 != null || acar_code1 != "")
                        {
                            string key = @"<aisell-aes-key>";
                            // The file text must be Base64 of an AES-ECB ciphertext with PKCS7
                            // padding. Bad Base64, a wrong key size or failed padding all throw
                            // and end in the catch, which returns false.
                            byte[] keyArray = Convert.FromBase64String(acar_code1);

                            RijndaelManaged rDel = new RijndaelManaged();
                            rDel.Key = Encoding.UTF8.GetBytes(key);
                            rDel.Mode = CipherMode.ECB;
                            rDel.Padding = PaddingMode.PKCS7;

                            ICryptoTransform cTransform = rDel.CreateDecryptor();
                            byte[] resultArray = cTransform.TransformFinalBlock(keyArray, 0, keyArray.Length);


                            string resultString = Encoding.UTF8.GetString(resultArray);

                            // The decrypted text must be exactly 24 characters: characters 0–11
                            // hold the account, character 12 the enable flag and characters 16–23
                            // an expiry date.
                            if (resultString.Length == 24)
                            {
                                if (resultString.Substring(0, 12) != "000000000000")
                                {
                                    #region fundaccount
                                    // If the first 12 characters are not all zeros, they must
                                    // start with the user's fund account, and any of the 12
                                    // positions left after it must parse to zero. For example,
                                    // account "12345678" needs "12345678" followed by "0000". An
                                    // account longer than the text makes Substring throw, which
                                    // returns false.
                                    if (resultString.Substring(0, _global.SecuUser.FundAccount.Length) != _global.SecuUser.FundAccount)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        if (_global.SecuUser.FundAccount.Length < 12)
                                        {
                                            if (int.Parse(resultString.Substring(_global.SecuUser.FundAccount.Length, 12 - _global.SecuUser.FundAccount.Length)) != 0)
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                    #endregion
                                }

                                // The date is parsed as yyyyMMdd; an invalid date throws and
                                // returns false. For example, "20991231" passes until that day
                                // ends, and an earlier date fails.
                                DateTime dt = DateTime.ParseExact(resultString.Substring(16, 8), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);

                                if (dt.Date < DateTime.Now.Date)
                                {
                                    return false;
                                }
                                else
                                {
                                    // Only an unexpired record whose character 12 is "Y" grants
                                    // the AI robot feature.
                                    if (resultString.Substring(12, 1) == "Y")
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                return false;

                            }
                        }
                        else
                        {
                            return false;

                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Every exception from reading, decoding, decrypting or parsing denies the feature
                // instead of propagating.
                return false;
            }
        }
        /// <summary>
        /// 白名单读取
        /// </summary>
        /// <returns></returns>
        private bool WhiteReadFile()
        {
            try
            {
                // Same decoding and account rules as ReadFile, applied to the whitelist file.
                string RealPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"cfg\quantibolaos.ini");

                if (File.Exists(RealPath))
                {
                    using (StreamReader sr1 = new StreamReader(RealPath, Encoding.Default))
                    {
                        string acar_code1 = sr1.ReadToEnd();
                        sr1.Close();
                        if (acar_code1 != null || acar_code1 != "")
                        {
                            string key = @"<qwhite-aes-key>";
                            byte[] keyArray = Convert.FromBase64String(acar_code1);

                            RijndaelManaged rDel = new RijndaelManaged();
                            rDel.Key = Encoding.UTF8.GetBytes(key);
                            rDel.Mode = CipherMode.ECB;
                            rDel.Padding = PaddingMode.PKCS7;

                            ICryptoTransform cTransform = rDel.CreateDecryptor();
                            byte[] resultArray = cTransform.TransformFinalBlock(keyArray, 0, keyArray.Length);


                            string resultString = Encoding.UTF8.GetString(resultArray);

                            // The whitelist record must be exactly 32 characters, and it has no
                            // enable-flag character check.
                            if (resultString.Length == 32)
                            {
                                if (resultString.Substring(0, 12) != "000000000000")
                                {
                                    #region fundaccount
                                    if (resultString.Substring(0, _global.SecuUser.FundAccount.Length) != _global.SecuUser.FundAccount)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        if (_global.SecuUser.FundAccount.Length < 12)
                                        {
                                            if (int.Parse(resultString.Substring(_global.SecuUser.FundAccount.Length, 12 - _global.SecuUser.FundAccount.Length)) != 0)
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                    #endregion
                                }

                                // Uses the same characters 16–23 date as ReadFile. For example, a
                                // date equal to today still passes, because only dates strictly
                                // before today fail.
                                DateTime dt = DateTime.ParseExact(resultString.Substring(16, 8), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);

                                if (dt.Date < DateTime.Now.Date)
                                {
                                    return false;
                                }
                                else
                                {
                                    return true;

                                }
                            }
                            else
                            {
                                return false;

                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Every exception from reading, decoding, decrypting or parsing the whitelist file
                // denies the feature instead of propagating.
                return false;
            }
        }
    }
}
