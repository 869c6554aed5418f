using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 委托状态分组：处理中的委托仍可成交或撤单（未报、待报、已报、已报待撤、部成待撤、部成），
    /// 部撤、已撤、已成、废单为终态
    /// </summary>
    public static class EntrustStatuses
    {
        public static readonly HashSet<char> HandingPhaseStatuses = new HashSet<char>(Constant.DAYTRADE_FROZEN_ENTRUST_STATUS);
    }
}
