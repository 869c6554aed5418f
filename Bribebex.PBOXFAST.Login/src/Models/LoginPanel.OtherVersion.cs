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
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Controls;
using System.IO;
using System.Net;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Login.Views;
using Bribebex.PBOXFAST.Login.ViewModels;
using Bribebex.WPF.Controls;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Bribebex.PBOXFAST.Infrastructure.Quotes;
using DevExpress.Xpf.Core;

// Members of LoginPanel from another version of the login model, moved aside out of LoginPanel.QuoteEvents,
// .AutoUpdate, .TokenConnect and .LoginTransaction (Left out): nothing on this version's path calls them, and they need classes, keys
// and members that no file of the tree holds.
namespace Bribebex.PBOXFAST.Login.Models
{
    public partial class LoginPanel
    {
        // from LoginPanel.AutoUpdate.cs
        private List<ConfigItem> GetAvailableQuoteStations()
        {
            var currentQuoteStation = SettingService.ReadCurrentMarketStation(false);
            var configItems = new List<ConfigItem>();
            //检查入口是否可用
            configItems.Add(currentQuoteStation);
            // Extra stations are tried only when this flag is set, and the current station is
            // excluded so it is not tested twice.
            if (this.hasBackupQuoteAddresses)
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
                        // hang under the first 5 characters padded to 8 with zeros. For example,
                        // 01002003 has parent 01002000.
                        if (menuStr.MenuId.Length > 7 && int.Parse(menuStr.MenuId.Substring(5, 3).ToString()) > 0)
                        {
                            parentNoStr = menuStr.MenuId.Substring(0, 5).PadRight(8, '0');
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
            else if (isPrivacyAgreementRead)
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

        // from LoginPanel.TokenConnect.cs
        private bool IsNotSwapTrader(ConfigItem item)
        {
            // Both attributes are compared as strings, so the node number must match the enum's
            // integer value written in decimal.
            if (item.GetAttribute(AppConst.ATTR_NODE_TYPE) == UserType.ToString())
            {
                return item.GetAttribute(AppConst.ATTR_NODE_NO) == ((int)NodeType.Trader).ToString();
            }
            return false;
        }

        private bool IsSwapTrader(ConfigItem item)
        {
            if (item.GetAttribute(AppConst.ATTR_NODE_TYPE) == UserType.ToString())
            {
                return item.GetAttribute(AppConst.ATTR_NODE_NO) == ((int)SwapNodeType.SwapTrader).ToString();
            }
            return false;
        }

        private void InitializeUpdater()
        {
            try
            {
                /* 将updater.exe移动到distrib目录 */
                var updater_dir = AppDomain.CurrentDomain.BaseDirectory;
                var updater_src = System.IO.Path.Combine(updater_dir, "updater.exe");
                if (File.Exists(updater_src))
                {
                    var updater_dir_des = System.IO.Path.Combine(updater_dir, "distrib");
                    if (!Directory.Exists(updater_dir_des))
                    {
                        Directory.CreateDirectory(updater_dir_des);
                    }

                    var updater_des = System.IO.Path.Combine(updater_dir_des, "updater.exe");
                    // Copy with overwrite then delete, rather than a move, so an updater.exe left
                    // in distrib from an earlier run is replaced instead of raising an error.
                    File.Copy(updater_src, updater_des, true);
                    File.Delete(updater_src);
                }
            }
            catch (Exception ex)
            {
                // A failed move is only logged, and the update check in StartHttpUpdate goes ahead
                // anyway.
                UcfContext.LogException(ex, "InitializeUpdater");
            }
        }

        private void StartHttpUpdate()
        {
            InitializeUpdater();
            var t2_addr = Global.SystemConfig.GetItem("T2Server").GetAttribute("Addr");

            // The update check asks the configured T2 server address over HTTP; the final argument
            // is 30000 milliseconds.
            AutoUpdater.StartHttpUpdate(new UpdaterStartInfo()
            {
                HttpServer = t2_addr,
                UpdateMode = UpdateMode.FullAndAll,
                MainAppName = "PBOXFAST",
                UpdaterAppName = "updater.exe",
                LogDir = "Log",
                WorkingPath = SettingService.BELBERIA_POS_Path,
                DownLoadPath = SettingService.BELBERIA_POS_Path,
                ThemeName = SettingService.ThemmName,
                IsVersionNumberCompare = true

            }, new HttpUpdateCallback(HttpUpdateCallback), 30000);
        }

        private void HttpUpdateCallback(UpdateCheckResult result)
        {
            /* 强制升级的情况 */
            if (result != null
                && result.Version.UpdateMode == FileUpdateMode.WholeDirMust)
            {
                /* 强制升级标识 */
                var flag = new AutoResetEvent(false);
                Execute.OnUIThread(() =>
                {
                    ShowUpdaterWindow(CloseMainWindowAndUpdate);
                    flag.Set();
                });
                // Blocks the calling thread until the UI thread has shown the updater window, so a
                // forced upgrade is on screen before this callback returns and nothing after it
                // runs.
                flag.WaitOne();
                return;
            }

            var currentTradeGroup = Global.SystemConfig.GetItem("T2Server");
            // The retry hint is shown only for this server address, and only when the error is a
            // WebException whose inner IOException carries this exact protocol-violation text.
            if (currentTradeGroup.GetAttribute("Addr").StartsWith("203.0.113.10") &&
                result != null &&
                result.ErrorInfo != null &&
                result.ErrorInfo.GetType() == typeof(WebException) &&
                result.ErrorInfo.InnerException != null &&
                result.ErrorInfo.InnerException.GetType() == typeof(IOException) &&
                result.ErrorInfo.InnerException.Message.Contains("请求已终止: 服务器 committed a protocol violation"))
            {
                Execute.OnUIThread(() =>
                {
                    MessageBox.Info(LoginPanel.GetStringFromResource("StartHttpUpdate.Retry.Text"),
                                    LoginPanel.GetStringFromResource("StartHttpUpdate.Tip.Text"));
                });
            }
        }

        private void CheckUpdate()
        {
            StartHttpUpdate();
        }
        // from LoginPanel.LoginTransaction.cs
        /// <summary>
        /// 连接行情服务器
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> ConnectQuote()
        {
            this.quoteReply = new Reply();
            this.Message = EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11208);
            this.quoteSettingEnabled = ConfigHelper.Read<bool>(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(4000), EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(4018), true, false);

            var l1QuoteStations = this.GetL1QuoteStations();
            // With no level-1 stations there is nothing to connect to, so the login fails. Level-2
            // is optional.
            if (l1QuoteStations == null)
            {
                this.quoteReply = new Reply(-1, EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11232));
                return this.quoteReply;
            }

            var l2QuoteStation = this.GetL2QuoteStation();
            if (l2QuoteStation != null)
            {
                var serverInfo = new ServerInfo()
                {
                    Name = l2QuoteStation.Name,
                    IP = l2QuoteStation.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(3466)),
                    Port = ushort.Parse(l2QuoteStation.GetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(3484)))
                };
                QuaberixContext.QuoteAdapter.ServerTest(ref serverInfo, null);
                if (!serverInfo.IsConnected)
                {
                    // An unreachable level-2 server lets the user either stop the login (No) or
                    // continue with level-1 only.
                    if (MessageBox.Confirm(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11264), EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(4376)) == MessageBoxResult.No)
                    {
                        this.quoteReply = new Reply(-1, EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(7376));
                        return this.quoteReply;
                    }

