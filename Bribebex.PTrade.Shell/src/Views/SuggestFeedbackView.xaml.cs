/*
 * Code-behind for a custom window whose only logic is the constructor building its content from
 * the paired markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// SuggestFeedbackView.xaml 的交互逻辑
    /// </summary>
    public partial class SuggestFeedbackView : Bribebex.WPF.Controls.CWindow
    {
        public SuggestFeedbackView()
        {
            InitializeComponent();
        }
    }
}
