/*
 * Window based on CWindow that the user can drag by pressing the left mouse button anywhere except
 * on a TextBox.
 */
using System.Windows.Input;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    ///     XNNewLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class XNNewLoginView : CWindow
    {
        #region Constructors and Destructors

        public XNNewLoginView()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void XNNewLoginView_OnMouseDown(object sender, MouseButtonEventArgs e)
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
