/*
 * Shows an information page in an embedded browser window and keeps the window's colors in step
 * with the application theme. The url/title constructor subscribes the window to the event
 * aggregator and hooks Loaded. Loaded applies the theme brushes and then opens the page from a
 * worker thread, and OpenPage moves back to the dispatcher before touching the browser. A
 * ThemeChangedMessage refreshes the brushes, rewrites the last query parameter of the stored URL
 * as the skin, and either resets the start URL or tells the live page to switch theme. Dispose
 * undoes the subscription and the Loaded hook, then disposes the browser.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;
using QUABERIX.Common.ThemesManager.Common;
using QUABERIX.Common.Models;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// InformationDetailWnd.xaml 的交互逻辑
    /// </summary>
    public partial class InformationDetailWnd : HsWindow, IDisposable, IHandle<ThemeChangedMessage>
    {
        #region DependencyProperty
        public static readonly DependencyProperty TitleBackgroundProperty = DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(InformationDetailWnd), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x2c, 0x2c, 0x30))));

        [System.ComponentModel.Description("标题背景色")]
        public SolidColorBrush TitleBackground
        {
            get { return (SolidColorBrush)GetValue(TitleBackgroundProperty); }
            set { SetValue(TitleBackgroundProperty, value); }
        }
        #endregion

        private string _url;
        private string _title;

        /// <summary>
        /// Used alone, this constructor neither subscribes to theme messages nor hooks Loaded, so
        /// no page is opened and _url stays null.
        /// </summary>
        public InformationDetailWnd()
        {
            InitializeComponent();
        }

        public InformationDetailWnd(string url, string title)
        {
            InitializeComponent();
            UcfContext.EventAggregator.Subscribe(this);
            _url = url;
            _title = title;
            this.Loaded += InformationDetailWnd_Loaded;
        }

        private void UpdateThemeResource()
        {
            // A missing background resource leaves TitleBackground at its current value, the dark
            // gray metadata default at first. The border and text brushes instead fall back to
            // white and light gray.
            var bgBrush = Application.Current.TryFindResource("BrushAppBackground") as SolidColorBrush;
            if (bgBrush != null)
            {
                TitleBackground = bgBrush;
            }

            var brtBrush = Application.Current.TryFindResource("BrushAppBorder") as SolidColorBrush;
            if (brtBrush != null)
                Background = brtBrush;
            else
                Background = Brushes.White;

            var buBrush = Application.Current.TryFindResource("BrushTextPrimaryActive") as SolidColorBrush;
            if (buBrush != null)
                Foreground = buBrush;
            else
                Foreground = new SolidColorBrush(Color.FromRgb(0xe1, 0xe1, 0xe1));
        }

        void InformationDetailWnd_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateThemeResource();
            // The worker thread's OpenPage call finds it has no UI access and re-posts itself with
            // BeginInvoke, so the browser is only ever touched on the UI thread.
            var thrd = new Thread(() => { OpenPage(_url, _title); });
            thrd.Start();
        }

        public void OpenPage(string url, string title)
        {
            if (string.IsNullOrEmpty(url))
                return;

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => { OpenPage(url, title); }));
                return;
            }

            this.Title = title;
            // Until the browser control has created its Browser, the address goes in as StartUrl;
            // after that, navigation goes through Browser.Address.
            if (webBrowser.Browser == null)
            {
                webBrowser.StartUrl = url;
            }
            else
            {
                webBrowser.Browser.Address = url;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Reverses the constructor's Loaded hook and aggregator subscription before the
            // browser control is released.
            this.Loaded -= InformationDetailWnd_Loaded;
            UcfContext.EventAggregator.Unsubscribe(this);
            webBrowser?.Dispose();            
        }       
        /// <summary>
        /// 消息处理
        /// </summary>
        public void MsgHandle(ThemeChangedMessage value, string srcHandleID = null)
        {
            UpdateThemeResource();
            // Only the exact skin name "skin_black" maps to "Black"; every other name maps to
            // "White".
            string skin = ThemeManager.Instance.CurrentSkin == "skin_black" ? "Black" : "White";

            // Example: with _url "a?x=1&skin=White" and skin "Black", ch is "skin=White" and
            // Replace yields "a?x=1&skin=Black". Replace swaps every occurrence of ch, and a URL
            // without '&' is left unchanged.
            var index = _url.LastIndexOf("&");
            if (-1 != index)
            {
                var ch = _url.Substring(index + 1);
                _url = _url.Replace(ch, "skin=" + skin);
            }


            // A browser that is not yet initialized still reads StartUrl, so the rewritten URL
            // carries the new skin. A live page is told through its changeTheme script instead,
            // without reloading.
            if (webBrowser.Browser == null || !webBrowser.Browser.IsBrowserInitialized)
            {
                webBrowser.StartUrl = _url;
            }
            else
            {
                webBrowser.Browser?.ExecuteJavaScriptAsync($"changeTheme(\"{skin}\")");
            }
        }            
    }
}
