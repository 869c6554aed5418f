/*
 * Code-behind whose sole job is to build the control from its XAML through InitializeComponent in
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// AlphaTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class AlphaTradeView : UserControl
    {
        public AlphaTradeView()
        {
            InitializeComponent();
        }
    }
}
