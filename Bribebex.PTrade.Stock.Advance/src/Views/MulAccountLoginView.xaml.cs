/*
 * A CWindow code-behind that only loads its XAML layout, with warning 1591 turned off for the
 * whole file.
 */
#pragma warning disable 1591

namespace Bribebex.PTrade.Stock.Advance.Views {
    
    
    /// <summary>
    /// MulAccountLoginView
    /// </summary>
    public partial class MulAccountLoginView : Bribebex.WPF.Controls.CWindow {

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MulAccountLoginView()
        {
            // InitializeComponent builds the named elements declared in the markup.
            this.InitializeComponent();
        }
    }
}

#pragma warning restore 1591
