/*
 * Code-behind for the deal query view; the constructor only loads its XAML layout through
 * InitializeComponent and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Bribebex.PBOXFAST.Infrastructure.Converters;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Swap.Views
{
    /// <summary>
    /// ReturnSwapAllDealQryView.xaml 的交互逻辑
    /// </summary>
    public partial class ReturnSwapAllDealQryView : UserControl
    {
        public ReturnSwapAllDealQryView()
        {
            InitializeComponent();
        }
    }
}
