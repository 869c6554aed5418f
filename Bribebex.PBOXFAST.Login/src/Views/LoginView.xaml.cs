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
            InitializeComponent();
        }

        // A PasswordBox does not bind its password, so the view hands it to the login model.
        private void OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is Models.LoginPanel panel)
            {
                panel.Password = ((System.Windows.Controls.PasswordBox)sender).Password;
            }
        }
    }
}
