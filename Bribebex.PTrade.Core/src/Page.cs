/*
 * Base page model with settable URL, title, cookies and visibility, plus virtual editor hooks for
 * subclasses; the defaults do nothing, and IsReady reports true.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Media;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class Page : Screen, IPage
    {
        public string Url { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Defaults to a transparent brush, so an unset page shows whatever lies behind it.
        /// </summary>
        public Brush BrowserBackground { get; set; } = Brushes.Transparent;

        public bool IsVisible { get; set; }

        public CookieCollection Cookies { get; set; }

        /// <summary>
        /// 编辑器是否已经加载
        /// </summary>
        /// <returns></returns>
        public virtual bool IsReady()
        {
            // A base page has nothing to load, so it always counts as ready.
            return true;
        }

        /// <summary>
        /// 编辑器重置
        /// </summary>
        public virtual void Reset()
        {
        }

        public virtual void Backspace()
        {
        }

        /// <summary>
        /// 显示搜索控制
        /// </summary>
        public virtual void ShowSearchControl()
        {
        }

        public virtual void Dispose()
        {

        }

        /// <summary>
        /// 链接地址更新处理
        /// </summary>
        public Func<string, string> Redirect
        {
            // Stays null until assigned, so callers must check it before invoking.
            get;
            set;
        }
    }
}
