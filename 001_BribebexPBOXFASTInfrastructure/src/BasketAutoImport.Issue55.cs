using System.Collections.Generic;
using System.Linq;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Members that 019's auto-import basket screen (pieces of other versions) reads and 001 does
    /// not hold.
    /// </summary>
    public partial class WindowRPAMessage
    {
        /// <summary>The screen a window message is for (the screen compares its own type name).</summary>
        public string Key { get; set; }
    }

    public partial class OptionApiService
    {
        /// <summary>备兑转平仓，按请求编号回报</summary>
        public int OptionCoveredCoverTransferAsync(OptionCoveredCoverTransferRequest request, int requestId)
        {
            if (this.User.Api is OptionPTradeApi)
            {
                return ((OptionPTradeApi)this.User.Api).OptionCoveredCoverTransferAsync(request, requestId);
            }
            return ((OptionApi)this.User.Api).OptionCoveredCoverTransferAsync(request, requestId);
        }
    }

    public abstract partial class User
    {
        /// <summary>
        /// Another version's client state, whose flag guards the screen's resync of saved rows from
        /// the trade data: nothing of this version sets it, so it stays off.
        /// </summary>
        public static UserClientState Client { get; } = new UserClientState();
    }

    public class UserClientState
    {
        public bool ch97PK9Yf { get; set; }
    }

    public partial class Global
    {
        /// <summary>The per-row custom data another version kept with imported basket rows.</summary>
        public BasketConfigDataHelper BasketConfigDataHelper { get; } = new BasketConfigDataHelper();
    }

    public class BasketConfigDataHelper
    {
        public BasketImportDataList Local_BasketImportDataList { get; } = new BasketImportDataList();
    }

    /// <summary>Imported rows' custom data by order number (nothing of this version adds to it).</summary>
    public class BasketImportDataList : List<BasketImportData>
    {
        public BasketImportData GetDataByEntrustNo(string entrustNo)
        {
            return this.FirstOrDefault(d => d.EntrustNo == entrustNo);
        }
    }

    public class BasketImportData
    {
        public string EntrustNo { get; set; }

        public string CustomData { get; set; }

        public int RecCount { get; set; }

        public string CallModel { get; set; }
    }
}
