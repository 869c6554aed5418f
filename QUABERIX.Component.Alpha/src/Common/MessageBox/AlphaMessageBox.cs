/*
 * Shows modal message dialogs. Every Show overload ends in the five-argument one, which fills in
 * the parts the caller leaves out: OK buttons, the caption 提示, the Info type, or
 * AlphaStatic.MainWindow as the owner. That method skips the dialog in some cases and guards it
 * with ModuleMutexHelper, so a call made while the helper is reset gets false. Otherwise it
 * returns the dialog's result.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Control;
using QUABERIX.Component.Alpha.Common.Helper;
using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace QUABERIX.Component.Alpha.Common.MessageBox
{
    class AlphaMessageBox : IMessageBox
    {
        ManualResetEventSlim ret = new ManualResetEventSlim(true);
        public bool? Show(AlphaMessageType type, string caption, string message, Window owner)
        {
            return Show(type, caption, message, owner, MessageBoxButton.OK);
        }

        public bool? Show(string message)
        {
            return Show(AlphaMessageType.Info, "提示", message);
        }

        public bool? Show(string message, Window owner)
        {
            return Show(AlphaMessageType.Info, "提示", message, owner);
        }

        public bool? Show(AlphaMessageType type, string caption, string message)
        {
            // The owner falls back to AlphaStatic.MainWindow, whose Visibility is then checked
            // like any other owner.
            return Show(type, caption, message, AlphaStatic.MainWindow);
        }

        public bool? Show(AlphaMessageType type, string message)
        {
            return Show(type, "提示", message);
        }

        public bool? Show(AlphaMessageType type, string message, Window owner)
        {
            return Show(type, "提示", message, owner);
        }

        /// <summary>
        /// The four-argument Show with the buttons of the caller's choice instead of OK only.
        /// </summary>
        public bool? Show(AlphaMessageType type, string caption, string message, Window owner, MessageBoxButton messageBoxButton)
        {
            // A message containing 服务器连接异常, or a hidden owner, returns null without showing
            // anything, so callers must read null as "not shown".
            if (message.Contains("服务器连接异常"))
            {
                return null;
            }
            if (owner.Visibility == Visibility.Hidden)
            {
                return null;
            }
            // The helper is reset before the dialog opens and set again in finally, so it is
            // restored even if building or showing the window throws.
            if (!ModuleMutexHelper.IsSet)
            {
                return false;
            }
            ModuleMutexHelper.Reset();
            try
            {
                var msgInfo = new AlphaMsgWindow();
                msgInfo.MessageType = type;
                msgInfo.Topmost = false;
                msgInfo.tbMessage.Text = message;
                msgInfo.Owner = owner;
                msgInfo.tbCaption.Text = caption;
                msgInfo.AlphaMsgButton = messageBoxButton;
                // ShowDialog blocks until the window closes and returns the DialogResult that the
                // window's buttons set.
                var res = msgInfo.ShowDialog();
                return res;
            }
            finally
            {
                ModuleMutexHelper.Set();
            }
        }
    }
}
