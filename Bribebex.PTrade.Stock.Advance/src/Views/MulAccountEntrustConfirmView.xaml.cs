/*
 * A CWindow code-behind whose only work is loading its XAML layout, with warning 1591 for missing
 * XML docs silenced until the restore below.
 */
#pragma warning disable 1591

namespace Bribebex.PTrade.Stock.Advance.Views {
    
    
    /// <summary>
    /// MulAccountEntrustConfirmView
    /// </summary>
    public partial class MulAccountEntrustConfirmView : Bribebex.WPF.Controls.CWindow {

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MulAccountEntrustConfirmView()
        {
            this.InitializeComponent();
        }
    }
}

#pragma warning restore 1591
