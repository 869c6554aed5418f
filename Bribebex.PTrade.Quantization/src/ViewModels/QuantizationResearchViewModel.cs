/*
 * Hosts a web research page for the quantization plugin and polls it until the page reports it is
 * ready. OnOpened points the page at the server's autosetting address, copies the login cookies
 * into it, arms the readiness timer, and sets up the upload timer, the polling hotkey and the
 * event subscriptions; OnClosed undoes each of these. The readiness timer is one-shot and is
 * re-armed from its UI-thread callback: 1 second between failed checks, and 10 seconds after a
 * reload. Re-login messages refresh the server and cookies, and environment-restart messages
 * restart the polling. `_checkCount` is shared by the callback and OnReEnv.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Helper;
using Bribebex.WPF.Core;
using System.Reflection;
using System.Net;
using System.Threading;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 研究策略
    /// </summary>
    [Export("QuantizationResearchViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationResearchViewModel : QuantizationPlugin
    {

        /// <summary>
        /// Created disabled in OnOpened; each tick re-arms it through ChangeTimer, and it stays
        /// idle once the page reports ready.
        /// </summary>
        private Timer timer;
        
        #region command
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return new DelegateCommand(Reload); }
        }
        public ICommand UpLoadCommand
        {
            get { return new DelegateCommand(OpenUpLoadOption); }
        }
        #endregion



        #region property

        public bool IsReady
        {
            get { return GetValue(() => IsReady); }
            set { SetValue(() => IsReady, value); }
        }

        //是否显示上传按钮
        public bool IsShowUpLoad
        {
            get { return GetValue(() => IsShowUpLoad); }
            set { SetValue(() => IsShowUpLoad, value); }
        }


        #region 显示Html数据

        public string EnvState
        {
            get { return GetValue(() => EnvState); }
            set { SetValue(() => EnvState, value); }
        }

        #endregion
        #endregion


        #region method
        /// <summary>
        /// Interval read from the QuantizationUploadTime setting and passed to the polling upload
        /// timer.
        /// </summary>
        int uploadTime = 0;
        /// <summary>
        /// 重写父类OnOpened方法
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            RegShortCut();

            // Page must be resolved first, because the URL and cookie steps below and the timer's
            // Page.IsReady() check all use it.
            Page = IoC.Get<IPage>("CBTP2PageControl");
            // With a server, readiness is unknown until the page loads, so IsReady starts false;
            // without one there is nothing to wait for and it is set true at once.
            if (Server != null)
            {

                IsReady = false;
                EnvState = "研究环境准备中...";
                // The session id sent to the page is QuantizationStatic.UserName.
                Page.Url = string.Format("{0}/VolCare/QTP2/autosetting.aspx?vcsessionID={1}&frompage=xc", Server, QuantizationStatic.UserName);
                RefeshCookies();
            }
            else
            {
                IsReady = true;
            }
            if (timer == null)
            {
                // Due time -1 (Timeout.Infinite) creates the timer disabled; period -1 makes every
                // arming fire only once, so the callback must re-arm it.
                timer = new Timer(TooolBarEnable, null, -1, -1);
                // A due time of 0 runs the first readiness check right away.
                ChangeTimer(0);
            }
            var UploadConfig = Global.SystemConfig.GetItem("QuantizationUploadTime");
            // A missing item or the value "0" hides the upload button; any other value is parsed
            // as the interval in use.
            if (UploadConfig != null && UploadConfig.Value != "0")
            {
                uploadTime = int.Parse(UploadConfig.Value);
                IsShowUpLoad = true;
                QuantizationStatic.Polling.StartUpUpLoadTimer(uploadTime);
            }
            else
            {
                IsShowUpLoad = false;
            }
            // These subscriptions are made on every open and are removed in OnClosed.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Subscribe(OnReLogin);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReEnvMessage>>().Subscribe(OnReEnv);

        }
        /// <summary>
        /// 重写父类OnClosed方法
        /// </summary>
        public override void OnClosed()
        {
            // User config is saved before the hotkey, the timer and the subscriptions are torn
            // down.
            QuantizationStatic.UserConfigSave();
            UnRegShortCut();
            if (timer != null)
            {
                timer.Dispose();
                // Cleared so that the null check in the next OnOpened builds a fresh timer.
                timer = null;
            }
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Unsubscribe(OnReLogin);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReEnvMessage>>().Unsubscribe(OnReEnv);
            base.OnClosed();
        }

        #region 快捷键

        /// <summary>
        /// 注册快捷键
        /// </summary>
        private void RegShortCut()
        {

            var sc = ShortcutService.ShortcutRead("Polling");
            // The hotkey is registered only when the "Polling" shortcut has a non-empty key
            // string.
            if (sc != null && !string.IsNullOrEmpty(sc.Value))
            {
                HotKeyHelper.ReqisterHotKeyByKeyStr(sc.Value, sc.Key);
                HotKeyHelper.OnHotKey += HotKeyHelper_OnHotKey;
            }
        }

        /// <summary>
        /// 取消注册快捷键
        /// </summary>
        private void UnRegShortCut()
        {
            // The handler is detached whether or not a shortcut was registered; the registration
            // itself is disposed only when the same configuration check passes.
            HotKeyHelper.OnHotKey -= HotKeyHelper_OnHotKey;

            var sc = ShortcutService.ShortcutRead("Polling");
            if (sc != null && !string.IsNullOrEmpty(sc.Value))
            {
                HotKeyHelper.Dispose(sc.Key);
            }
        }

        /// <summary>
        /// 快捷键事件
        /// </summary>
        /// <param name="key"></param>
        private void HotKeyHelper_OnHotKey(string key)
        {
            // Only the "Polling" key is acted on; other keys are ignored.
            if (key == "Polling")
            {
                QuantizationStatic.Polling.FixedTimeAdd();
            }
        }

        #endregion

        /// <summary>
        /// 更改定时器周期
        /// </summary>
        /// <param name="time"></param>
        private void ChangeTimer(int time = 1000)
        {

            // Does nothing before OnOpened or after OnClosed, when the timer is null; the default
            // is 1000 ms between checks.
            if (timer != null)
            {
                timer.Change(time, -1);
            }
        }

        /// <summary>
        /// 定时器回调
        /// </summary>
        /// <param name="sender"></param>
        private void TooolBarEnable(object sender)
        {

            // 改为UI线程显示
            Execute.OnUIThread(() => TooolBarEnable());
        }

        /// <summary>
        /// 刷新页面
        /// </summary>
        private void Reload()
        {
            // Without a server, only Page.Reset() runs, and the URL and cookies stay as they were.
            if (Server != null)
            {
                Page.Url = string.Format("{0}/VolCare/QTP2/autosetting.aspx?vcsessionID={1}&frompage=xc", Server, QuantizationStatic.UserName);
                RefeshCookies();
            }
            Page.Reset();
            
        }

        private void OpenUpLoadOption()
        {

            // The `as` cast yields null if the resolved plugin is not this type.
            var viewModel = IoC.Get<IPlugin>("ResearchStrategyUpLoadSettingViewModel")  as ResearchStrategyUpLoadSettingViewModel;
            WindowManager.ShowDialog(viewModel);
        }


        #region 微端Cookie获取

        /// <summary>
        /// Copies every cookie in the quantization context's CookieContainer into Page.Cookies,
        /// reading the container's private per-domain table by reflection because CookieContainer
        /// offers no public list of all its domains.
        /// </summary>
        private void RefeshCookies()
        {
            try
            {
                var container = new List<Cookie>();
                var browserCookies = Global.QuantizationContext.CookieContainer;
                Hashtable table = (Hashtable)browserCookies.GetType().InvokeMember("m_domainTable",
                        BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, browserCookies, new object[] { });
                // Page.Cookies is replaced before the loop, so cookies from an earlier refresh are
                // dropped.
                Page.Cookies = new CookieCollection();
                foreach (var key in table.Keys)
                {
                    // Each table value is a per-domain entry whose Values property yields that
                    // domain's CookieCollections.
                    object cookie = table[key];
                    foreach (CookieCollection cookieCollection in (System.Collections.ICollection)
              cookie.GetType().GetProperty("Values").GetGetMethod().Invoke(cookie, null))
                    {
                        foreach (Cookie c in cookieCollection)
                        {
                            // Forcing the path to "/" makes each cookie match every path on its
                            // domain.
                            c.Path = "/";
                            container.Add(c);
                        }
                        Page.Cookies.Add(cookieCollection);
                    }
                }
            }
            catch
            {
                // On any failure in the reflection path, only the cookies the container returns
                // for the Server URI are used.
                Page.Cookies = Global.QuantizationContext.CookieContainer.GetCookies(new Uri(Server));
            }
        }


        #endregion
        #region 接受重载
        private void OnReLogin(QuantizationReLoginMessage message)
        {
            // Only a successful non-backtest re-login replaces Server and reloads the page with
            // fresh cookies.
            if (!message.IsBackTest && message.IsSucceed)
            {
                Server = Global.QuantizationContext.Server;
                RefeshCookies();
                Page.Reset();
            }
        }

        private void OnReEnv(QuantizationReEnvMessage message)
        {
            IsReady = false;
            EnvState = "研究环境准备中...";
            // Setting the count to 9 (CheckCount - 1) means one more failed check triggers a
            // reload. The tick comes 10 s later; if the page is still not ready, the count reaches
            // 10, so the page reloads again and waits another 10 s.
            _checkCount = CheckCount - 1;
            Reload();
            ChangeTimer(10000);
        }

        private void TooolBarEnable()
        {
            // Returning without re-arming stops polling until OnReEnv arms the timer again.
            if (Page.IsReady())
            {
                IsReady = true;
                return;
            }

            _checkCount++;
            // Example: after 10 failed checks one second apart, the page is reloaded, the count
            // resets to 0, and the next check waits 10 s.
            if (_checkCount >= CheckCount)
            {
                Reload();
                _checkCount = 0;
                ChangeTimer(10000);
            }
            else
            {
                ChangeTimer();
            }
        }
        #endregion
        #endregion


        #region field
        /// <summary>
        /// Number of failed readiness checks before the page is reloaded.
        /// </summary>
        private const int CheckCount = 10;
        private int _checkCount;
        #endregion

    }
}
