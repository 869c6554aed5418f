using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QUABERIX.Core;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// InfoNewsListControl.xaml 的交互逻辑
    /// </summary>
    public partial class InfoNewsListControl : UserControl
    {
        public InfoNewsListControl()
        {
            InitializeComponent();  
        }     

        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The routed event raised here is the one QuaberixInfoNewsMarquee registers, carrying the
            // item's URL, so listeners for the marquee click also receive clicks from this list.
            RoutedEventArgs args = new RoutedEventArgs(QuaberixInfoNewsMarquee.MouseLeftClickEvent, ((NewsBlock)((TextBlock)sender).DataContext).URL);
            this.RaiseEvent(args);

            // 暂存新闻内容
            string content = ((NewsBlock)((TextBlock)sender).DataContext).Info.Trim();
            // The first five characters of the trimmed text are dropped before logging; text
            // shorter than five characters makes Substring throw.
            content = content.Substring(5, content.Length - 5).Trim();
            KeyValuePair<string, object> par = new KeyValuePair<string, object>("NewsContent", content);
            // Logged under "InfoClicked" with the trimmed remainder as "NewsContent"; this runs
            // after the routed event whether or not a handler marked it handled.
            QuaberixContext.BehaviorAnalysisManager.ReocrdBehavior("InfoClicked", new KeyValuePair<string, object>[] { par });
        }
    }
}
