using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Login.ViewModels;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    public partial class LoginPanel : Plugin, IBoot
    {
        #region 方法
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
                lKDI67El1D.Clear();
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
                            if (!lKDI67El1D.ContainsKey(s))
                            {
                                lKDI67El1D.Add(s, userListItem[s].GetAttribute("password"));
                            }
                        });

                    UserList = new ObservableCollection<string>(lKDI67El1D.Keys.ToList());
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

                    v3OIec0p5d.Clear();
                    var tokenUserItem = Global.UserConfig.GetItem(Constant.LastLoginUsers);
                    if (tokenUserItem != null)
                    {
                        tokenUserItem.Items
                            .Where(item => item.Key == OperatorNo)
                            .ToList()
                            .ForEach(item =>
                            {
                                if (!v3OIec0p5d.ContainsKey(item.Key))
                                {
                                    var tokenValue = item.GetAttribute("token");
                                    if (tokenValue != null)
                                    {
                                        v3OIec0p5d.Add(item.Key, tokenValue);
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

        private async Task<Reply> AuthQuoteStation()
        {

            return await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                SetQuoteServerConfig();
                return new Reply(0, string.Empty);
            });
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
                // dxpIoB8Swn is signaled on both branches so a waiting Level-2 path is never left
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
                    dxpIoB8Swn.Set();
                }
                else
                {
                    dxpIoB8Swn.Set();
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
            if (jL8IDcTJI5)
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

        /// <summary>
        /// 订阅行情事件
        /// </summary>
        private void SubscribeQuoteEvents()
        {
            ((IQuoteBase)QUABERIX.Core.QuaberixContext.QuoteAdapter).OnQuoteInitialized += QuoteAdapter_OnQuoteInitialized;
            ((IQuoteBase)QUABERIX.Core.QuaberixContext.QuoteAdapter).OnServerStatusChanged += QuoteAdapter_OnServerStatusChanged;
        }

        /// <summary>
        /// 取消订阅行情事件
        /// </summary>
        private void UnsubscribeQuoteEvents()
        {
            ((IQuoteBase)QUABERIX.Core.QuaberixContext.QuoteAdapter).OnQuoteInitialized -= QuoteAdapter_OnQuoteInitialized;
            ((IQuoteBase)QUABERIX.Core.QuaberixContext.QuoteAdapter).OnServerStatusChanged -= QuoteAdapter_OnServerStatusChanged;
        }

        private void QuoteAdapter_OnQuoteInitialized(object sender, Adapter adapter, SessionStatus status)
        {
            if (status == SessionStatus.Connected)
            {
                // When a Level-2 failure prompt has been raised, initialization waits for the
                // operator's choice first, so HasError below reflects whether they chose to abort.
                if (pdfI2Cyyd9)
                {
                    dxpIoB8Swn.WaitOne();
                }

                // A prior error skips data initialization but still signals X88IBkRPBH, so whoever
                // waits on it is always released.
                if (!BootReply.HasError)
                {
                    Message = "正在启动行情……";
                    try
                    {
                        QUABERIX.Core.QuaberixContext.QuoteAdapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null)
                                                                  , -1);
                        List<List<MarketInfoKey>> marketCodesList = new List<List<MarketInfoKey>>();
                        marketCodesList.Add(new List<MarketInfoKey>() {
                            new MarketInfoKey(){BlockCode = "1" ,BlockName= "股票行情",HqTypeCode = "SSSSSZ"},
                            new MarketInfoKey(){BlockCode = "4" ,BlockName= "基金行情",HqTypeCode = "JJ"},
                            new MarketInfoKey(){BlockCode = "5" ,BlockName= "债券行情",HqTypeCode = "JJ"}
                        });
                        UserContext.MarketInfoDataOper.SetMarketInfoDataList(marketCodesList);
                        X88IBkRPBH.Set();
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogException(ex);
                        // A failure while loading market data is recorded in BootReply instead of
                        // thrown, because this runs on the adapter's callback thread.
                        BootReply = new Reply(-1, ex.Message);
                        X88IBkRPBH.Set();
                    }
                }
                else
                {
                    X88IBkRPBH.Set();
                    return;
                }
            }
            else
            {
                // Any status other than Connected at initialization is treated as a failure and
                // logged with the status value.
                UcfContext.LogException(new Exception($"行情切换服务器：会话状态为：{status}"));
                BootReply = new Reply(-1, $"行情切换服务器：会话状态为：{status}");
                X88IBkRPBH.Set();
            }
        }

        /// <summary>
        /// 行情服务器状态改变事件
        /// </summary>
        private void QuoteAdapter_OnServerStatusChanged(object sender, ServerInfo serverInfo, SessionStatus status)
        {
            if (status == SessionStatus.Connected)
            {
                // The last good address is stored under a separate key per quote level, so Level-1
                // and Level-2 reconnects each remember their own server.
                string currentUrlKey = serverInfo.QuoteLevel == QuoteLevel.Level1
                                ? Constant.LastQuoteAddress : Constant.LastQuoteAddress_Level2;
                _global.UserConfig.SetItem(currentUrlKey
                                , string.Format(this.AddressFormat, serverInfo.PeerIP, serverInfo.PeerPort));
                (QUABERIX.Core.QuaberixContext.QuoteAdapter as IQuoteBase).ConnectedServers.Add(serverInfo);
            }
            else
            {
                if (serverInfo.QuoteLevel == QuoteLevel.Level2)
                {
                    // The Level-2 prompt appears at most once per login; later Level-2 failures
                    // fall through silently.
                    if (!pdfI2Cyyd9)
                    {
                        pdfI2Cyyd9 = true;
                        // Answering No turns the failure into a login error; Yes keeps going in
                        // quote-only mode without a trade login.
                        if (MessageBox.Confirm("若您要登录交易站点，请先配置Level2专用委托地址，是否继续？", "提示") == MessageBoxResult.No)
                        {
                            string msg = GetStatusInfo(status);
                            Message = msg;
                            BootReply = new Reply(-1, msg);
                        }
                        else
                        {
                            Message = "仅查看Level2行情，不登录交易站点";
                        }
                        dxpIoB8Swn.Set();
                        return;
                    }
                }
                else
                {
                    // A Level-1 drop is an error only before backups were configured and while the
                    // panel is not idle; after that the adapter is left to fail over.
                    if (!jL8IDcTJI5 && !IsIdle)
                    {
                        string msg = GetStatusInfo(status);
                        Message = msg;
                        BootReply = new Reply(-1, msg);
                    }
                }
            }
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
                jL8IDcTJI5 = true;
                // Blocks this worker until the status handler or the initialization handler
                // signals; the Level-2 status branch sets it after the operator answers the
                // prompt, so a login path that never reaches that branch stays parked here.
                dxpIoB8Swn.WaitOne();
                return new Reply(0, string.Empty);
            });
        }

        private string GetStatusInfo(SessionStatus status)
        {
            string msg = "行情服务器不可用";
            // Status is shifted by one so the case labels start at zero; for example a raw status
            // of 1 becomes case 2 and shows the bad-credential text, and case 1 (raw 0) keeps the
            // default text.
            var temp = (int)status + 1;
            switch (temp)
            {
                case 0:
                    msg = "行情服务器登录中……";
                    break;
                case 1:
                    break;
                case 2:
                    msg = "用户名或密码错误，请重试";
                    break;
                case 3:
                    msg = "查下线了，请重新登录";
                    break;
                case 4:
                    msg = "登录数已达上限";
                    break;
                case 5:
                    msg = "正在断开，请稍后";
                    break;
                default:
                    break;

            }
            return msg;
        }

        /// <summary>
        /// 记录自动登录状态
        /// </summary>
        private void GetAutoLoginState()
        {
            // Despite the name this saves the current auto-login choice.
            SettingService.Save(Constant.AutoLogin, this.IsAutoLogin);
        }
        #endregion
    }
}
