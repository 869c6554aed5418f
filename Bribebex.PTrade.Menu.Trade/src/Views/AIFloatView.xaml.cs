/*
 * Floating window for the AI float plugin: it takes the shared view model from IoC, turns
 * left-button presses into either a drag or a click, and reappears when the main window is
 * minimized. A press captures the mouse. Movement past a small radius starts DragMove, and a
 * release without a drag calls the view model's OnClick to toggle the AI page.
 */
using System;
using System.Windows;

using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Menu.Trade.ViewModels;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Menu.Trade.Views
{
    /// <summary>
    /// AIFloatView.xaml 的互動邏輯
    /// </summary>
    public partial class AIFloatView : Window
    {
        private AIFloatViewModel _vm;
        private Point _mouseDownPoint;
        private bool _isDragging;

        public AIFloatView()
        {
            Name = StringResources.Get(0);
            InitializeComponent();


            _vm = IoC.Get<IPlugin>(StringResources.Get(26)) as AIFloatViewModel;
            DataContext = _vm;

            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;
        }

        #region Drag and Click

        private void UserControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _mouseDownPoint = e.GetPosition(this);
            _isDragging = false;
            CaptureMouse();
        }

        private void UserControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && !_isDragging)
            {
                var p = e.GetPosition(this);
                var delta = p - _mouseDownPoint;
                // Example: a move of 1 unit right and 1 down has a length of about 1.41 and stays
                // a click, while 3 units right exceeds 2 and starts a drag.
                if (delta.Length > 2) // 拖动半径，超此距离为拖动
                {
                    _isDragging = true;
                    try
                    {
                        // DragMove throws InvalidOperationException when the left button is no
                        // longer down, and that exception is swallowed here.
                        DragMove();
                    }
                    catch (System.InvalidOperationException)
                    {
                        // 避免异常
                    }
                }
            }
        }

        private void UserControl_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                _isDragging = false;
                ReleaseMouseCapture();
                return;
            }

            _vm.OnClick();

            ReleaseMouseCapture();
        }

        #endregion

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            try
            {
                // Shows the window only when both conditions hold; ExitKami clears IsIdle, so a
                // window it has hidden stays hidden.
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized &&
                    _vm.IsIdle)
                {
                    Show();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, null);
            }
        }
    }
}
