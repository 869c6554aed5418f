/*
 * Window based on CWindow that the user can drag by pressing the left mouse button anywhere except
 * on a TextBox.
 */
using System.Windows.Input;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    ///     TFNewLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class TFNewLoginView : CWindow
    {
        #region Constructors and Destructors

        public TFNewLoginView()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void TFNewLoginView_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The test compares the type name of e.Source, so a TextBox keeps its own mouse
            // handling; DragMove is called only while the left button is down, which it requires.
            if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name != "TextBox")
            {
                DragMove();
            }
        }

        #endregion
    }
}
