/*
 * Code-behind for the strategy parameters user control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 策略参数
    /// </summary>
    public partial class KSAIV1TradeParamsView : UserControl
    {
        public KSAIV1TradeParamsView()
        {
            InitializeComponent();
        }
    }
}
