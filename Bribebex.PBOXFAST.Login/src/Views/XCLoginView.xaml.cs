/*
 * Window based on CWindow whose constructor only loads its XAML content through
 * InitializeComponent.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    ///     XCLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class XCLoginView : CWindow
    {
        public XCLoginView()
        {
            InitializeComponent();
        }
    }
}
