using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {

    }
}
