using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{

    /// <summary>
    /// Shows or hides the busy indicator; IsWaiting true shows it.
    /// </summary>
    public class UIWaitingMessage : MessageBase
    {
        public bool IsWaiting { get; set; }
        /// <param name="status">True：显示，False:隐藏</param>
        public UIWaitingMessage(bool status)
        {
            IsWaiting = status;
        }
    }
}
