using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUABERIX.Component.Community.Common;

namespace QUABERIX.Component.Community
{
    public class QuaberixCommunityNewsRefreshedEventArgs : EventArgs
    {
        public List<News> NewsList { get; set; }
    }

    /// <summary>
    /// 资讯推送栏：列出收到的资讯，点击一条时以该资讯为源引发 MouseLeftClick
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
