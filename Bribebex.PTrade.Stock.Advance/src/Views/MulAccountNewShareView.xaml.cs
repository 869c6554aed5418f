/*
 * A UserControl, not a window, whose constructor only loads its XAML layout while warning 1591 is
 * off.
 */
#pragma warning disable 1591

namespace Bribebex.PTrade.Stock.Advance.Views {
    
    
    /// <summary>
    /// MulAccountNewShareView
    /// </summary>
    public partial class MulAccountNewShareView : System.Windows.Controls.UserControl {

        /// <summary>
        /// NoInlining tells the JIT to keep this constructor as its own call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MulAccountNewShareView()
        {
            this.InitializeComponent();
        }
    }
}

#pragma warning restore 1591
