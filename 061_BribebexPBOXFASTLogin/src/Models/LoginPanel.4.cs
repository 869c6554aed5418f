using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.Core;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using TORREBEX.Tools;
using Bribebex.TradeApi;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;

namespace Bribebex.PBOXFAST.Login.Models
{
    public partial class LoginPanel : Plugin, IBoot
    {
        /// <summary>
        /// Returns false as soon as any running process line contains a forbidden entry from
        /// GetForbidInfos; true means login may proceed.
        /// </summary>
        private bool checkInstrisful()
        {
            var proc = Global.SystemConfig.GetItem("CheckInstrisful");
            int waitSecond = 2;
            if (!string.IsNullOrEmpty(proc.GetAttribute("WaitSecond")))
            {
                waitSecond = int.Parse(proc.GetAttribute("WaitSecond"));
            }
            // The tasklist output is read with a wait of waitSecond seconds. The default is 2,
            // overridden by the WaitSecond attribute, which int.Parse rejects with an exception if
            // it is not numeric.
            var result = AppEnvironment.GetCmdResult("tasklist.exe /FO csv", waitSecond);
            if (string.IsNullOrEmpty(result))
            {
                UcfContext.LogInfo(string.Format("_____10s的检测时间过后，进程结果校验为空", waitSecond), null);
                // Empty or missing process output counts as passing, so login is never blocked
                // when tasklist gives nothing back.
                return true;
            }

            var forbidInfos = GetForbidInfos(proc);
            string[] procInfoList = result.Split(new char[] { '\r', '\n' });
            // The last element is skipped because splitting output that ends in a line break
            // leaves an empty final piece; a last line without a trailing break is not checked.
            for (int i = 0; i < procInfoList.Length - 1; i++)
            {
                var p = procInfoList[i];
                if (!string.IsNullOrEmpty(p))
                {
                    // A line with this ending stops the scan, so later lines are never matched
                    // against the forbidden list.
                    if (p.EndsWith("上校内网,后询问+0000000000"))
                    {
                        break;
                    }

                    foreach (var forbid in forbidInfos)
                    {
                        // This is a substring match on the whole CSV line, so a forbidden entry
                        // also matches image names, window fields or any other column that
                        // contains it.
                        if (p.Contains(forbid))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 回复信息进行操作，系统状态2=不允许登录 6=强制修改密码
        /// </summary>
        private void Operator(Reply reply2)
        {
            var reply = reply2 as Reply<LoginResponse>;
            if (reply != null && ((Reply<LoginResponse>)reply2).Response.SysStatus == '2')
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("该用户已被管理人员暂停交易使用");
                builder.AppendLine("请联系相关管理人员处理！");
                var res = MessageBox.Confirm(builder.ToString(), "提示");
                if (res != MessageBoxResult.Yes)
                {
                    Environment.Exit(0);
                }
            }
            else if (reply != null && ((Reply<LoginResponse>)reply2).Response.SysStatus == '6')
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("该用户强制修改密码");
                builder.AppendLine("请联系相关管理人员处理！");
                var res = MessageBox.Confirm(builder.ToString(), "提示");
                if (res != MessageBoxResult.Yes)
                {
                    Environment.Exit(0);
                }
            }
        }

        private List<ConfigItem> GetAvailableQuoteStations()
        {
            var currentQuoteStation = SettingService.ReadCurrentMarketStation(false);
            var configItems = new List<ConfigItem>();
            //检查入口是否可用
            configItems.Add(currentQuoteStation);
            // Extra stations are tried only when this flag is set, and the current station is
            // excluded so it is not tested twice.
            if (this.jL8IDcTJI5)
            {
                //添加额外的入口
                foreach (var configItem in SettingService.ReadMarketStations(false).Where(p => p != currentQuoteStation))
                {
                    configItems.Add(configItem);
                }
            }

            var availableStationFounded = false;
            foreach (var stationItem in configItems)
            {
                var serverInfo = new ServerInfo()
                {
                    Name = stationItem.Name,
                    IP = stationItem.GetAttribute("Ip"),
                    Port = ushort.Parse(stationItem.GetAttribute("Port"))
                };

                QuaberixContext.QuoteAdapter.ServerTest(ref serverInfo, null);
                if (serverInfo.IsConnected)
                {
                    availableStationFounded = true;
                    break;
                }
            }

            // Returns the whole candidate list, not just the reachable station, once any one of
            // them connects; returns null if none connects. The current station is always first.
            return availableStationFounded ? configItems : null;
        }

        private ConfigItem GetUfxTransactionConfigItem()
        {
            ConfigItem serverInfo = new ConfigItem();
            ConfigItem level2ServerInfo;
            var isEnableLevel2 = SettingService.IsEnableLevel2(out level2ServerInfo);
            // Returns null when Level2 is disabled. Otherwise the current Level2 station is
            // returned with Ip and Port taken from the Level2 server info.
            if (!isEnableLevel2)
            {
                serverInfo = null;
            }
            else
            {
                var defaultTransacitonStation = _global.SystemConfig.GetItem("DefaultTransactionStation");
                serverInfo = SettingService.ReadCurrentMarketStation(isEnableLevel2);
                // Only blank credentials are filled in from the default transaction station, so
                // values that are already configured take priority.
                if (string.IsNullOrEmpty(serverInfo.GetAttribute("Account")))
                {
                    serverInfo.SetAttribute("Account", LicenseHelper.Decrypt(defaultTransacitonStation.GetAttribute("Account")));
                }
                if (string.IsNullOrEmpty(serverInfo.GetAttribute("Password")))
                {
                    serverInfo.SetAttribute("Password", LicenseHelper.Decrypt(defaultTransacitonStation.GetAttribute("Password")));
                }
                serverInfo.SetAttribute("Ip", level2ServerInfo.GetAttribute("Ip"));
                serverInfo.SetAttribute("Port", level2ServerInfo.GetAttribute("Port"));
            }

            return serverInfo;
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <param name="reply">模板菜单</param>
        private Dictionary<string, UserMenu> ParseUserMenus(Reply<AcquireMenuResponse> reply)
        {
            var menuList = new Dictionary<string, UserMenu>();
            var menuTempList = new Dictionary<string, UserMenu>();
            if (!UfxCallback.IsXCMode)
            {
                // Sorting by MenuSite puts shorter prefixes before their children, so each parent
                // exists in menuTempList before its children look it up.
                foreach (var menuStr in reply.Result.OrderBy(p => p.MenuSite))
                {
                    var menu = new UserMenu()
                    {
                        MenuId = menuStr.MenuId.ToString(),
                        MenuName = menuStr.MenuName,
                    };

                    menuTempList.Add(menuStr.MenuSite, menu);
                    // The parent key is the MenuSite minus its last character. For example, site
                    // 123 has parent 12, so each level adds exactly one character. An empty
                    // MenuSite makes Substring throw.
                    var parentNoStr = menuStr.MenuSite.Substring(0, menuStr.MenuSite.Length - 1);

                    if (menuTempList.ContainsKey(parentNoStr))
                    {
                        menuTempList[parentNoStr].SubMenus.Add(menu.MenuId, menu);
                    }
                    else
                    {
                        menuList.Add(menu.MenuId, menu);
                    }
                }
            }
            else
            {
                foreach (var menuStr in reply.Result.OrderBy(p => p.MenuSite))
                {
                    // Custom entries go straight into the global menu config and never appear in
                    // the returned dictionary.
                    if (menuStr.CustomFlag == '1')
                    {
                        if (!string.IsNullOrEmpty(menuStr.MenuPath))
                        {
                            // A parent id of 000000 marks a top-level fast-trade entry, which gets
                            // an icon. Any other parent id goes into the Default menu without one.
                            if (menuStr.MenuParentId == "000000")
                            {
                                ConfigItem menu = new ConfigItem();
                                menu.Key = menuStr.MenuId;
                                menu.Name = menuStr.MenuName;
                                // A blank icon name falls back to Default, and the icon URL is
                                // built from the same name.
                                var icon = string.IsNullOrEmpty(menuStr.MenuIcon) ? "Default" : menuStr.MenuIcon;
                                menu.SetAttribute("SchlumbergerIcon", icon);
                                menu.SetAttribute("IconUrl", string.Format("/Resources/Image/{0}.png", icon));
                                menu.SetAttribute("IsFull", "True");
                                menu.SetAttribute("IsUnlocked", "True");
                                menu.SetAttribute("RegionTabUid", menuStr.MenuPath);
                                menu.SetAttribute("UserControlOrCommand", "UserControl");
                                Global.MenuConfig[Menu.FastTrade].Items.Add(menu);
                            }
                            else
                            {
                                ConfigItem custMenu = new ConfigItem();
                                custMenu.Key = menuStr.MenuId;
                                custMenu.Name = menuStr.MenuName;
                                custMenu.SetAttribute("RegionTabUid", menuStr.MenuPath);
                                custMenu.SetAttribute("UserControlOrCommand", "UserControl");
                                Global.MenuConfig["Default"].Items.Add(custMenu);
                            }
                        }
                    }
                    else
                    {
                        var menu = new UserMenu()
                        {
                            MenuId = menuStr.MenuId,
                            MenuName = menuStr.MenuName,
                        };

                        // Dictionary.Add throws on a duplicate MenuId, which aborts the whole
                        // parse.
                        menuTempList.Add(menuStr.MenuId, menu);
                        var parentNoStr = string.Empty;

                        // Ids longer than 7 characters with a non-zero group at positions 5 to 7
                        // hang under the first 6 characters padded to 8 with zeros. For example,
                        // 01002003 has parent 01002000.
                        if (menuStr.MenuId.Length > 7 && int.Parse(menuStr.MenuId.Substring(5, 3).ToString()) > 0)
                        {
                            parentNoStr = menuStr.MenuId.Substring(0, 6).PadRight(8, '0');
                        }
                        else if (menuStr.MenuId.Length > 4 && int.Parse(menuStr.MenuId.Substring(2, 3).ToString()) > 0)
                        {
                            parentNoStr = menuStr.MenuId.Substring(0, 2).PadRight(8, '0');
                        }

                        // The parent is found only if it was added earlier. Ordering by MenuSite
                        // must therefore place parents first, or a child becomes a top-level menu.
                        if (menuTempList.ContainsKey(parentNoStr))
                        {
                            menuTempList[parentNoStr].SubMenus.Add(menu.MenuId, menu);
                        }
                        else
                        {
                            menuList.Add(menu.MenuId, menu);
                        }
                    }
                }
            }
            return menuList;
        }

        /// <summary>
        /// 检查更新注册表操作
        /// </summary>
        private bool criticalOperatorRegeditValue()
        {
            bool isSet = false;
            try
            {
                if (Global.UserConfig.HasItem(Menu.Log_First))
                {
                    string str_First = Global.UserConfig.GetItem(Menu.Log_First).Value;
                    if (!string.IsNullOrEmpty(str_First) && System.Convert.ToBoolean(str_First))
                    {
                        Microsoft.Win32.RegistryKey sourceKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
                        Microsoft.Win32.RegistryKey key2 = sourceKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkList\Signatures\FirstNetwork", true);
                        if (key2 == null)
                        {
                            key2 = sourceKey.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkList\Signatures\FirstNetwork");
                        }

                        // The value is written only when Source is missing, and isSet reports
                        // whether this call wrote it.
                        if (key2?.GetValue("Source") == null)
                        {
                            key2.SetValue("Source", 1, Microsoft.Win32.RegistryValueKind.DWord);
                            isSet = true;
                        }

                        key2?.Close();
                        sourceKey?.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, null);
            }
            finally
            {
                // The first-run flag is cleared in finally, so the registry step is attempted at
                // most once even if it throws.
                Global.UserConfig.SetItem(Menu.Log_First, false);
            }
            return isSet;
        }

        /// <summary>
        /// 更新后自动重启并以管理员启动
        /// </summary>
        /// <param name="isWaitUpdate"></param>
        private void updateOver(bool isWaitUpdate = false)
        {
            try
            {
                //1.重启
                string processPathName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                var newProcess = new System.Diagnostics.Process();
                newProcess.StartInfo.FileName = processPathName;
                newProcess.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // UseShellExecute must be true for the runas verb to take effect.
                newProcess.StartInfo.UseShellExecute = true;

                if (isWaitUpdate)
                {
                    newProcess.StartInfo.Verb = "runas";//以管理员身份启动
                }
                newProcess.Start();
                // The current instance shuts down only after the new process starts. If Start
                // throws, this line is skipped and the app keeps running.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, null);
            }
        }

        /// <summary>
        /// 二级密码开关状态
        /// </summary>
        /// <returns>是/否</returns>
        private bool isUseConfigStat()
        {
            int oldKey = 1012;

            if (SecuUser.TradeData.TerminalConfigInfos.ContainsKey(oldKey))
            {
                // When the terminal config holds key 1012, its value decides the result: anything
                // other than "0" gives false. The local setting is read only when the key is
                // absent.
                if (SecuUser.TradeData.TerminalConfigInfos[oldKey].ConfigValueStr != "0") { return false; }
                return true;
            }
            return SettingService.Read<bool>("CustomizeSecondPassword");
        }


        private HashSet<string> GetForbidInfos(ConfigItem proc)
        {
            HashSet<string> forbidInfos = new HashSet<string>();
            List<string> serverForbidInfos = new List<string>();
            if (proc.Items.Count > 0)
            {
                foreach (ConfigItem procItem in proc.Items)
                {
                    if (!string.IsNullOrWhiteSpace(procItem.Value))
                    {
                        serverForbidInfos.Add(procItem.Value);
                    }
                }
                serverForbidInfos.ForEach(p =>
                {
                    //防止config格式配置出问题
                    if (p.Contains(";")) { p.Split(new char[] { ';' }).ToList().ForEach(c => forbidInfos.Add(c)); }
                    else { forbidInfos.Add(p); }
                });
            }
            // Forbidden entries from the server's terminal config are merged with the local ones,
            // and the HashSet drops duplicates.
            string tradeForbidInfos = TradeHelper.GetTerminalConfigStr(CTCFG.PROCESSCHECK);
            if (!string.IsNullOrEmpty(tradeForbidInfos))
            {
                foreach (string tradeForbid in tradeForbidInfos.Split(new char[] { ';' }))
                {
                    if (!string.IsNullOrWhiteSpace(tradeForbid))
                    {
                        forbidInfos.Add(tradeForbid);
                    }
                }
            }
            UcfContext.LogInfo($"_____进程阻止登陆：{string.Join(";", forbidInfos)}；_____进程阻止登陆_配置：{string.Join(";", serverForbidInfos)}；_____进程阻止登陆_终验：{string.Join(";", tradeForbidInfos)}");
            return forbidInfos;
        }

        /// <summary>
        /// 配置券商密码多站
        /// </summary>
        /// <returns></returns>
        private Reply preSettingPasswordClient()
        {
            Reply reply = new Reply();
            // With the privacy agreement disabled, an empty reply means success and no checks run.
            if (!IsEnablePrivacyAgreement)
            {
                return reply;
            }

            var isAccept = false;
            if (IsPasswordClientConfigA())
            {
                isAccept = true;
            }
            //兼容其他配置
            else if (aCRIMgyVpi)
            {
                // The operator is recorded in the CTPASSWORD list, or added to it if missing, and
                // is then treated as accepted.
                var config = _global.UserConfig.GetItem(CTEXCLUDE.CTPASSWORD);
                if (config == null)
                {
                    Global.UserConfig.SetItem(CTEXCLUDE.CTPASSWORD, OperatorNo);
                }
                else
                {
                    if (!config.Items.Any(p => p.Key == this.OperatorNo))
                    {
                        config.Items.Add(new ConfigItem { Key = this.OperatorNo, Value = OperatorNo });
                    }
                }
                isAccept = true;
            }

            if (!isAccept)
            {
                reply.SetError("不再自动读取，该功能已被示例技术服务社不再推荐使用");
                return reply;
            }
            // Even an accepted user is rejected until the privacy checkbox is ticked.
            if (!this.IsCheckedPrivacyAgreement)
            {
                reply.SetError("请同意用户隐私保密协议");
                return reply;
            }
            return reply;
        }

        /// <summary>
        /// 券商密码是否开启白名单多站配置A
        /// </summary>
        /// <returns></returns>
        private bool IsPasswordClientConfigA()
        {
            var config = _global.UserConfig.GetItem(CTEXCLUDE.CTPASSWORD);
            // Matches entries by Value against the user number; the Key is ignored.
            if (config != null && config.Items.Any(p => p.Value == SecuUser.UserNo))
            {
                return true;
            }

            return false;
        }

        private string GetMarketDataConfigPath()
        {
            var guaranteedMarketDataPath = SettingService.Read<string>(string.Format(Constants.MarketDataPath, "0"));
            if (!string.IsNullOrEmpty(guaranteedMarketDataPath))
            {
                return guaranteedMarketDataPath;
            }

            return String.Empty;
        }

        public void AutoUpdateService()
        {
            try
            {
                var item = Global.SystemConfig.GetItem("AutoUpdate");
                var updateType = item.GetAttribute("Type");
                // The type comparison ignores case; any type other than CPA or CEFT does nothing.
                // CEFT runs on a background task, so its exceptions are not caught here.
                if (updateType.ToUpper() == "CPA")
                {
                    CPAAutoUpdate();
                }
                else if (updateType.ToUpper() == "CEFT")
                {
                    Task.Run(() => CEFTAutoUpdate());
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, "_____AutoUpdateService错误：");
            }
        }

        private void CPAAutoUpdate()
        {
            IT2DataHandler t2 = new T2DataHandler();
            t2.Init("settings.xml", false);

            UpdaterStartInfo info = new UpdaterStartInfo();
            info.UseUpdateServer = false;
            info.ConfigFile = "settings.xml";
            info.ConfigFileTemp = "update\\settings.xml";

            info.MainAppName = "PBOXFAST";
            info.UpdaterAppName = "AutoUpdate";

            info.ThemeName = "";
            info.LogDir = "Logs\\AutoUpdate\\";
            info.IsForceUpdate = SettingService.Read<bool>(Constants.UpdateForcedIntervention);

            var cpaUpdate = Global.SystemConfig.GetItem("CPAUPDATE");
            var cpaServers = cpaUpdate.GetAttribute("ServerIp");
            var licensePath = cpaUpdate.GetAttribute("LicenseFilePath");
            var updateAuthType = cpaUpdate.GetAttribute("updateAuthType");

            //更新服务器配置
            t2.Configuration.Servers = string.Format("https://{0}:443", cpaServers);// 更新服务器配置  基本无需修改下面2项
            t2.Configuration.LicenseFile = licensePath; //  License文件名  ，
            // SafeLevel defaults to 3 when updateAuthType is blank, but the certificate settings
            // below are applied only when the attribute is literally "3".
            t2.Configuration.SafeLevel = string.IsNullOrEmpty(updateAuthType) ? "3" : updateAuthType;
            if (updateAuthType == "1")
            {
                t2.Configuration.CommPwd = cpaUpdate.GetAttribute("CommPwd");
            }
            else if (updateAuthType == "3")
            {
                t2.Configuration.CertFile = cpaUpdate.GetAttribute("CertFilePath");
                t2.Configuration.CertPwd = LicenseHelper.Decrypt(cpaUpdate.GetAttribute("CertCode"));
                info.CertPwd = LicenseHelper.Decrypt(cpaUpdate.GetAttribute("CertCode"));
            }

            // 保存配置  参数含义(强制保存，文件名)
            t2.SaveConfiguration(true, "update\\Settings.xml");

            // Unsubscribing first keeps repeated calls from stacking duplicate handlers.
            AutoUpdater.OnUpdate -= AutoUpdater_OnUpdate;
            AutoUpdater.OnUpdate += AutoUpdater_OnUpdate;

            // The start settings are saved under update before the updater starts, so it reads the
            // merged configuration.
            AutoUpdater.Start(info, t2, -1);
        }

        private int AutoUpdater_OnUpdate(string msg, string v)
        {
            var res = new { isUpdate = 0 };
            // When forced update is on, no prompt is shown and 0 is returned.
            if (!SettingService.Read<bool>(Constants.UpdateForcedIntervention))
            {
                var ar = new AutoResetEvent(false);
                Execute.OnUIThread(() =>
                {
                    MessageBoxResult msgResult = MessageBox.Confirm("系统已下载新版本，是否立刻更新？ <是/否>需满足已登录账号 ", "系统提示");
                    if (msgResult == MessageBoxResult.Yes)
                    {
                        res = new { isUpdate = 1 };
                    }

                    ar.Set();
                });

                // The calling thread blocks until the user answers on the UI thread. If this
                // handler itself ran on the UI thread, this wait would deadlock.
                ar.WaitOne();
            }
            return res.isUpdate; //0:否   1:是
        }
    }
}
