using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using Bribebex.Core;
using Bribebex.Debug;

using TORREBEX.Communication;

using TORREBEX.Log;


namespace Bribebex.TradeApi
{
    #region PTradeApi 类
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Both packers are bound once, when the class is initialised, to the shared CachedHandlers
        /// instance, so every PTradeApi object packs its fund field and encoding flag the same way.
        /// </summary>
        private static readonly Action<IT2Packer> HeaderPacker = CachedHandlers.Instance.PackFundField;
        private static readonly Action<IT2Packer, IRequest> RequestPacker = CachedHandlers.Instance.PackEncodeFlag;

        /// <summary>
        /// Fixed per class, so callers holding an ITradeApi can tell this adapter's back end apart.
        /// </summary>
        public ApiType ApiType { get => ApiType.PTrade; }

        private bool _isConn = false;
        private List<StockAccountQryResponse> accountInfoStore;
        private string _clientName;
        private int sysNodeIdStore;

        /// <summary>
        /// Set once a server message asks for a new login (DetectReloginRequired); while set, the
        /// queries return an error reply without calling the server.
        /// </summary>
        private bool ReloginRequired;

        /// <summary>
        /// The setter stores the caller's list reference as given, with no copy and no null check.
        /// </summary>
        public List<StockAccountQryResponse> StockAccountInfos { get => accountInfoStore; set => accountInfoStore = value; }
        public string ClientName { get => _clientName; set => _clientName = value; }
        public int SysNodeId { get => sysNodeIdStore; set => sysNodeIdStore = value; }
    }
    #endregion
}
