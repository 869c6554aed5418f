using Bribebex.WPF.Controls;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : CWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LoginView()
        {
            // The login window has no code-behind logic beyond building its XAML content.
            InitializeComponent();
        }
    }
}
