/*
 * Code-behind for a CWindow laid out in its paired XAML; the constructor just loads that markup.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ConvertibleAutoArbitrageT0ConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertibleAutoArbitrageT0ConfigView : CWindow
    {
        public ConvertibleAutoArbitrageT0ConfigView()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