                    // A null station tells SetQuoteServers to skip level-2.
                    l2QuoteStation = null;
                }
            }

            // This runs on a worker thread because WaitOne blocks until quoteConnectedEvent is
            // signalled. If the event is never set, the task never completes.
            return await Task.Run(() =>
            {
                this.Message = EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10876);
                try
                {
                    var config = AdapterConfig.Load(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(3858));
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10904), DateTime.Now);
                    this.SetQuoteServers(config, l1QuoteStations, l2QuoteStation);
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10988), DateTime.Now);
                    QuaberixContext.QuoteAdapter.Init(config);
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11050), DateTime.Now);
                    QuaberixContext.QuoteAdapter.Connect(10);
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11104), DateTime.Now);
                    this.quoteConnectedEvent.WaitOne();
                    Console.WriteLine(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(11154), DateTime.Now);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, null);
                    // Any exception from config load, init or connect is logged and turned into a
                    // -1 reply. It does not propagate.
                    this.quoteReply = new Reply(-1, EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(7338));
                }

                // The reply returned is whatever quoteReply holds once the wait ends, starting
                // from the empty Reply set at the top.
                return this.quoteReply;
            });
        }

        /// <summary>
        /// 在后台线程执行
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> RunWorkAsync()
        {
            // DoWork is moved off the calling thread so the UI stays responsive.
            return await Task.Run(() => this.DoWork());
        }

    

        // from LoginPanel.QuoteEvents.cs: that version's twins of members this version holds under other names
        // (InitConfigPlugin: ApplyUserType; ReadAndShowUserList: UserTypeChanged; AssingUserType: UserTypeStrChanged;
        // GetAutoLoginState: AutoLogin; IsOtherServer: IsContained; AuthTradeStation: SubscribeQuoteEvents and
        // QuoteAdapter_OnQuoteInitialized), all written for its station account kinds (UserType.TradeStation,
        // FutureStation, Level2Station, ...); the cloud-node list, whose picker has no view in the tree; and the
        // Level-2 station login (AuthLevel2Station, with the station setup SetQuoteServerConfig that only it calls),
        // whose zone, PIP and Level-2 account settings no file holds.
        /// <summary>
        /// 加载"选择云节点"列表的数据和初始化
        /// </summary>
        private void LoadCloudNodeInfos()
        {
            ConfigItem cloudAddressItem = _global.SystemConfig["Section"];
            List<CloudNodeInfo> items = new List<CloudNodeInfo>();
            // On the first panel every node from the config section is listed and the remembered
            // node is matched by name; otherwise only the user's own node or its children are
            // listed and matched by number.
            if (IsFirst)
            {
                foreach (ConfigItem item in cloudAddressItem.Items)
                {
                    items.Add(new CloudNodeInfo()
                    {
                        NodeType = item.GetAttribute("nodeType"),
                        OpEntrustWay = item.GetAttribute("opEntrustWay"),
                        SystemName = item.Name,
                        SystemNo = int.Parse(item.Key)
                    });
                }
                CloudNodeInfos = new ObservableCollection<CloudNodeInfo>(items);
                CloudNodeInfo = items.FirstOrDefault();
                string lastNode = Global.UserConfig.GetItem(Constant.LastNode)?.Value;
                if (!string.IsNullOrEmpty(lastNode))
                {
                    // If the remembered name is no longer present this leaves CloudNodeInfo null
                    // rather than keeping the first node.
                    CloudNodeInfo = items.FirstOrDefault(s => s.SystemName == lastNode);
                }
            }
            else
            {
                int oSysnodeId = ((User)base.SecuUser).SysnodeId;
                ConfigItem nodeItem = cloudAddressItem[oSysnodeId.ToString()];
                // A node without children is itself the single selectable entry.
                if (nodeItem.Items.Count > 0)
                {
                    foreach (var item in nodeItem.Items)
                    {
                        items.Add(new CloudNodeInfo()
                        {
                            NodeType = item.GetAttribute("nodeType"),
                            OpEntrustWay = item.GetAttribute("opEntrustWay"),
                            SystemName = item.Name,
                            SystemNo = int.Parse(item.Key)
                        });
                    }
                }
                else
                {
                    items.Add(new CloudNodeInfo()
                    {
                        NodeType = nodeItem.GetAttribute("nodeType"),
                        OpEntrustWay = nodeItem.GetAttribute("opEntrustWay"),
                        SystemName = nodeItem.Name,
                        SystemNo = int.Parse(nodeItem.Key)
                    });
                }
                CloudNodeInfos = new ObservableCollection<CloudNodeInfo>(items);
                CloudNodeInfo = items.FirstOrDefault();

                string lastNodeId = Global.UserConfig.GetItem(Constant.LastNodeId)?.Value;
                if (!string.IsNullOrEmpty(lastNodeId))
                {
                    CloudNodeInfo = items.FirstOrDefault(s => s.SystemNo.ToString() == lastNodeId);
                }
            }
        }

        /// <summary>
        /// 初始化配置信息面板
        /// </summary>
        /// <param name="userType"></param>
        private void InitConfigPlugin(UserType userType)
        {
            ConfigPlugin = new LoginConfigViewModel();
            if (userType.HasFlag(UserType.TradeStation))
            {
                ConfigPlugin.Plugins.Add(new TradeStationConfigViewModel());
            }

            if (userType.HasFlag(UserType.FutureStation))
            {
                ConfigPlugin.Plugins.Add(new FutureStationConfigViewModel());
            }
            if (userType.HasFlag(UserType.SwapStation))
            {
                // On the first panel a swap station is configured with the trade station view;
                // only later panels get the swap settings.
                if (IsFirst)
                {
                    ConfigPlugin.Plugins.Add(new TradeStationConfigViewModel());
                }
                else
                {
                    ConfigPlugin.Plugins.Add(new SwapStationConfigViewModel());
                }

            }

            // Quote, Level-2 and gateway tabs are offered only on the first panel.
            if (IsFirst)
            {
                ConfigPlugin.Plugins.Add(new QuoteStationConfigViewModel());
                if (Global.SystemConfig.HasItem(Constant.QuoteLevel2Station))
                {
                    ConfigPlugin.Plugins.Add(new Level2StationConfigViewModel());
                    ConfigPlugin.Plugins.Add(new Level2AccountConfigViewModel());
                }
                if (SettingService.Read<bool>(Constant.AGWEnabled))
                {
                    ConfigPlugin.Plugins.Add(new AGWAccountConfigViewModel());
                }

            }

        }

        /// <summary>
        /// 读取并显示用户列表，用户列表持久化在(order.Config)
        /// </summary>
        private void ReadAndShowUserList()
        {
            ConfigItem lastLoginUserItem = null;
            List<string> users = LoginHelper.ReadLoginUsers(UserType);
            if (UserType == UserType.TradeStation)
            {
                lastLoginUserItem = Global.UserConfig.GetItem(Constant.LastLoginUsers);
            }
            else if (UserType == UserType.FutureStation)
            {
                lastLoginUserItem = Global.UserConfig.GetItem(Constant.LastLoginUsers_Future);
            }
            else if (UserType == UserType.Level2Station)
            {
                lastLoginUserItem = Global.AccountConfig.GetItem(Constant.LastLoginUsers_Level2);
            }
            else if (UserType == UserType.AGWStation)
            {
                lastLoginUserItem = Global.AccountConfig.GetItem(Constant.LastLoginUsers_AGW);
            }
            else if (UserType == UserType.SwapStation)
            {
                lastLoginUserItem = Global.UserConfig.GetItem(Constant.LastLoginUsers_SwapSt);
            }
            else if (UserType == UserType.E3ExchangeQuote)
            {
                lastLoginUserItem = Global.UserConfig.GetItem(Constant.LastLoginUsers_Exq);
            }
            UserList = new ObservableCollection<string>(users);

            // Without a remembered user the operator field is cleared and focused, and saved
            // passwords and tokens are skipped.
            if (lastLoginUserItem == null)
            {
                OperatorNo = string.Empty;
                this.Focus(() => OperatorNo);
                return;
            }
            // With auto-login on, the user list is narrowed to users of the same section plus
            // subsystem, and each keeps its saved password, first entry per key winning.
            if (SettingService.Read<bool>("gl.autologin"))
            {
                SectionNo = lastLoginUserItem.GetAttribute("section") + lastLoginUserItem.GetAttribute("subSystem");
                sectionNoByAccount.Clear();
                var userListItem = Global.UserConfig.GetItem(Constant.LastLoginUsers);
                if (userListItem != null)
                {
                    userListItem.Items
                        .Where(item => item.GetAttribute("section") == SectionNo)
                        .Select(item => item.Key)
                        .ToList()
                        .Distinct()
                        .ToList()
                        .ForEach(s =>
                        {
                            if (!sectionNoByAccount.ContainsKey(s))
                            {
                                sectionNoByAccount.Add(s, userListItem[s].GetAttribute("password"));
                            }
                        });

                    UserList = new ObservableCollection<string>(sectionNoByAccount.Keys.ToList());
                }
            }
            if (IsSwapMode)
            {
                var swapSTmToken = Global.SystemConfig.GetItem(Constant.CurrentTStationItemPath).GetAttribute("tokenType");
                // Tokens are restored only for token type "82"; the lookup uses OperatorNo before
                // it is set below, so it matches the previously shown operator.
                if (swapSTmToken == "82")
                {
                    TokenStr = lastLoginUserItem.GetAttribute("token");

                    tokenByAccount.Clear();
                    var tokenUserItem = Global.UserConfig.GetItem(Constant.LastLoginUsers);
                    if (tokenUserItem != null)
                    {
                        tokenUserItem.Items
                            .Where(item => item.Key == OperatorNo)
                            .ToList()
                            .ForEach(item =>
                            {
                                if (!tokenByAccount.ContainsKey(item.Key))
                                {
                                    var tokenValue = item.GetAttribute("token");
                                    if (tokenValue != null)
                                    {
                                        tokenByAccount.Add(item.Key, tokenValue);
                                    }
                                }
                            });
                    }

                }


            }

            // The operator is set last and focus moves to the password, since the user is already
            // known.
            OperatorNo = lastLoginUserItem.Value;
            this.Focus(() => Password);
        }

        private void AssingUserType()
        {
            // Any value other than "SwapStation", including null, falls back to the trade station.
            if (UserTypeStr == "SwapStation")
            {
                this.UserType = UserType.SwapStation;
            }
            else
            {
                this.UserType = UserType.TradeStation;
            }
        }

        /// <summary>
        /// 启动行情服务器
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> AuthTradeStation()
        {
            return await Task.Factory.StartNew(() =>
            {
                ((IQuoteBase)QUABERIX.Core.QuaberixContext.QuoteAdapter).OnQuoteInitialized += QuoteAdapter_OnQuoteInitialized;
                ((IQuoteBase)QUABERIX.Core.QuaberixContext.QuoteAdapter).OnServerStatusChanged += QuoteAdapter_OnServerStatusChanged;
                // level2ChoiceEvent is signaled on both branches so a waiting Level-2 path is never left
                // blocked.
                if (!BootReply.HasError)
                {
                    Message = "正在启动行情……";
                    if (UserType == UserType.FutureStation)
                    {
                        QUABERIX.Core.QuaberixContext.QuoteAdapter.InitData(GetMarketCodesEx("futures")
                            , (int)ExchangeType.ALL);
                        List<List<MarketInfoKey>> marketCodesList = new List<List<MarketInfoKey>>();
                        marketCodesList.Add(new List<MarketInfoKey>() {
                            new MarketInfoKey(){BlockCode = "1" ,BlockName= "商品期货",HqTypeCode = "7"},
                            new MarketInfoKey(){BlockCode = "4" ,BlockName= "中金期货",HqTypeCode = "JS"}
                        });
                        UserContext.MarketInfoDataOper.SetMarketInfoDataList(marketCodesList);
                    }
                    else 
                    {
                        QUABERIX.Core.QuaberixContext.QuoteAdapter.InitData(SystemHelper.GetMarketCodes()
                            , (int)ExchangeType.ALL);
                        List<List<MarketInfoKey>> marketCodesList = new List<List<MarketInfoKey>>();
                        marketCodesList.Add(new List<MarketInfoKey>() {
                            new MarketInfoKey(){BlockCode = "1" ,BlockName= "股票行情",HqTypeCode = "SSSSSZ"},
                            new MarketInfoKey(){BlockCode = "4" ,BlockName= "基金行情",HqTypeCode = "JJ"},
                            new MarketInfoKey(){BlockCode = "5" ,BlockName= "债券行情",HqTypeCode = "JJ"}
                        });
                        UserContext.MarketInfoDataOper.SetMarketInfoDataList(marketCodesList);
                    }
                    level2ChoiceEvent.Set();
                }
                else
                {
                    level2ChoiceEvent.Set();
                }
                return new Reply(0, string.Empty);
            });
        }

        /// <summary>
        /// 创建请求行情服务器的配置😬
        /// </summary>
        private void SetQuoteServerConfig(AdapterConfig adapterConfig, List<ConfigItem> backupUrls, ConfigItem level2ServerConfigItem)
        {
            // Exactly one enabled router is expected; if none exists Find returns null and this
            // throws.
            int currentAdapterID
                = adapterConfig.GlobalSettings.Routers.Find(r => r.RouterEnabled).AdapterId;
            Adapter adapter = adapterConfig.QuoteAdapters.Find(a => a.AdapterId == currentAdapterID);
            ConfigItem quoteServerConfigItem
                           = this._global.SystemConfig.GetItem(Constant.QuoteAddressPath);
            // The primary server is the one still in Connecting state, and backupUrls[0] is its
            // address; the rest of the list become backup connections.
            Server server = adapter.Servers.First(s => s.ServerStatus == SessionStatus.Connecting);
            server.Ip = backupUrls[0].GetAttribute(this.IpAttribute);
            server.Port = int.Parse(backupUrls[0].GetAttribute(this.PortAttribute));
            // An empty key on the chosen address falls back to the key of the general quote
            // address entry; either way the stored value is decrypted.
            server.AppKey =
                string.IsNullOrEmpty(backupUrls[0].GetAttribute(this.AppKeyAttribute)) ?
                LicenseHelper.Decrypt(quoteServerConfigItem.GetAttribute(this.AppKeyAttribute)) :
                LicenseHelper.Decrypt(backupUrls[0].GetAttribute(this.AppKeyAttribute));
            server.AppSecret =
                string.IsNullOrEmpty(backupUrls[0].GetAttribute(this.AppSecretAttribute)) ?
                LicenseHelper.Decrypt(quoteServerConfigItem.GetAttribute(this.AppSecretAttribute)) :
                LicenseHelper.Decrypt(backupUrls[0].GetAttribute(this.AppSecretAttribute));
            if (hasBackupQuoteAddresses)
            {
                for (int i = 1; i < backupUrls.Count; i++)
                {
                    var connection = new BackupConnect()
                    {
                        IP = backupUrls[i].GetAttribute(IpAttribute),
                        Port = int.Parse(backupUrls[i].GetAttribute(PortAttribute)),
                    };
                    server.BackupConnects.Add(connection);
                }
            }

            // Without a Level-2 client entry, the Level-2 server entry for the active protocol is
            // removed so the adapter does not try to connect it.
            if (level2ServerConfigItem == null)
            {
                var unusedServer = adapter.Servers
                    .Where(s => s.AdapterProtocol == (SystemHelper.SonyCAS ? AdapterProtocolType.Level2_ADaS : AdapterProtocolType.Level2_Admin))
                    .FirstOrDefault();
                adapter.Servers.Remove(unusedServer);
                return;
            }

            // The protocol chosen here must match the one removed above, both picked by
            // SystemHelper.SonyCAS.
            var level2Server = adapter.Servers.First(s => s.AdapterProtocol == (SystemHelper.SonyCAS ? AdapterProtocolType.Level2_ADaS : AdapterProtocolType.Level2_Admin));
            level2Server.Ip = level2ServerConfigItem.GetAttribute(this.IpAttribute);
            level2Server.Port = int.Parse(level2ServerConfigItem.GetAttribute(this.PortAttribute));
            level2Server.User = level2ServerConfigItem.GetAttribute(this.UserAttribute);
            level2Server.Password = LicenseHelper.Decrypt(level2ServerConfigItem.GetAttribute(this.PasswordAttribute));
            level2Server.AppKey = LicenseHelper.Decrypt(level2ServerConfigItem.GetAttribute(this.AppKeyAttribute));
            level2Server.AppSecret = LicenseHelper.Decrypt(level2ServerConfigItem.GetAttribute(this.AppSecretAttribute));
        }

        private bool IsOtherServer(IT2DataHandler serverInfo)
        {
            ConfigItem tradeStationItem = SettingService.ReadCurrentTradeStation();
            string ipport = string.Format(this.AddressFormat, tradeStationItem.GetAttribute(IpAttribute), tradeStationItem.GetAttribute(PortAttribute));

            // Returns true when the handler's address differs from the current trade station's IP
            // and port in AddressFormat.
            return !ipport.Equals(serverInfo.ServerAddress);
        }

        private async Task<Reply> AuthLevel2Station()
        {
            return await Task.Factory.StartNew(() =>
            {
                ConfigItem level2StationSettingItem = this._global.SystemConfig[Constant.Leve2QuoteServerConfigPath];
                AdapterConfig adapterConfig = AdapterConfig.Deserilize(SystemHelper.AdapterSettingPath, true);
                List<ConfigItem> backupUrls = SettingService.ReadBackupUrlsWith(level2StationSettingItem, SystemHelper.ExZoneType);
                // With no backup entries for the zone, the client config item becomes the only
                // address, so backupUrls[0] is never read from an empty list after this point.
                if (backupUrls.Count() == 0)
                {
                    backupUrls.Add(_global.SystemConfig.GetItem(Constant.Leve2QuoteClientConfigPath));
                }
                if (SystemHelper.IsPipEnviron())
                {
                    List<ConfigItem> updatedConfigItemList = new List<ConfigItem>();
                    foreach(ConfigItem configItem in backupUrls)
                    {
                        string ipAddress = configItem.GetAttribute(IpAttribute);
                        string portString = configItem.GetAttribute(PortAttribute);
                        SystemHelper.UpdateBackupUrlWithPip(ipAddress, portString
                                                            , out string newIpAddress
                                                            ,out string newPortString);
                        ConfigItem newConfigItem = new ConfigItem();
                        newConfigItem.AddAttribute(IpAttribute, newIpAddress);
                        newConfigItem.AddAttribute(PortAttribute, newPortString);
                        updatedConfigItemList.Add(newConfigItem);
                    }
                    backupUrls = updatedConfigItemList;
                }
                // Only when a session is already up and it points at a different IP or port than
                // backupUrls[0] (or its current server dropped) does it re-subscribe and re-init
                // market data; a fresh start leaves this to the adapter.
                if (QUABERIX.Core.QuaberixContext.QuoteAdapter.ServerStatus == SessionStatus.Connected)
                {
                    if (QUABERIX.Core.QuaberixContext.QuoteAdapter.CurrentServer.IP
                        != backupUrls[0].GetAttribute(IpAttribute)
                        || QUABERIX.Core.QuaberixContext.QuoteAdapter.CurrentServer.Port
                        != int.Parse(backupUrls[0].GetAttribute(PortAttribute))
                        || QUABERIX.Core.QuaberixContext.QuoteAdapter.CurrentServer.ServerStatus != SessionStatus.Connected)
                    {
                        ((IQuoteBase)QUABERIX.Core.QuaberixContext.QuoteAdapter).OnServerStatusChanged += QuoteAdapter_OnLevel2ServerStatusChanged;
                        QUABERIX.Core.QuaberixContext.QuoteAdapter.InitData(SystemHelper.GetMarketCodes(), -1);
                        List<List<MarketInfoKey>> marketCodesList = new List<List<MarketInfoKey>>();
                        marketCodesList.Add(new List<MarketInfoKey>() {
                            new MarketInfoKey(){BlockCode = "1" ,BlockName= "股票行情",HqTypeCode = "SSSSSZ"},
                            new MarketInfoKey(){BlockCode = "4" ,BlockName= "基金行情", HqTypeCode = "JJ"},
                            new MarketInfoKey(){BlockCode = "5" ,BlockName= "债券行情", HqTypeCode = "JJ"}}
                        );
                        UserContext.MarketInfoDataOper.SetMarketInfoDataList(marketCodesList);
                    }
                }
                if (SettingService.Read<bool>(Constant.Level2AccountSwitch))
                {
                    List<Level2AccountInfo> accounts = SettingService.ReadLevel2Account();
                    Level2AccountInfo validAccount = accounts.FirstOrDefault(s => s.UseYn == "1");
                    if (validAccount != null)
                    {
                        // An enabled Level-2 account with UseYn "1" replaces every configured
                        // address with its own single IP and port; with no such account the
                        // configured list is kept.
                        backupUrls.Clear();
                        ConfigItem accountItem = new ConfigItem();
                        accountItem.AddAttribute(IpAttribute, validAccount.IPAddress);
                        accountItem.AddAttribute(PortAttribute, validAccount.Port.ToString());
                        backupUrls.Add(accountItem);
                    }
                    // The account address may be a raw one, so it goes through the same Pip
                    // rewrite as the configured list; this runs even when no account was chosen,
                    // so a list already rewritten above is rewritten a second time.
                    if (SystemHelper.IsPipEnviron())
                    {
                        List<ConfigItem> updatedConfigItemList = new List<ConfigItem>();
                        foreach (ConfigItem configItem in backupUrls)
                        {
                            string ipAddress = configItem.GetAttribute(IpAttribute);
                            string portString = configItem.GetAttribute(PortAttribute);
                            SystemHelper.UpdateBackupUrlWithPip(ipAddress, portString
                                                                , out string newIpAddress
                                                                , out string newPortString);
                            ConfigItem newConfigItem = new ConfigItem();
                            newConfigItem.AddAttribute(IpAttribute, newIpAddress);
                            newConfigItem.AddAttribute(PortAttribute, newPortString);
                            updatedConfigItemList.Add(newConfigItem);
                        }
                        backupUrls = updatedConfigItemList;
                    }
                }
                SetQuoteServerConfig(adapterConfig, backupUrls, _global.SystemConfig.GetItem(Constant.Leve2QuoteClientConfigPath));
                // Set before waiting so status handlers treat later Level-1 failures as backup
                // switching rather than a fatal error, and so the next SetQuoteServerConfig call
                // appends backup connections.
                hasBackupQuoteAddresses = true;
                // Blocks this worker until the status handler or the initialization handler
                // signals; the Level-2 status branch sets it after the operator answers the
                // prompt, so a login path that never reaches that branch stays parked here.
                level2ChoiceEvent.WaitOne();
                return new Reply(0, string.Empty);
            });
        }

        /// <summary>
        /// 记录自动登录状态
        /// </summary>
        private void GetAutoLoginState()
        {
            // Despite the name this saves the current auto-login choice.
            SettingService.Save(Constant.AutoLogin, this.IsAutoLogin);
        }
    }
}
