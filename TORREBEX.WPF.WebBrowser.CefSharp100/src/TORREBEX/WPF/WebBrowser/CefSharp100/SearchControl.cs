using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// The find bar over the page: a search box with previous, next and close buttons that search the browser's page.
    /// </summary>
    public class SearchControl : UserControl
    {
        private readonly IWebBrowser browser;
        private readonly TextBox txtSearch = new TextBox { MinWidth = 150 };

        public SearchControl(IWebBrowser browser)
        {
            this.browser = browser;
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Top;
            var btnUp = new Button { Content = "▲" };
            var btnDown = new Button { Content = "▼" };
            var btnClose = new Button { Content = "×" };
            btnUp.Click += (s, e) => Find(false);
            btnDown.Click += (s, e) => Find(true);
            btnClose.Click += (s, e) => Visibility = Visibility.Collapsed;
            txtSearch.TextChanged += (s, e) => RefFind();
            txtSearch.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Return)
                    Find(true);
            };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(txtSearch);
            panel.Children.Add(btnUp);
            panel.Children.Add(btnDown);
            panel.Children.Add(btnClose);
            Content = panel;
        }

        /// <summary>Searches again for the box's text; an empty box clears the highlighting.</summary>
        public void RefFind()
        {
            if (string.IsNullOrEmpty(txtSearch.Text))
                browser.StopFinding(true);
            else
                Find(true);
        }

        public void SetFocus() => txtSearch.Focus();

        public void ClearSearchText() => txtSearch.Text = string.Empty;

        private void Find(bool forward) => browser.Find(0, txtSearch.Text, forward, false, false);
    }
}
