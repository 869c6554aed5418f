namespace Bribebex.PTrade.Shell.Views
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.WPF.Controls;

    /// <summary>
    /// MessagePromptView.xaml 的交互逻辑
    /// </summary>
    public partial class MessagePromptView : CWindow
    {
        #region Fields

        private bool CanBoundsMove;

        private Rect m_oldBounds;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the MessagePromptView class.
        /// </summary>
        public MessagePromptView()
        {
            this.InitializeComponent();
            // Read once at construction. When false, this window neither drags nor saves its
            // bounds, so it keeps its fixed position.
            this.CanBoundsMove = SettingService.Read<bool>("Can_MessagePropmt_Bounds_Move");
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Handles the left mouse button press on the window and drags the window when moving is allowed.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> that contains the event data.</param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.CanBoundsMove)
            {
                return;
            }

            // Runs the base left-button handling before the drag check, so the base behaviour
            // still happens when a drag follows.
            base.OnMouseLeftButtonDown(e);
            Point p = e.GetPosition(this);
            // Drags only for presses inside the client area. The X check excludes ActualWidth,
            // while the Y check includes ActualHeight.
            bool x = (e.LeftButton == MouseButtonState.Pressed) && p.X >= 0 && p.X < this.ActualWidth && p.Y >= 0 && p.Y <= this.ActualHeight;
            if (x)
            {
                // DragMove returns only after the button is released, so the bounds read next are
                // where the window was finally dropped.
                this.DragMove();
                this.m_oldBounds = this.RestoreBounds;
            }
        }

        /// <summary>
        ///     Handles the <see cref="E:System.Windows.Window.Closing"/> event and saves the window bounds.
        /// </summary>
        /// <param name="e">
        ///     A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.
        /// </param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!this.CanBoundsMove)
            {
                return;
            }

            try
            {
                var bound = this.m_oldBounds.ToString();
                // When the last recorded bounds are all NaN or were never recorded, the value saved
                // earlier is kept, if there is one, rather than being overwritten.
                if (this.m_oldBounds.ToString() == "NaN,NaN,NaN,NaN" || this.m_oldBounds == default(Rect))
                {
                    var bounds = SettingService.Read<string>("MessagePropmt_Bounds");
                    if (!string.IsNullOrEmpty(bounds))
                    {
                        bound = bounds;
                    }
                }

                SettingService.Save("MessagePropmt_Bounds", bound);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
                // Empty is stored so a later close sees no usable saved bounds, since the check
                // above treats empty as absent.
                SettingService.Save("MessagePropmt_Bounds", string.Empty);
            }
        }

        #endregion
    }
}
