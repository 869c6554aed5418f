/*
 * Code-behind for a CWindow whose only code is the constructor that builds its XAML-defined
 * content.
 */
using System.Runtime.CompilerServices;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    /// PrivacyAgreementView.xaml 的交互逻辑
    /// </summary>
    public partial class PrivacyAgreementView : CWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrivacyAgreementView()
        {
            InitializeComponent();
        }
    }
}
