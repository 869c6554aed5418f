/*
 * Holds a securities trading user's session. LoadData picks a trading-data store from settings and
 * starts its queries. It then starts the heartbeat timers and builds the user menu tree on a pool
 * thread. ReLogin rebuilds a login request from the stored account fields and configuration, and
 * both heartbeat timers call it when a check shows the session has lapsed. The batch methods send
 * many orders, ETF creations or redemptions, or withdrawals, each under a new request id kept in a
 * dictionary, then wait on one shared countdown that the handlers attached in the constructor
 * decrement as replies and errors arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Timer = System.Timers.Timer;

namespace Bribebex.PBOXFAST.Infrastructure
{

    /// <summary>
    /// Extends User with the securities API. The batch dictionaries and heartbeat timers belong to
    /// each instance.
    /// </summary>
    public class SecuUser : User
    {
        /// <summary>
        /// Resolved once for all SecuUser instances, when the type is first used.
        /// </summary>
        private static readonly Global Global = (Global)IoC.Get<IGlobal>();

        #region  属性及构造

        /// <summary>
        /// Created by LoginHeartbeatHandler only when the BizHeartbeatConfig item exists and its
        /// value converts to true, so it can stay null; that is why Logout stops it with ?.
        /// </summary>
        private Timer _bizHeartTimer;
        /// <summary>
        /// Created by BizXCHeartbeatHandler only when UfxCallback.IsXCMode is set; otherwise it
        /// stays null.
        /// </summary>
        private Timer _bizXCHeartTimer;

        /// <summary>
        /// 批量委托的请求
        /// </summary>
        protected Dictionary<int, BatchRequestModel<EntrustResponse>> BatchEntrustModels;

        /// <summary>
        /// 批量撤单的请求
        /// </summary>
        protected Dictionary<int, BatchRequestModel<WithdrawResponse>> BatchWithdrawModels;

        /// <summary>
        /// Reads the base TradeApi through an ISecuApi cast, so getting it throws
        /// InvalidCastException if TradeApi holds a non-null object that does not implement
        /// ISecuApi.
        /// </summary>
        public ISecuApi Api { get => (ISecuApi)TradeApi; set => TradeApi = value; }

        /// <summary>
        /// 证券的节点默认为true
        /// </summary>
        protected override bool NeedChallenge => true;

        /// <summary>
        /// 交易数据
        /// </summary>
        public SecuTradeData TradeData { get; private set; }

        /// <summary>
        /// 证券接口
        /// </summary>
        public SecuApiService SecuApiService { get; private set; }

        /// <summary>
        /// 否在没有数据的情况下启动
        /// </summary>
        public bool IsWithoutDataBase { get; private set; }

        /// <summary>
        /// 用户信息
        /// </summary>
        public SecuUser()
        {
            #region 批量交易回报处理

            // Both dictionaries map a request id to the model that a batch method waits on. They
            // are created before the handlers below are attached. Every access locks on the
            // dictionary itself, because the handlers can run while a batch method is using it.
            BatchEntrustModels = new Dictionary<int, BatchRequestModel<EntrustResponse>>();
            BatchWithdrawModels = new Dictionary<int, BatchRequestModel<WithdrawResponse>>();
            // These handlers are attached for the whole life of this object and are shared with
            // every batch method. They only act on request ids that are found in the batch
            // dictionaries.
            UfxCallback.OnEntrustResponse += OnBatchEntrustResponse;
            UfxCallback.OnWithdrawResponse += OnBatchWithdrawResponse;
            // Errors for both entrusts and withdrawals arrive through this one handler, which
            // tells them apart by function id.
            UfxCallback.OnErrorResponse += OnBatchErrorResponse;

            #endregion
        }

        #endregion

        #region 初始化数据

        /// <summary>
        /// 初始化数据
        /// </summary>
        public override void LoadData()
        {
            // Created before the mode check, so SecuApiService is set on every path through
            // LoadData, including the early return below.
            SecuApiService = new SecuApiService(this);

            // 是否使用测试数据演示
            if (SettingService.Read<bool>("UseDemoData") || Global.IsSwapMode || Global.IsQuantizationOfflineMode)
            {
                // On the demo, swap and offline path, InitData is not called, no heartbeat timer
                // starts, and optional stocks and menus are not loaded. IsWithoutDataBase is also
                // not read from settings on this path.
                TradeData = new SecuTradeData(this);
                UserMenus = new Dictionary<string, UserMenu>();
                return;
            }

            // Read here so that LoadUserMenu, which may run later, sees the flag.
            IsWithoutDataBase = SettingService.Read<bool>("自动登入行情");

            // 统一下单模式
            if (SettingService.Read<bool>("UseUnitedEntrust"))
            {
                // Either store is used the same way through TradeData by the steps that follow.
                TradeData = new PTradeTradeData(this);
            }
            else
            {
                TradeData = new SecuTradeData(this);
            }

            // Trading data is initialised before the heartbeats and menus start, because later
            // steps use TradeData.
            TradeData.InitData();

            #region 业务保持登录心跳

            // The normal heartbeat depends on system configuration and the XC heartbeat on
            // UfxCallback.IsXCMode. The two checks are independent, so both timers can run at
            // once.
            LoginHeartbeatHandler();
            BizXCHeartbeatHandler();

            #endregion


            //加载自选股
            OptionalService.Instance.LoadOptionalStockData();

            // Returns at once, because the menu work runs on a pool thread; LoadData therefore
            // finishes before UserMenus holds the queried menus.
            LoadUserMenu();
        }

        /// <summary>
        /// Can be called again on its own. Each call starts a new background query and replaces
        /// UserMenus only if that query succeeds.
        /// </summary>
        public void LoadUserMenu()
        {
            //加载用户菜单
            Task.Run(async () =>
            {
                // Starting without a database skips the menu query and leaves an empty menu set.
                if (IsWithoutDataBase)
                {
                    UserMenus = new Dictionary<string, UserMenu>();
                    return;
                }
                // 同步菜单数据
                var menuResp = await Api.QueryAcquireMenu(new AcquireMenuRequest(this));

                // When the reply has an error, nothing is logged and the task simply ends.
                if (!menuResp.HasError)
                {
                    // 整理菜单后作为回调返回
                    Dictionary<string, UserMenu> allUserMenus = new Dictionary<string, UserMenu>();
                    // subSiteUserMenus is a flat lookup of every menu built so far, used to find
                    // parents. allUserMenus holds only the top-level menus keyed by MenuId;
                    // children are reached through SubMenus.
                    Dictionary<string, UserMenu> subSiteUserMenus = new Dictionary<string, UserMenu>();


                    // The branches read the tree shape from different fields: MenuSite outside XC
                    // mode, and the fixed-width MenuId in XC mode.
                    if (!UfxCallback.IsXCMode)
                    {
                        foreach (AcquireMenuResponse item in menuResp.Result.OrderBy(i => i.MenuSite))
                        {
                            UserMenu singleMenu = new UserMenu { MenuId = item.MenuId.ToString(), MenuName = item.MenuName };

                            // Add throws on a duplicate MenuSite, which ends the task before
                            // UserMenus is replaced.
                            subSiteUserMenus.Add(item.MenuSite, singleMenu);
                            // Menu sites are read as a path where each character is one level; the
                            // parent is the site without its last character. For example, "0102"
                            // has parent "010". Sorting by MenuSite puts a parent before its
                            // children, so the parent is already in the lookup when a child is
                            // seen.
                            string parentMenuSite = item.MenuSite.Substring(0, item.MenuSite.Length - 1);

                            if (subSiteUserMenus.ContainsKey(parentMenuSite))
                            {
                                // A child is keyed by its MenuId under its parent, so two children
                                // of one parent with the same MenuId make Add throw.
                                subSiteUserMenus[parentMenuSite].SubMenus.Add(singleMenu.MenuId, singleMenu);
                            }
                            else
                            {
                                // A menu whose parent site was not seen becomes a top-level menu.
                                allUserMenus.Add(singleMenu.MenuId, singleMenu);
                            }

                        }
                    }
                    else
                    {
                        // Sorting by MenuId puts "01000000" before "01002000" before "01002003",
                        // so each parent is registered before its children.
                        foreach (AcquireMenuResponse item in menuResp.Result.OrderBy(i => i.MenuId))
                        {
                            // Items whose CustomFlag is '1' are left out of the menu tree.
                            if (item.CustomFlag != '1')
                            {
                                // In this branch MenuId is used as it arrives, and the same string
                                // serves as both the lookup key and the child key.
                                UserMenu singleMenu = new UserMenu { MenuId = item.MenuId, MenuName = item.MenuName };

                                subSiteUserMenus.Add(item.MenuId, singleMenu);
                                // For example, "01002003" has "003" at positions 5 to 7, so its
                                // parent is "01002" padded to "01002000". "01002000" has "000"
                                // there but "002" at positions 2 to 4, so its parent is
                                // "01000000". "01000000" has zeros in both groups and keeps an
                                // empty parent site. A MenuId shorter than eight characters, or
                                // one with non-digits in these groups, makes Substring or
                                // int.Parse throw, and the task ends.
                                string parentMenuSite = string.Empty;

                                //校验是否为二级菜单
                                if (int.Parse(item.MenuId.Substring(5, 3).ToString()) > 0)
                                {
                                    parentMenuSite = item.MenuId.Substring(0, 5).PadRight(8, '0');
                                }
                                else if (int.Parse(item.MenuId.Substring(2, 3).ToString()) > 0)
                                {
                                    //校验是否为一级菜单
                                    parentMenuSite = item.MenuId.Substring(0, 2).PadRight(8, '0');
                                }

                                // A parent left out because of its CustomFlag is never registered,
                                // so its children are placed at the top level instead.
                                if (subSiteUserMenus.ContainsKey(parentMenuSite))
                                {
                                    subSiteUserMenus[parentMenuSite].SubMenus.Add(singleMenu.MenuId, singleMenu);
                                }
                                else
                                {
                                    allUserMenus.Add(singleMenu.MenuId, singleMenu);
                                }
                            }
                        }
                    }
                    // UserMenus is replaced only when the query succeeds; on an error the previous
                    // menus stay in place. This runs on a pool thread, so readers may see the old
                    // value for a while.
                    UserMenus = allUserMenus;
                }
            });
        }

        #endregion

        /// <summary>
        /// Left empty, so saving a SecuUser does nothing here.
        /// </summary>
        public override void SaveData()
        {

        }

        /// <summary>
        /// 退出
        /// </summary>
        public override async void Logout()
        {
            // 结束事件订阅
            TradeData.UnSubscribe();

            // Unsubscribing happens before the logout request, so trading-data events stop even if
            // that request fails.
            LogoutRequest request = new LogoutRequest(this) { TerminalVersion = this.ClientVersion };
            var resp = await Api.Logout(request);

            if (resp.HasError)
            {
                // A failed logout is only logged. The method goes on and still stops the timers.
                UcfContext.LogError(resp.ErrorInfo);
            }

            //结束定时器
            _bizHeartTimer?.Stop();
            // The timers stop only after the logout reply arrives, so a heartbeat tick can still
            // fire while the request is outstanding. Stop halts ticks but leaves the timer objects
            // in place.
            _bizXCHeartTimer?.Stop();
        }

        protected override async Task<Reply> ReLogin()
        {
            // 统一下单模式不支持造外部重连，先返回成功吧
            if (Global.IsSwapMode)
            {
                return new Reply();
            }

            // Built from the fields this user already holds. A fresh ClientGuid is generated on
            // each attempt and copied to this.ClientGuid only after a successful login. IsEncode
            // is "1" when Global.IsEncryPW is set, otherwise "0".
            LoginRequest request = new LoginRequest
            {
                OpEntrustWay = OpEntrustWay,
                OpStation = OpStation,
                FundAccount = FundAccount,
                Password = Password,
                ClientIP = ClientIP,
                ClientMAC = ClientMAC,
                DiskSerial = DiskSerial,
                SecurityInfo = SecurityInfo,
                ClientVersion = this.ClientVersion,
                ClientGuid = Guid.NewGuid().ToString(),
                ClientInfo = ClientInfo,
                ClientMD5 = this.ClientMD5,
                IsEncode = Global.IsEncryPW ? "1" : "0"
            };

            //授权版券商
            ConfigItem authorizeInfo = SettingService.ReadCurrentTradeGroup();
            // The three authorisation fields are sent only when an authorisation id is configured
            // for the current trade group.
            if (!string.IsNullOrEmpty(authorizeInfo.GetAttribute("AuthOrizationId")))
            {
                // Once the id is present, AppId and AuthOrizeCode are copied as read, even if they
                // are empty.
                request.AuthOrizationId = authorizeInfo.GetAttribute("AuthOrizationId");
                request.AppId = authorizeInfo.GetAttribute("AppId");
                request.AuthOrizeCode = authorizeInfo.GetAttribute("AuthOrizeCode");
            }

            //本地存储的AGW账号
            if (SettingService.Read<bool>("UseScramble"))
            {
                // If the cached AGW account item is missing, the AGW fields stay unset and the
                // login goes ahead without them.
                ConfigItem singleUserConfig = Global.UserConfig.GetItem(ConstData.TradeGroupConfig.STR_CACHED_AGW_ACCOUNT);

                if (singleUserConfig != null)
                {
                    request.AGWAccount = singleUserConfig.GetAttribute(ConstData.TradeGroupConfig.STR_AGW_ID);
                    // The stored password attribute goes through LicenseHelper.Decrypt before it
                    // is put into the request.
                    request.AGWPassword = LicenseHelper.Decrypt(singleUserConfig.GetAttribute(ConstData.TradeGroupConfig.STR_ENCRYCONFIG_ITEM_GROUP_AGW_PASS));
                }
            }

            //调用登录请求
            Reply<LoginResponse> reply = await Api.Login(request);

            if (reply.HasError)
            {
                // Every failed login raises an error notification that names the fund account,
                // whatever the error number.
                Notification.Error($"登录失败！原因：{reply.ErrorInfo}, 资金账户：{FundAccount}");

                //当需要更新时，直接提示下载更新
                if (reply.ErrorNo == 122003)
                {
                    // For error 122003, this path publishes XCForceUpdateMessage, logs the case
                    // and starts the auto-updater, in that order, after the notification above.
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<XCForceUpdateMessage>>().Publish(new XCForceUpdateMessage());
                    UcfContext.LogInfo($"登录账号：{FundAccount}，ErrorNo：{reply.ErrorNo}，ErrorInfo：{reply.ErrorInfo}", "登录时需要强更新");
                    UpdateService.AutoUpdateService(true);
                }
            }
            else
            {
                //归集行节点及反洗钱节点登录账号保存UserToken
                if (reply.Response.NodeType == 4 || reply.Response.NodeType == 7)
                {
                    // UserToken is stored when the node type is 4 or 7, or when the SaveUserToken
                    // setting is on. Both checks write the same value, so either one is enough.
                    this.UserToken = reply.Response.UserToken;
                }

                if (SettingService.Read<bool>("SaveUserToken"))
                {
                    this.UserToken = reply.Response.UserToken;
                }

                this.ClientGuid = request.ClientGuid;
                // The challenge runs only after a successful login.
                Challenge(true);
            }

            // The typed reply is returned as the base Reply, so callers can check HasError. The
            // heartbeats in this class await ReLogin but ignore its result.
            return reply;
        }

        /// <summary>
        /// Skipped in swap mode, where ReLogin also returns without logging in. Otherwise it relies
        /// on LoadData having set TradeData.
        /// </summary>
        protected override async void ReQuery()
        {
            if (Global.IsSwapMode)
            {
                return;
            }

            // The queries run one after another in this order: capital, deals, entrusts,
            // positions.
            if (TradeData != null)
            {
                await TradeData.QueryCapitalInfo();
                await TradeData.QueryDealInfo();
                await TradeData.QueryEntrustInfo();
                await TradeData.QueryPositionInfo();
            }
        }

        protected override void ClearBatchModels()
        {
            // Each dictionary is locked separately, so a handler can use one while the other is
            // being cleared. A batch still waiting when its entries are cleared finds no model for
            // its ids; the indexer's KeyNotFoundException is then caught and counted as a failure.
            lock (BatchEntrustModels) BatchEntrustModels.Clear();
            lock (BatchWithdrawModels) BatchWithdrawModels.Clear();
        }

        #region 普通用户现在定时器及登入

        /// <summary>
        /// 存储业务心跳异常的错误号
        /// </summary>
        private void LoginHeartbeatHandler()
        {
            // Without this system configuration item, no business heartbeat timer is created.
            ConfigItem heartbeatConfig = Global.SystemConfig.GetItem("BizHeartbeatConfig");

            if (heartbeatConfig != null)
            {
                // If the config value does not convert to a bool, it falls back to false and the
                // heartbeat stays off.
                var heartbeatEnabled = heartbeatConfig.Value.CastTo(false);

                // The error numbers are split before the enabled check and captured by the tick
                // handler, so the list is fixed once the timer starts. For example, an ErrorNo of
                // "1001|1002" lets only errors 1001 and 1002 trigger a relogin.
                var errornos = heartbeatConfig.GetAttribute("ErrorNo").Split(new[] { '|' });

                if (heartbeatEnabled)
                {
                    // Checks every 60 seconds by querying capital. Only error numbers listed in
                    // the config's "ErrorNo" attribute (separated by '|') trigger a relogin; every
                    // error is still logged.
                    _bizHeartTimer = new Timer(60000) { AutoReset = true };

                    // Each tick only starts a task and returns, so a capital query that takes
                    // longer than 60 seconds can overlap with the next tick's query.
                    _bizHeartTimer.Elapsed += (o, arg) =>
                    {
                        Task.Run(async () =>
                        {
                            // The capital query serves only as a probe of the session; its data is
                            // not kept.
                            Reply<CapitalQryResponse> testReply = await Api.QueryCapital(new CapitalQryRequest(this));

                            if (testReply.HasError)
                            {
                                //只校验指定的错误
                                if (errornos.Contains(testReply.ErrorNo.ToString()))
                                {
                                    // Error numbers are compared as text, so the config entries
                                    // must match the number's string form exactly. The error is
                                    // logged only after ReLogin finishes.
                                    await ReLogin();
                                }

                                UcfContext.LogError($"业务心跳返回：{testReply.ErrorInfo}");
                            }
                            else
                            {
                                // A successful check is logged at info level on every tick, so
                                // once a minute.
                                UcfContext.LogInfo($"业务心跳成功，账户：{FundAccount}", "登录心跳");
                            }
                        });
                    };

                    _bizHeartTimer.Start();
                }
            }
        }

        #endregion

        #region 信创普通用户增加定时器及登入静态私有变量

        /// <summary>
        /// 局部变量isBizStop控制业务是否正常
        /// 用作判断登录静默失效的情况
        /// 每次心跳失败就将业务状态置为失败：isBizStop = true
        /// 下一次心跳成功且上一次心跳（静默）失败的情况下会启动静默重连当前用户，之后将isBizStop赋值为false
        /// 其他心跳成功的情况后续无动作
        /// </summary>
        private void BizXCHeartbeatHandler()
        {
            // Runs only in XC mode, with the same 60-second interval as the normal heartbeat.
            if (UfxCallback.IsXCMode)
            {
                _bizXCHeartTimer = new Timer(60000) { AutoReset = true };

                bool isBizStop = false;
                // isBizStop is captured by the handler and shared across ticks. A failed business
                // heartbeat marks it, and the next successful one clears it and logs in again.
                // Consecutive failures therefore trigger only one relogin, on the first success
                // after them.
                _bizXCHeartTimer.Elapsed += (o, arg) =>
                {
                    // 交易心跳
                    Task.Run(() => SecuHeartbeatAsync());
                    // 业务心跳
                    Task.Run(() => ScreenSpace());

                    //异步处理业务心跳
                    async Task ScreenSpace()
                    {
                        // Only this business heartbeat updates isBizStop. The trading heartbeat
                        // started alongside it on each tick is not awaited, and its result is
                        // discarded.
                        Reply<BizSecuHeartbeatResponse> reply = await Api.BizSecuHeartbeat(new BizSecuHeartbeatRequest(this));

                        if (reply.HasError)
                        {
                            // A failure only marks the flag; no relogin happens until a later call
                            // succeeds.
                            isBizStop = true;
                        }
                        else
                        {
                            if (isBizStop)
                            {
                                // The flag is cleared before ReLogin is awaited, so the next tick
                                // does not log in again, even if this login is still running or
                                // fails.
                                isBizStop = false;
                                //重新登录
                                await ReLogin();
                            }
                        }
                    }
                };

                _bizXCHeartTimer.Start();
            }
        }

        /// <summary>
        /// 交易心跳
        /// </summary>
        private async Task SecuHeartbeatAsync()
        {
            // The reply is awaited but not checked, so a failed trading heartbeat is neither
            // logged nor acted on.
            await Api.SecuHeartbeat(new SecuHeartbeatRequest(this));
        }

        #endregion

        #region 批量下单

        /// <summary>
        /// 批量交易(会尝试以并发的方式批量下单，指令支持取券商支持的最小股数)
        /// </summary>
        /// <param name="requests">委托请求</param>
        public async Task<Reply<BatchEntrustResponse>> BatchEntrust(IList<EntrustRequest> requests)
        {
            // list keeps the request ids in the same order as requests, so list[i] pairs with
            // requests[i] in the result loop below.
            List<int> list = new List<int>();
            await Task.Run(() =>
            {
                // With an empty list, nothing is sent and nothing waits. The result loop then runs
                // zero times, and the method returns a reply with no error and zero counts.
                if (requests.Count > 0)
                {
                    // One wait handle and one countdown are shared by every request in this batch.
                    // Each success or error callback decrements WaitCount, and the callback that
                    // brings it to zero sets the handle.
                    AutoResetEvent waitHandle = new AutoResetEvent(false);
                    // For example, with 5 requests WaitCount starts at 5. The fifth reply or error
                    // to arrive takes it to 0 and releases the wait.
                    BatchEvent batchEvent = new BatchEvent { EventHandle = waitHandle, WaitCount = requests.Count };

                    foreach (var request in requests)
                    {
                        // Each request gets its own model, so each reply is written to its own
                        // Reply object, while all of them share one BatchEvent.
                        BatchRequestModel<EntrustResponse> model = new BatchRequestModel<EntrustResponse> { Event = batchEvent };

                        // This id is the dictionary key; the handlers match each callback to its
                        // model by this id.
                        int requestId = TORREBEX.Communication.RequestId.New();
                        list.Add(requestId);
                        // The model is registered before the request is sent, so a reply that
                        // arrives at once still finds it. Entries are only removed by
                        // ClearBatchModels.
                        lock (BatchEntrustModels) BatchEntrustModels.Add(requestId, model);

                        // Exchange types "H" and "G" go through the HK entrust call, and "HB"
                        // through the third-board call.
                        if (request.ExchangeType == "H" || request.ExchangeType == "G")
                        {
                            // The send calls are not awaited and their return values are not used.
                            // Each request's outcome arrives only through the callback handlers.
                            Api.HKEntrustAsync(request, requestId);
                        }
                        else if (request.ExchangeType == "HB")
                        {
                            // 三板委托
                            Api.ThirdBoardEntrustAsync(request, requestId);
                        }
                        else
                        {
                            Api.EntrustAsync(request, requestId);
                        }
                    }

                    // Blocks a pool thread for up to 30 seconds, or until every request in the
                    // batch has had a reply. A timeout is not reported here; requests with no
                    // reply are summed up as failures in the loop below.
                    waitHandle.WaitOne(30 * 1000);
                }
            });

            //当有序号批量委托时，添加委托返回的序号
            StringBuilder errorMsg = new StringBuilder();
            // The combined reply starts without an error and becomes an error reply only if at
            // least one request failed.
            Reply<BatchEntrustResponse> reply = new Reply<BatchEntrustResponse>();

            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    BatchRequestModel<EntrustResponse> batchModel;
                    // The indexer throws KeyNotFoundException when the entry is gone, for example
                    // after ClearBatchModels; the catch below counts that request as failed.
                    lock (BatchEntrustModels) batchModel = this.BatchEntrustModels[list[i]];
                    var entrustReply = batchModel.Reply;

                    // 批量返回单个的返回值是一些的
                    reply.Response.Responses.Add(entrustReply.Response);

                    // A reply with no error but an empty EntrustNo still counts as failed, because
                    // success is judged only by a non-empty entrust number.
                    if (entrustReply.HasError)
                    {
                        reply.Response.FailNum++;
                        errorMsg.AppendLine($"{requests[i].StockCode} {requests[i].EntrustAmount}股 错误：{entrustReply.ErrorInfo}");
                    }
                    else if (string.IsNullOrEmpty(entrustReply.Response.EntrustNo))
                    {
                        reply.Response.FailNum++;
                        errorMsg.AppendLine($"{requests[i].StockCode} {requests[i].EntrustAmount}股 错误：返回数据中委托序号为空");
                    }
                    else
                    {
                        reply.Response.SuccessNum++;
                    }
                }
                catch (Exception ex)
                {
                    // An exception while reading one result is logged and counted as a failure for
                    // that request only; the loop goes on with the next request.
                    UcfContext.LogException(ex);
                    reply.Response.FailNum++;
                    errorMsg.AppendLine($"{requests[i].StockCode} {requests[i].EntrustAmount}股 错误：返回数据中委托序号为空");
                }
            }

            if (reply.Response.FailNum > 0)
            {
                // The summary line goes in front of the per-request lines. For example, 5 requests
                // with 2 failures give "共5笔交易，其中成功：3笔，失败：2笔" followed by two error lines.
                errorMsg.Insert(0, $"共{reply.Response.SuccessNum + reply.Response.FailNum}笔交易，其中成功：{reply.Response.SuccessNum}笔，失败：{reply.Response.FailNum}笔");
                reply.SetError(errorMsg.ToString());
            }

            return reply;
        }

        #region etf

        /// <summary>
        /// 批量交易(会尝试以并发的方式批量下单，指令支持取券商支持的最小股数)
        /// </summary>
        /// <param name="requests">委托请求</param>
        public async Task<Reply<BatchEntrustResponse>> BatchETFApply(IList<ETFApplyRequest> requests)
        {
            // Works like BatchEntrust, except that every request is sent through
            // SecuApiService.ETFApplyAsync, whatever its exchange type.
            List<int> list = new List<int>();
            await Task.Run(() =>
            {
                if (requests.Count > 0)
                {
                    AutoResetEvent waitHandle = new AutoResetEvent(false);
                    BatchEvent batchEvent = new BatchEvent { EventHandle = waitHandle, WaitCount = requests.Count };

                    foreach (var request in requests)
                    {
                        BatchRequestModel<EntrustResponse> model = new BatchRequestModel<EntrustResponse> { Event = batchEvent };

                        int requestId = TORREBEX.Communication.RequestId.New();
                        list.Add(requestId);
                        lock (BatchEntrustModels) BatchEntrustModels.Add(requestId, model);
                        // ETF creation replies come back through the same entrust callback as
                        // normal orders, so they share BatchEntrustModels.
                        SecuApiService.ETFApplyAsync(request, requestId);
                    }

                    // AutoResetEvent stays signalled after Set until a wait consumes it, so if
                    // every reply arrived before this line, WaitOne returns at once.
                    waitHandle.WaitOne(30 * 1000);
                }
            });

            //当有序号批量委托时，添加委托返回的序号
            StringBuilder errorMsg = new StringBuilder();
            Reply<BatchEntrustResponse> reply = new Reply<BatchEntrustResponse>();

            // Counting works as in BatchEntrust: an error reply, an empty EntrustNo or an
            // exception each count as one failure.
            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    BatchRequestModel<EntrustResponse> batchModel;
                    lock (BatchEntrustModels) batchModel = this.BatchEntrustModels[list[i]];
                    var entrustReply = batchModel.Reply;

                    // 批量返回单个的返回值是一些的
                    reply.Response.Responses.Add(entrustReply.Response);

                    if (entrustReply.HasError)
                    {
                        reply.Response.FailNum++;
                        errorMsg.AppendLine($"{requests[i].StockCode} {requests[i].EntrustAmount}股 错误：{entrustReply.ErrorInfo}");
                    }
                    else if (string.IsNullOrEmpty(entrustReply.Response.EntrustNo))
                    {
                        reply.Response.FailNum++;
                        errorMsg.AppendLine($"{requests[i].StockCode} {requests[i].EntrustAmount}股 错误：返回数据中委托序号为空");
                    }
                    else
                    {
                        reply.Response.SuccessNum++;
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    reply.Response.FailNum++;
                    errorMsg.AppendLine($"{requests[i].StockCode} {requests[i].EntrustAmount}股 错误：返回数据中委托序号为空");
                }
            }

            if (reply.Response.FailNum > 0)
            {
                // The summary uses the same wording as for normal entrusts, counting each ETF
                // creation as one trade.
                errorMsg.Insert(0, $"共{reply.Response.SuccessNum + reply.Response.FailNum}笔交易，其中成功：{reply.Response.SuccessNum}笔，失败：{reply.Response.FailNum}笔");
                reply.SetError(errorMsg.ToString());
            }

            return reply;
        }

        /// <summary>
        /// 批量交易(会尝试以并发的方式批量下单，指令支持取券商支持的最小股数)
        /// </summary>
        /// <param name="requests">委托请求</param>
        public async Task<Reply<BatchEntrustResponse>> BatchETFRedeem(IList<ETFRedeemRequest> requests)
        {
            // Same flow as BatchETFApply, with SecuApiService.ETFRedeemAsync as the send call.
            // These entries share BatchEntrustModels with normal entrusts and are told apart only
            // by request id.
            List<int> list = new List<int>();
            await Task.Run(() =>
            {
                if (requests.Count > 0)
                {
                    AutoResetEvent waitHandle = new AutoResetEvent(false);
                    BatchEvent batchEvent = new BatchEvent { EventHandle = waitHandle, WaitCount = requests.Count };

                    foreach (var request in requests)
                    {
                        BatchRequestModel<EntrustResponse> model = new BatchRequestModel<EntrustResponse> { Event = batchEvent };

                        int requestId = TORREBEX.Communication.RequestId.New();
                        list.Add(requestId);
                        lock (BatchEntrustModels) BatchEntrustModels.Add(requestId, model);
                        // ETF redemption replies also come back through the entrust callback and
                        // share BatchEntrustModels.
                        SecuApiService.ETFRedeemAsync(request, requestId);
                    }

                    // Waits at most 30 seconds, the same bound as the other batch methods.
                    waitHandle.WaitOne(30 * 1000);
                }
            });

            //当有序号批量委托时，添加委托返回的序号
            StringBuilder errorMsg = new StringBuilder();
            Reply<BatchEntrustResponse> reply = new Reply<BatchEntrustResponse>();

            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    BatchRequestModel<EntrustResponse> batchModel;
                    lock (BatchEntrustModels) batchModel = this.BatchEntrustModels[list[i]];
                    var entrustReply = batchModel.Reply;

                    // 批量返回单个的返回值是一些的
                    reply.Response.Responses.Add(entrustReply.Response);

                    if (entrustReply.HasError)
                    {
                        reply.Response.FailNum++;
                        errorMsg.AppendLine($"{requests[i].StockCode} {requests[i].EntrustAmount}股 错误：{entrustReply.ErrorInfo}");
                    }
                    else if (string.IsNullOrEmpty(entrustReply.Response.EntrustNo))
                    {
                        reply.Response.FailNum++;
                        errorMsg.AppendLine($"{requests[i].StockCode} {requests[i].EntrustAmount}股 错误：返回数据中委托序号为空");
                    }
                    else
                    {
                        reply.Response.SuccessNum++;
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    reply.Response.FailNum++;
                    errorMsg.AppendLine($"{requests[i].StockCode} {requests[i].EntrustAmount}股 错误：返回数据中委托序号为空");
                }
            }

            if (reply.Response.FailNum > 0)
            {
                errorMsg.Insert(0, $"共{reply.Response.SuccessNum + reply.Response.FailNum}笔交易，其中成功：{reply.Response.SuccessNum}笔，失败：{reply.Response.FailNum}笔");
                reply.SetError(errorMsg.ToString());
            }

            return reply;
        }

        #endregion

        /// <summary>
        /// 批量交易(会尝试以并发的方式批量下单，指令支持取券商支持的最小股数)
        /// </summary>
        /// <param name="requests">委托请求</param>
        public async Task<Reply<BatchWithdrawResponse>> BatchWithdraw(IList<WithdrawRequest> requests)
        {
            // Same pattern as BatchEntrust, but the models go into BatchWithdrawModels, which only
            // the withdraw and error handlers read.
            List<int> list = new List<int>();
            await Task.Run(() =>
            {
                if (requests.Count > 0)
                {
                    AutoResetEvent waitHandle = new AutoResetEvent(false);
                    BatchEvent batchEvent = new BatchEvent { EventHandle = waitHandle, WaitCount = requests.Count };

                    foreach (var request in requests)
                    {
                        BatchRequestModel<WithdrawResponse> model = new BatchRequestModel<WithdrawResponse> { Event = batchEvent };

                        int requestId = TORREBEX.Communication.RequestId.New();
                        list.Add(requestId);
                        // Because withdraw models sit in their own dictionary, only callbacks with
                        // withdraw function ids can complete them.
                        lock (BatchWithdrawModels) BatchWithdrawModels.Add(requestId, model);

                        // Exchange types "H" and "G" use the HK withdraw call; all others use the
                        // normal withdraw.
                        if (request.ExchangeType == "H" || request.ExchangeType == "G")
                        {
                            SecuApiService.HKWithdrawAsync(request, requestId);
                        }
                        else
                        {
                            SecuApiService.WithdrawAsync(request, requestId);
                        }
                    }

                    waitHandle.WaitOne(30 * 1000);
                }
            });

            //当有序号批量委托时，添加委托返回的序号
            StringBuilder errorMsg = new StringBuilder();
            Reply<BatchWithdrawResponse> reply = new Reply<BatchWithdrawResponse>();

            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    BatchRequestModel<WithdrawResponse> batchModel;
                    lock (BatchWithdrawModels) batchModel = this.BatchWithdrawModels[list[i]];
                    // Success here also means a non-empty EntrustNo, which OnBatchWithdrawResponse
                    // copies from the callback.
                    var entrustReply = batchModel.Reply;

                    // 批量返回单个的返回值是一些的
                    reply.Response.Responses.Add(entrustReply.Response);

                    if (entrustReply.HasError)
                    {
                        reply.Response.FailNum++;
                        // Error lines name each order by its main entrust number rather than by
                        // stock code and amount.
                        errorMsg.AppendLine($"{GetMainEntrustNo(requests[i].EntrustNo)} 错误：{entrustReply.ErrorInfo}");
                    }
                    else if (string.IsNullOrEmpty(entrustReply.Response.EntrustNo))
                    {
                        reply.Response.FailNum++;
                        errorMsg.AppendLine($"{GetMainEntrustNo(requests[i].EntrustNo)} 错误：返回数据中委托序号为空");
                    }
                    else
                    {
                        reply.Response.SuccessNum++;
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    reply.Response.FailNum++;
                    errorMsg.AppendLine($"{GetMainEntrustNo(requests[i].EntrustNo)} 错误：返回数据中委托序号为空");
                }
            }

            if (reply.Response.FailNum > 0)
            {
                // For example, 4 withdrawals with 1 failure give "共4笔撤单，其中成功撤单：3笔，失败：1笔", followed
                // by one error line.
                errorMsg.Insert(0, $"共{reply.Response.SuccessNum + reply.Response.FailNum}笔撤单，其中成功撤单：{reply.Response.SuccessNum}笔，失败：{reply.Response.FailNum}笔");
                reply.SetError(errorMsg.ToString());
            }

            return reply;
        }

        /// <summary>
        /// Can run while a batch method is blocked in WaitOne. It fills in the waiting model and
        /// counts down the shared event.
        /// </summary>
        private void OnBatchEntrustResponse(EntrustResponse response, int funcId, int requestId)
        {
            switch (funcId)
            {
                // 委托类功能号（只会收到最后一个结果）
                case 362200:
                case 362202:
                case 362203:
                case 362211:
                case 362213:
                    {
                        BatchRequestModel<EntrustResponse> model;

                        // A request id that is not in the dictionary, such as one from a single
                        // non-batch order, leaves model null and is ignored.
                        lock (BatchEntrustModels) BatchEntrustModels.TryGetValue(requestId, out model);

                        if (model != null)
                        {
                            // The handler writes into the Reply object the model already holds
                            // rather than replacing it, so the batch loop reads these fields from
                            // that same object.
                            var reply = model.Reply;

                            // 记录委托返回的信息
                            reply.Response.EntrustNo = response.EntrustNo;
                            reply.Response.EntrustTime = response.EntrustTime;
                            reply.Response.BatchNo = response.BatchNo;

                            BatchEvent batchEvent = model.Event;

                            // Checking for <= 0 rather than == 0 means any callback that arrives
                            // after the count has reached zero, for example a second callback for
                            // one request id, sets the handle again.
                            if (Interlocked.Decrement(ref batchEvent.WaitCount) <= 0)
                            {
                                batchEvent.EventHandle.Set();
                            }
                        }

                        break;
                    }

                    // 其他的忽略
            }
        }

        /// <summary>
        /// Mirrors OnBatchEntrustResponse for the two withdraw function ids, but records only
        /// EntrustNo.
        /// </summary>
        private void OnBatchWithdrawResponse(WithdrawResponse response, int funcId, int requestId)
        {
            switch (funcId)
            {
                // 撤单的两种类型
                case 362201:
                case 362212:
                    {
                        BatchRequestModel<WithdrawResponse> model;

                        lock (BatchWithdrawModels) BatchWithdrawModels.TryGetValue(requestId, out model);

                        if (model != null)
                        {
                            var reply = model.Reply;

                            // 记录撤单返回的委托序号
                            reply.Response.EntrustNo = response.EntrustNo;

                            BatchEvent batchEvent = model.Event;

                            // Shares the countdown with the error handler, so each withdrawal
                            // counts once, whether it ends in a reply or an error.
                            if (Interlocked.Decrement(ref batchEvent.WaitCount) <= 0)
                            {
                                batchEvent.EventHandle.Set();
                            }
                        }

                        break;
                    }

                    // 其他的忽略
            }
        }


        /// <summary>
        /// Sorts errors by function id into the entrust or withdraw dictionary. Function ids
        /// outside the two lists are ignored, and an error for an unregistered request id changes
        /// nothing.
        /// </summary>
        private void OnBatchErrorResponse(int errorNo, string errorInfo, int funcId, int requestId)
        {
            switch (funcId)
            {
                // 委托类功能号（只会收到最后一个结果）
                case 362200:
                case 362202:
                case 362203:
                case 362211:
                case 362213:
                    {
                        BatchRequestModel<EntrustResponse> model;

                        lock (BatchEntrustModels) BatchEntrustModels.TryGetValue(requestId, out model);

                        if (model != null)
                        {
                            // SetError marks this request's reply as failed with the given number
                            // and text, which the batch loop then reports as the request's error
                            // line.
                            model.Reply.SetError(errorNo, errorInfo);

                            var batchEvent = model.Event;

                            if (Interlocked.Decrement(ref batchEvent.WaitCount) <= 0)
                            {
                                batchEvent.EventHandle.Set();
                            }
                        }

                        break;
                    }

                // 撤单的两种类型
                case 362201:
                case 362212:
                    {
                        BatchRequestModel<WithdrawResponse> model;

                        lock (BatchWithdrawModels) BatchWithdrawModels.TryGetValue(requestId, out model);

                        if (model != null)
                        {
                            // As in the entrust case, an error consumes one count of the batch's
                            // countdown, just as a successful withdraw reply would.
                            model.Reply.SetError(errorNo, errorInfo);

                            var batchEvent = model.Event;

                            if (Interlocked.Decrement(ref batchEvent.WaitCount) <= 0)
                            {
                                batchEvent.EventHandle.Set();
                            }
                        }

                        break;
                    }

                    // 其他的忽略
                }
        }

        /// <summary>
        /// Takes the part before the first '&amp;' as the main entrust number. For example,
        /// "123&amp;4" gives "123", and a value with no '&amp;' is returned whole.
        /// </summary>
        private string GetMainEntrustNo(string val) { return val.Split('&')[0]; }

        #endregion
    }
}
