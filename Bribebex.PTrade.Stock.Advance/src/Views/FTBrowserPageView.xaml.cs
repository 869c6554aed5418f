/*
 * Code-behind giving the FTBrowserPageView UserControl only a constructor that loads its XAML
 * layout.
 */
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// FTBrowserPageView.xaml 的交互逻辑
    /// </summary>
    public partial class FTBrowserPageView : UserControl
    {
        public FTBrowserPageView()
        {
            InitializeComponent();
        }
    }
}
