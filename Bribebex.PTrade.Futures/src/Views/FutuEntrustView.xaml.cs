/*
 * Code-behind with no logic; its constructor only builds the elements its XAML declares.
 */
namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// FutuEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class FutuEntrustView
    {
        public FutuEntrustView()
        {
            InitializeComponent();
        }
    }
}
