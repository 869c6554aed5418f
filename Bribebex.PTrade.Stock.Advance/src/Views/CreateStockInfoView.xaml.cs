/*
 * View code-behind; constructing it builds the element tree declared in its XAML.
 */
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// CreateStockInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateStockInfoView
    {
        public CreateStockInfoView()
        {
            InitializeComponent();
        }
    }
}
