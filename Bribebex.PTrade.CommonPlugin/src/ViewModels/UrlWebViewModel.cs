/*
 * Holds the pages of a multi-page browser window and tracks which page is current. AddPage gets a
 * page object from the IoC container, sets its address, title and white background, appends it and
 * selects it. Closing the window clears the page list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Media;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.CommonPlugin.ViewModels
{
    /// <summary>
    /// URL网页预览插件
    /// </summary>
    [Export("UrlWebViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UrlWebViewModel : Plugin
    {
        /// <summary>
        /// 初始化<see cref="UrlWebViewModel"/> 实例
        /// </summary>
        public UrlWebViewModel()
        {
            PageList = new ObservableCollection<IPage>();
        }

        /// <summary>
        /// 获取或设置多页的链表
        /// </summary>
        public ObservableCollection<IPage> PageList
        {
            get { return GetValue(() => PageList); }
            set { SetValue(() => PageList, value); }
        }

        /// <summary>
        /// 获取或设置当前页
        /// </summary>
        public IPage CurrPage
        {
            get { return GetValue(() => CurrPage); }
            set { SetValue(() => CurrPage, value); }
        }

        /// <summary>
        ///关闭视图时释放相关资源
        /// </summary>
        public override void OnClosed()
        {
            // Drops the pages before the base close logic runs.
            PageList.Clear();
            base.OnClosed();
        }

        /// <summary>
        /// 添加新页面
        /// </summary>
        /// <param name="url">链接地址</param>
        /// <param name="title">标题</param>
        public void AddPage(string url, string title)
        {
            // The page comes from the container; no check for an existing page with the same URL,
            // so opening one link twice adds two pages.
            IPage page = IoC.Get<IPage>();
            page.Url = url;
            page.Title = title;
            page.BrowserBackground = Brushes.White;
            PageList.Add(page);
            // Set after the add, so the new page is already in PageList when it becomes the
            // current page.
            CurrPage = page;
        }
    }
}
