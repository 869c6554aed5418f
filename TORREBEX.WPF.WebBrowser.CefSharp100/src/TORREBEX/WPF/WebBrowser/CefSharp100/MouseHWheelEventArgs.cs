/*
 * Carries one horizontal mouse-wheel step and its mouse device to listeners; a listener sets
 * Handled to tell the raiser the message was consumed.
 */
namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    using System;
    using System.Windows.Input;
    public class MouseHWheelEventArgs : EventArgs
    {
        private readonly MouseDevice _mouseDevice;
        private readonly int _delta;

        private bool _handled;

        public MouseHWheelEventArgs(MouseDevice mouseDevice, int delta)
        {
            _mouseDevice = mouseDevice;
            _delta = delta;
        }

        public MouseDevice MouseDevice => _mouseDevice;
        public int Delta => _delta;
        public bool Handled { get => _handled; set => _handled = value; }
    }
}
