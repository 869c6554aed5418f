using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using QUABERIX.Common.Models;
using QUABERIX.Component.Community.Common;
using QUABERIX.Core;

namespace QUABERIX.Component.Community
{
    public class QuaberixCommunityNewsRefreshedEventArgs : EventArgs
    {
        public List<News> NewsList { get; set; }
    }

    /// <summary>
    /// 资讯推送栏：列出收到的资讯，点击一条时以该资讯为源引发 MouseLeftClick。资讯取自资讯适配器的快讯：
    /// 显示时以 HistoryNewsLoaded 给出已有的，此后每分钟以 NewsPublished 给出新到的（旧的在前）
    /// </summary>
    public class QuaberixCommunityNewsPush : ItemsControl
    {
        public static readonly RoutedEvent MouseLeftClickEvent = EventManager.RegisterRoutedEvent(
            "MouseLeftClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QuaberixCommunityNewsPush));

        public event RoutedEventHandler MouseLeftClick
        {
            add { AddHandler(MouseLeftClickEvent, value); }
            remove { RemoveHandler(MouseLeftClickEvent, value); }
        }

        /// <summary>新资讯发布</summary>
        public event EventHandler<QuaberixCommunityNewsRefreshedEventArgs> NewsPublished;

        /// <summary>历史资讯载入</summary>
        public event EventHandler<QuaberixCommunityNewsRefreshedEventArgs> HistoryNewsLoaded;

        private readonly HashSet<string> _listed = new HashSet<string>();
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };

        public QuaberixCommunityNewsPush()
        {
            Loaded += async (s, e) => { HistoryNewsLoaded?.Invoke(this, await ReadNews()); _timer.Start(); };
            _timer.Tick += async (s, e) => NewsPublished?.Invoke(this, await ReadNews());
        }

        /// <summary>资讯适配器快讯中尚未列出的各条，标题与链接</summary>
        private async Task<QuaberixCommunityNewsRefreshedEventArgs> ReadNews()
        {
            var adapter = QuaberixContext.InformationAdapter;
            var list = adapter == null ? null : await Task.Run(() => adapter.GetMarqueeList(50));
            var news = (list?.Data ?? new List<IMarqueeItem>()).Where(i => _listed.Add(i.PublishDate + i.Title + i.Url)).Reverse()
                .Select(i => new News { Title = i.Title, Content = i.Url }).ToList();
            return new QuaberixCommunityNewsRefreshedEventArgs { NewsList = news };
        }

        public void AddNewsList(List<News> newsList)
        {
            if (newsList == null) return;
            foreach (var news in newsList)
            {
                Items.Add(news);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var element = e.OriginalSource as FrameworkElement;
            var news = element == null ? null : element.DataContext as News;
            if (news != null)
            {
                RaiseEvent(new RoutedEventArgs(MouseLeftClickEvent, news));
            }
        }
    }
}
