namespace Bribebex.PTrade.Menu.AIRobot.ViewModels
{
    /// <summary>
    /// An order-query message of the AI-robot page's view (AIRobotOperation.OperateEntrust): the
    /// query's function code ("300003" history orders, "200037" history deals) and its date.
    /// </summary>
    public class MsgModel
    {
        public string strType { get; set; }
        public int nDate { get; set; }
    }

    /// <summary>
    /// Stand-in for the hidden string table the page reads: nothing is decoded; vBLVsjOlq gives an
    /// opaque token made from the key, the same one each time.
    /// </summary>
    internal static class ResourceLocator
    {
        internal static class PageUriTable
        {
            internal static string vBLVsjOlq(int key)
            {
                return "{ResourceLocator.PageUriTable:" + key + "}";
            }
        }
    }
}
