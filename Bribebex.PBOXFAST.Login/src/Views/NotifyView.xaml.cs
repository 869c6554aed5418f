/*
 * Code-behind for a plain WPF Window that only builds its XAML content and merges no login theme
 * in code.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    /// NotifyView.xaml 的交互逻辑
    /// </summary>
    public partial class NotifyView : Window
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotifyView()
        {
            InitializeComponent();
        }
    }
}
