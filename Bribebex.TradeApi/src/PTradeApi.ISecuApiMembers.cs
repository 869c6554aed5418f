using System;
using Newtonsoft.Json;
using TORREBEX.Communication;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Bribebex.Debug;
using Bribebex.Core;
using Bribebex.TradeApi;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        #region ISecuApi Members


        #endregion

    }
}
