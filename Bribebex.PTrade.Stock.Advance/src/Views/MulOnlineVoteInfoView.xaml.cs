/*
 * Code-behind for a user control whose layout and bindings come entirely from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulOnlineVoteInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class MulOnlineVoteInfoView : UserControl
    {
        public MulOnlineVoteInfoView()
        {
            // Loads the XAML-defined content, so named elements are unavailable until this call
            // returns.
            InitializeComponent();
        }
    }
}
