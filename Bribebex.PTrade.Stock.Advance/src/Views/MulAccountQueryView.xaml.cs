/*
 * View code-behind; creating an instance builds the controls described by its XAML.
 */
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulAccountQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class MulAccountQueryView
    {
        public MulAccountQueryView()
        {
            InitializeComponent();
        }
    }
}
