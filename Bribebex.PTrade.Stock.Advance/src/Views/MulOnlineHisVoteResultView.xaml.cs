/*
 * Code-behind for the MulOnlineHisVoteResultView user control; its content is declared in XAML and
 * loaded on construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulOnlineHisVoteResult.xaml 的交互逻辑
    /// </summary>
    public partial class MulOnlineHisVoteResultView : UserControl
    {
        /// <summary>
        /// A public parameterless constructor lets XAML create this control.
        /// </summary>
        public MulOnlineHisVoteResultView()
        {
            // Loads the XAML content.
            InitializeComponent();
        }
    }
}
