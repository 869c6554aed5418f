/*
 * Code-behind for a CWindow that adds no logic beyond loading its XAML content in the constructor.
 */
using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// AIToolNoticeView.xaml 的交互逻辑
    /// </summary>
    public partial class AIToolNoticeView : CWindow
    {
        public AIToolNoticeView()
        {
            InitializeComponent();
        }
    }
}
