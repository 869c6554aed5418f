using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 一台行情服务器：地址、级别、连接状态与测速结果。
    /// </summary>
    public class ServerInfo
    {
        public string Name { get; set; }
        public string IP { get; set; }
        public int Port { get; set; }
        public QuoteLevel QuoteLevel { get; set; }
        /// <summary>测速所得的连接耗时，毫秒</summary>
        public double Delay { get; set; }
        public bool IsConnected { get; set; }
        public SessionStatus Status { get; set; }
        public SessionStatus ServerStatus { get { return Status; } set { Status = value; } }
        /// <summary>该服务器提供的市场</summary>
        public List<MarketInfo> Exchanges { get; set; }
        /// <summary>实际连上的地址</summary>
        public string PeerIP { get; set; }
        public int PeerPort { get; set; }
    }
}
