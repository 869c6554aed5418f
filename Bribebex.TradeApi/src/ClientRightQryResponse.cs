/*
 * Plain response holding a rights string, plus an integer code and a title for one right.
 */
namespace Bribebex.TradeApi
{
    public class ClientRightQryResponse : IResponse
    {
        /// <summary>
        /// 权限内容串
        /// </summary>
        public string ClientRights { get; set; }
        public int RightCode { get; set; }
        public string RightTitle { get; set; }
    }

}
