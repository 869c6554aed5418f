using TORREBEX.WPF.Core;
using QUABERIX.Core.Common;
using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.MarketDetail.Models
{
    /// <summary>
    /// Adapts IQuaberixMessageBox to the application's own message box with a fixed caption.
    /// </summary>
    public class MessageBox : IQuaberixMessageBox
    {
        public void Show(string info)
        {
            Bribebex.WPF.Core.MessageBox.Show(info, "信息提示");
        }

        /// <summary>
        /// Only the message is shown; the exception is neither displayed nor logged.
        /// </summary>
        public void Show(string message, Exception exception)
        {
            Bribebex.WPF.Core.MessageBox.Show(message, "信息提示");
        }
    }
}
