using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Community
{
    /// <summary>
    /// 公告窗口：显示一条资讯的标题与正文
    /// </summary>
    public class AnnouncementWnd : Window
    {
        private readonly TextBox _contentBox = new TextBox
        {
            IsReadOnly = true,
            TextWrapping = TextWrapping.Wrap,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        public AnnouncementWnd(string content, string title)
        {
            Width = 600;
            Height = 400;
            Content = _contentBox;
            OpenContent(content, title);
        }

        public void OpenContent(string content, string title)
        {
            Title = title;
            _contentBox.Text = content;
        }
    }
}
