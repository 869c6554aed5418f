/*
 * Code-behind for a view whose constructor does nothing beyond loading the paired XAML markup.
 */
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ConvertibleAutoArbitrageT0View.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertibleAutoArbitrageT0View
    {
        public ConvertibleAutoArbitrageT0View()
        {
            InitializeComponent();
        }
    }
}
