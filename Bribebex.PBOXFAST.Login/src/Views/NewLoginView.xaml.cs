/*
 * Code-behind for a CWindow login view that starts a window drag on a left-button press. A press
 * whose source is exactly of type Border is left alone.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    /// NewLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class NewLoginView : CWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NewLoginView()
        {
            InitializeComponent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The check uses the exact type name, so controls derived from Border still start
                // a drag.
                if (e.Source.GetType().Name != "Border")
                {
                    // DragMove throws if the left button is not pressed, so it stays inside the
                    // pressed check.
                    this.DragMove();
                }
            }
        }
    }
}
