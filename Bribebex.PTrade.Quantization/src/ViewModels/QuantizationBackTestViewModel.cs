/*
 * Hosts the strategy back-testing view as a plugin and keeps its strategy engine's web session in
 * step with the application's login. The constructor picks the download mode and makes a first
 * attempt to push login cookies into the default engine. OnOpened locates three child controls in
 * the view, applies debug and back-test switches, and subscribes to login and relogin messages. A
 * string parameter from UpdateParam either opens an add-strategy dialog or publishes a detail
 * message for a saved strategy. Cookie syncing reads every cookie out of a CookieContainer and
 * copies it into the engine; isCookieUpdated stops repeats from UpdateCookie, while the message
 * handlers push cookies on every successful login.
 */
using QUABERIX.Component.BackTesting;
using QUABERIX.Core;
using QUABERIX.Engine.BackTesting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// MEF creates a new instance for each import because of NonShared, so each opened view gets
    /// its own flags, controls and event subscriptions.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QuantizationBackTestViewModel", typeof(IPlugin))]
    public class QuantizationBackTestViewModel : Plugin
    {
        #region UI 组件

        /// <summary>
        /// 策略管理器
        /// </summary>
        private QuaberixBacktesting backtestingControl;

        /// <summary>
        /// 策略回测详情
        /// </summary>
        private QuaberixSingleBacktestingDetail detailControl;

        /// <summary>
        /// 对比组件视图
        /// </summary>
        private QuaberixStrategyCompare compareControl;

        /// <summary>
        /// 视图参数
        /// </summary>
        private string viewParam;

        /// <summary>
        /// 是否加载完成
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// Cookie是否已更新
        /// </summary>
        private bool isCookieUpdated = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationBackTestViewModel()
        {
            // Only an explicit true selects Local; every other value of the flag selects Online.
            if (Global.QuantizationContext.IsLocalMode == true)
            {
                DownloadStrategyMode = DownloadStrategyMode.Local;
            }
            else
            {
                DownloadStrategyMode = DownloadStrategyMode.Online;
            }

            // Runs before UpdateCookie, which asks for the default engine; when no engine is
            // available the cookie push is skipped and isCookieUpdated stays false, leaving later
            // calls free to retry.
            StrategyEngineManager.GetAvaliableEngines();
            // First attempt, which can return without effect when back-testing is enabled but its
            // cookie container is still null, or when no cookies exist yet.
            UpdateCookie();
        }

        #endregion

        #region 生命周期

        /// <summary>
        /// 视图已经加载
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // Debug support is the negation of a boolean setting read under the fetched key.
            IsSupportDebug = !SettingService.Read<bool>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(1106));
            // Downloading back tests is offered only when not in local mode, again treating only
            // an explicit true as local.
            IsSupportDownloadBackTest = Global.QuantizationContext.IsLocalMode != true;
            //管理视图
            backtestingControl = VisualTreeOper.FindFirstVisualChild<QuaberixBacktesting>(View, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42538));
            //详情
            detailControl = VisualTreeOper.FindFirstVisualChild<QuaberixSingleBacktestingDetail>(View, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42570));
            //对比
            compareControl = VisualTreeOper.FindFirstVisualChild<QuaberixStrategyCompare>(View, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42626));
            // A parameter stored by UpdateParam before the view opened is applied here, after the
            // three controls have been looked up, since ShowByParam sets the visibility of all
            // three.
            if (viewParam != null)
            {
                ShowByParam();
            }

            if (backtestingControl != null)
            {
                // The configuration button is hidden whenever the management control is found,
                // whatever the client configuration says.
                backtestingControl.DisplayConfigButton = false;
                if (QuantizationStatic.ClientConfig != null)
                {
                    // Only an explicit true from the client configuration turns off back-testing
                    // and debug support on the management control; a null configuration leaves
                    // both as they are.
                    if (QuantizationStatic.ClientConfig.DisableBackTest == true)
                    {
                        backtestingControl.SupportBackTesting = false;
                        StrategyProperty.SetSupportDebug(backtestingControl, false);
                    }
                }
            }

            // Second attempt, covering a login that finished between construction and opening; it
            // returns at once if the constructor already succeeded.
            UpdateCookie();
            if (backtestingControl != null)
            {
                // The download handler is attached each time OnOpened runs on a found management
                // control.
                backtestingControl.StrategyDownloadEvent += OnStrategyDownloaded;
            }

            // When cookies were already pushed, the login subscription is skipped; relogin
            // messages are subscribed to in every case.
            if (!isCookieUpdated)
            {
                //监听量化登录成功事件
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationLoginMessage>>().Subscribe(OnLoginMessage);
            }

            //监听量化重新连接登录成功消息
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Subscribe(OnReLoginMessage);
            // Set last, so UpdateParam only calls ShowByParam directly once the controls have been
            // looked up.
            isLoaded = true;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="param"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void UpdateParam(object param)
        {
            // The parameter is kept even before loading; a non-string value becomes null and is
            // then ignored both here and in OnOpened.
            viewParam = param as string;
            if (viewParam != null && isLoaded)
            {
                ShowByParam();
            }
        }

        /// <summary>
        /// 策略下载后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStrategyDownloaded(object sender, QUABERIX.Component.BackTesting.StrategyDownloadResult e)
        {
            // Both outcomes build a message from a format string with the strategy name first and
            // then either the saved path or the error text.
            var message = "";
            if (e.Success)
            {
                message = string.Format(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42666), e.StrategyName, e.Path);
            }
            else
            {
                message = string.Format(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42720), e.StrategyName, e.ErrorMsg);
            }

            // Shown as an information box whatever the outcome, with a title string fetched by
            // index.
            Bribebex.WPF.Core.MessageBox.Info(message, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(780));
        }

        /// <summary>
        /// 跳转显示
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowByParam()
        {
            // Each jump resets the view to the management control, hiding the detail and compare
            // views.
            backtestingControl.Visibility = Visibility.Visible;
            detailControl.Visibility = Visibility.Collapsed;
            compareControl.Visibility = Visibility.Collapsed;
            // One fixed parameter value means "create a strategy"; any other value is used as a
            // strategy id for lookup.
            if (viewParam == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(30840))
            {
                // Owning the dialog by the window holding this view keeps it modal over that
                // window.
                AddStrategyWindow addWindow = new AddStrategyWindow(string.Empty, StrategyOperateType.Functional);
                addWindow.Owner = System.Windows.Window.GetWindow(View);
                var dialogResult = addWindow.ShowDialog();
                // ShowDialog returns a nullable bool, so a cancelled or closed dialog (false or
                // null) creates nothing.
                if (dialogResult == true)
                {
                    // A default strategy is created and named from the dialog, and the value
                    // returned by SaveStrategy becomes its id, so the published Create message
                    // carries the stored id.
                    var strategy = StrategyEngineManager.GetDefaultManager().CreateDefaultStrategy();
                    strategy.StrategyName = addWindow.StrategyName;
                    strategy.StrategyId = StrategyEngineManager.SaveStrategy(strategy);
                    StrategyMessage strategyMessage = new StrategyMessage(StrategyMessageType.Create, strategy, 1);
                    TORREBEX.WPF.Core.UcfContext.EventAggregator.Publish<StrategyMessage>(strategyMessage, false, null);
                }
            }
            else
            {
                // An id with no saved strategy returns null, and then nothing is published and
                // only the visibility reset remains.
                var strategy = StrategyEngineManager.GetDefaultManager().GetStrategy(viewParam);
                if (strategy != null)
                {
                    StrategyMessage strategyMessage = new StrategyMessage(StrategyMessageType.Detail, strategy, 1);
                    TORREBEX.WPF.Core.UcfContext.EventAggregator.Publish<StrategyMessage>(strategyMessage, false, null);
                }
            }
        }

        /// <summary>
        /// 获取所有Cookie
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Cookie> GetAllCookies(CookieContainer container)
        {
            // Collects cookies from every domain, because the public API of CookieContainer only
            // returns them for a given URI.
            List<Cookie> cookies = new List<Cookie>();
            // Reads a non-public Hashtable field of the container by reflection; each of its
            // values is a per-domain list object.
            Hashtable table = (Hashtable)container.GetType().InvokeMember(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42774),
                       BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
                            null, container, new object[] { });
            // An empty container yields no values, so the method returns an empty list and callers
            // skip the engine update.
            foreach (object pathList in table.Values)
            {
                // Each per-domain object keeps a non-public SortedList whose values are
                // CookieCollections, one per path, also reached by reflection.
                SortedList lstCookieCol = (SortedList)pathList.GetType().InvokeMember(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42804),
                  BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, pathList,
                    new object[] { });
                // All collections are flattened into one list in enumeration order; the same
                // cookie name under different paths appears more than once.
                foreach (CookieCollection colCookies in lstCookieCol.Values)
                    foreach (Cookie c in colCookies)
                        cookies.Add(c);
            }

            return cookies;
        }

        /// <summary>
        /// 更新Cookie
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCookie()
        {
            // After one successful push, later calls from the constructor or OnOpened do nothing;
            // the login handlers do not pass through this guard.
            if (isCookieUpdated)
            {
                return;
            }

            var cookies = new List<Cookie>();
            // With back-testing enabled, the back-test server and cookie container are used;
            // otherwise the real-time server and container are used.
            if (Global.QuantizationContext.IsBTEnable)
            {
                // A missing back-test container ends the call before any config key is written.
                if (Global.QuantizationContext.BTCookieContainer == null)
                {
                    return;
                }

                // Local mode sends the two config keys to separate local query and hub servers,
                // while online mode points both keys at the same server.
                if (Global.QuantizationContext.IsLocalMode == true)
                {
                    QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.LocalQueryServer);
                    QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.LocalHubServer);
                }
                else
                {
                    QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.BTServer);
                    QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.BTServer);
                }

                cookies = GetAllCookies(Global.QuantizationContext.BTCookieContainer);
            }
            else
            {
                if (Global.QuantizationContext.IsLocalMode == true)
                {
                    QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.LocalQueryServer);
                    QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.LocalHubServer);
                }
                else
                {
                    QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.Server);
                    QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.Server);
                }

                cookies = GetAllCookies(Global.QuantizationContext.CookieContainer);
            }

            var engine = StrategyEngineManager.GetDefaultEngine();
            // Both a missing engine and an empty cookie list skip the update and leave the flag
            // false for the next call.
            if (engine != null && cookies.Count > 0)
            {
                try
                {
                    engine.UpdateCookie(cookies);
                    // Set only after the engine accepted the cookies; a thrown exception is logged
                    // and leaves the flag false, so a later call tries again.
                    isCookieUpdated = true;
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42896));
                }
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// Value is held in the base class store keyed by the property expression, like the other
        /// two properties below.
        /// </summary>
        public bool IsSupportDebug
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<bool>(() => IsSupportDebug);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<bool>(() => IsSupportDebug, value);
            }
        }

        /// <summary>
        /// 是否支持下载回测
        /// </summary>
        public bool IsSupportDownloadBackTest
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<bool>(() => IsSupportDownloadBackTest);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<bool>(() => IsSupportDownloadBackTest, value);
            }
        }

        /// <summary>
        /// 下载回测模式
        /// </summary>
        public DownloadStrategyMode DownloadStrategyMode
        {
            // Set once in the constructor from the local-mode flag; nothing else in this class
            // changes it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<DownloadStrategyMode>(() => DownloadStrategyMode);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<DownloadStrategyMode>(() => DownloadStrategyMode, value);
            }
        }
        #endregion

        #region 监听事件

        /// <summary>
        /// 处理量化登录事件
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLoginMessage(QuantizationLoginMessage msg)
        {
            // Only a successful back-test login is handled. This handler never sets
            // isCookieUpdated, and engine errors are logged.
            if (msg.IsLogin)
            {
                //回测登陆成功
                if (msg.IsBackTest)
                {
                    // Same server choice as the back-test branch of UpdateCookie, but applied
                    // whatever IsBTEnable says.
                    if (Global.QuantizationContext.IsLocalMode == true)
                    {
                        QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.LocalQueryServer);
                        QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.LocalHubServer);
                    }
                    else
                    {
                        QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.BTServer);
                        QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.BTServer);
                    }

                    // The back-test container is always used here, even when back-testing is
                    // disabled.
                    List<Cookie> cookections = GetAllCookies(Global.QuantizationContext.BTCookieContainer);
                    var engine = StrategyEngineManager.GetDefaultEngine();
                    if (engine != null && cookections.Count > 0)
                    {
                        try
                        {
                            engine.UpdateCookie(cookections);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogException(ex, "Engine cookie update failed after back-test login.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 处理量化重新登录事件: 修复量化端重启或重登后回测cookie失效的问题;
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReLoginMessage(QuantizationReLoginMessage msg)
        {
            // All handling is queued onto the UI thread through Execute.OnUIThread, so config
            // writes and the engine update run there.
            Execute.OnUIThread(() =>
            {
                // A successful back-test relogin refreshes the back-test server and cookies,
                // repeating the OnLoginMessage steps.
                if (msg.IsBackTest && msg.IsSucceed)
                {
                    //回测成功
                    if (Global.QuantizationContext.IsLocalMode == true)
                    {
                        QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.LocalQueryServer);
                        QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.LocalHubServer);
                    }
                    else
                    {
                        QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.BTServer);
                        QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.BTServer);
                    }

                    var cookections = GetAllCookies(Global.QuantizationContext.BTCookieContainer);
                    var engine = StrategyEngineManager.GetDefaultEngine();
                    if (engine != null && cookections.Count > 0)
                    {
                        try
                        {
                            engine.UpdateCookie(cookections);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogException(ex, "Engine cookie update failed after back-test relogin.");
                        }
                    }
                }
                else if (!msg.IsBackTest && msg.IsSucceed)
                {
                    // A successful real-time relogin only matters while back-testing is disabled,
                    // because otherwise the engine runs on back-test cookies.
                    if (!Global.QuantizationContext.IsBTEnable)
                    {
                        //回测关闭时, 实时成功
                        if (Global.QuantizationContext.IsLocalMode == true)
                        {
                            QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.LocalQueryServer);
                            QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.LocalHubServer);
                        }
                        else
                        {
                            QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42820), Global.QuantizationContext.Server);
                            QuaberixContext.SetConfig(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(42854), Global.QuantizationContext.Server);
                        }

                        // Uses the real-time container, matching the non-back-test branch of
                        // UpdateCookie; isCookieUpdated is not touched on any relogin path.
                        var cookections = GetAllCookies(Global.QuantizationContext.CookieContainer);
                        var engine = StrategyEngineManager.GetDefaultEngine();
                        if (engine != null && cookections.Count > 0)
                        {
                            try
                            {
                                engine.UpdateCookie(cookections);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.LogException(ex, "Engine cookie update failed after real-time relogin.");
                            }
                        }
                    }
                }
            });
        }

        #endregion
    }
}
