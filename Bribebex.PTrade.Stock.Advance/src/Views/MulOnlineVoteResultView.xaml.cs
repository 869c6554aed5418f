/*
 * Code-behind for a user control whose content is defined wholly in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using DevExpress.Xpf.Core;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulOnlineVoteResultView.xaml 的交互逻辑
    /// </summary>
    public partial class MulOnlineVoteResultView : UserControl
    {
        public MulOnlineVoteResultView()
        {
            // Creates the elements declared in the markup, and nothing else runs at construction.
            InitializeComponent();
        }
    }
}
