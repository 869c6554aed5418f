/*
 * Code-behind for a CWindow whose code only builds its XAML content.
 */
using Bribebex.WPF.Controls;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Login.Views
{
    public partial class AgreementCheckView : CWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AgreementCheckView()
        {
            InitializeComponent();
        }
    }
}
