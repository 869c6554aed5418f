/*
 * Code-behind for a view derived from CWindow, with its content in XAML; the constructor only
 * loads that markup.
 */
using TORREBEX.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// TimeMomentBlacklistSetView.xaml 的交互逻辑
    /// </summary>
    public partial class TimeMomentBlacklistSetView : Bribebex.WPF.Controls.CWindow
    {
        public TimeMomentBlacklistSetView()
        {
            // Named elements from the markup stay null until this call returns.
            InitializeComponent();
        }
    }
}
