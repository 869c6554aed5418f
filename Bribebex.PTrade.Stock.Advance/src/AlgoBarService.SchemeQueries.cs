/*
 * Queries algorithmic trading schemes, scheme instructions, strategies and algo entrusts through
 * the trade API, and caches some derived results on the service. Each single-user query helper
 * builds its request from the current user, the tool menu's op station and the service's exchange
 * type. It then chooses the H5 or regular API call by IsH5Mode.
 * CurrUserQueryAlgoScheduleOfTodayAsync rebuilds the scheme progress dictionary from instruction
 * rows and writes the values onto the SchemeInfos already loaded, so SchemeInfos must be filled
 * first for any schedule to appear. QueryUsersSchemeInfosAsync instead walks every user in
 * UserList and merges their replies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 执行台数据服务
    /// </summary>
    public partial class AlgoBarService : BindableBase
    {
	
        /// <summary>
        /// Computes each scheme's fill progress as dealt amount over entrusted amount, in percent
        /// and rounded to two decimals, then copies it onto the matching SchemeInfos entries.
        /// </summary>
        public async Task CurrUserQueryAlgoScheduleOfTodayAsync()
        {
            // A new dictionary replaces the old one on each call, so a scheme that does not appear
            // in this query loses the progress it had before.
            this.schemeScheduleDictionary = new ConcurrentDictionary<long, double>();
            // On an error reply or an empty result the grouping is skipped and the dictionary
            // stays empty, so the existing Schedule values on SchemeInfos are left unchanged.
            Reply<QuerySchemeInsInfoResponse> r = await this.QuerySchemeInsInfosAsync(0);
            if (!r.HasError && 0 < r.Result.Count)
            {
                IEnumerator<IGrouping<long, QuerySchemeInsInfoResponse>> enumerator = r.Result.GroupBy(row => row.SchemeCode).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IGrouping<long, QuerySchemeInsInfoResponse> group = enumerator.Current;
                        double total = group.Sum(row => row.EntrustAmount);
                        // A zero entrusted total gives 0 instead of dividing by zero. For example,
                        // rows entrusting 1000 and 500 with deals of 300 and 150 give 450 / 1500 *
                        // 100 = 30.
                        double sumEntrustVol = total == 0 ? 0 : group.Sum(row => row.DealAmount) / total * 100;
                        // Rounding happens before the value is stored, so 33.3333 is kept as
                        // 33.33.
                        sumEntrustVol = Math.Round(sumEntrustVol, 2);
                        double d;
                        if (this.schemeScheduleDictionary.TryGetValue(group.Key, out d))
                        {
                            d = sumEntrustVol;
                        }
                        else 
                        {
                            this.schemeScheduleDictionary.TryAdd(group.Key, sumEntrustVol);
                        }
                    }
                }
                finally 
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }

            // Only schemes that have a computed entry are updated, and the others keep whatever
            // Schedule they already had.
            for (int i = 0; i < this.SchemeInfos.Count; i++)
            {
                QuerySchemeInfoResponse info = this.SchemeInfos[i];
                double d;
                if (this.schemeScheduleDictionary.TryGetValue(info.SchemeCode, out d))
                {
                    info.Schedule = d;
                }
            }
        }

		        /// <summary>
		        /// Loads every strategy of the current user and indexes it by StrategyId. On an
		        /// error reply the fresh dictionary is left empty.
		        /// </summary>
		        public async Task CurrUserQueryAlgoEnityAsync()
        {
            this.algoAllStrategyDictionary = new ConcurrentDictionary<int, QueryH5StrategyInfoResponse>();
            Reply<QueryH5StrategyInfoResponse> queryH5StrategyInfosAsync = await this.QueryH5StrategyInfosAsync();
            if (!queryH5StrategyInfosAsync.HasError)
            {
                List<QueryH5StrategyInfoResponse>.Enumerator enumerator = queryH5StrategyInfosAsync.Result.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        QueryH5StrategyInfoResponse current = enumerator.Current;
                        // TryAdd keeps the first strategy seen for an id, so any later row with
                        // the same id is dropped without notice.
                        this.algoAllStrategyDictionary.TryAdd(current.StrategyId, current);
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Queries each user in turn, awaiting one call before starting the next, and merges every
        /// successful result into one reply. Each failing user adds one line to the error text.
        /// </summary>
        private async Task<Reply<QuerySchemeInfoResponse>> QueryUsersSchemeInfosAsync(long schemecode)
        {
            Reply<QuerySchemeInfoResponse> reply = new Reply<QuerySchemeInfoResponse>();
            StringBuilder sb = new StringBuilder();
            using (List<IUser>.Enumerator enumerator = this.UserList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IUser user = enumerator.Current;
					QuerySchemeInfoRequest request = new QuerySchemeInfoRequest(user)
					{
					    OpStation = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, user as Bribebex.PBOXFAST.Infrastructure.User),
					    ExchangeType = this.ExchangeType,
					    SchemeCode = schemecode
					}; 
					Reply<QuerySchemeInfoResponse> r = await this.GetTradeApi(user).QuerySchemeInfos(request);
                    if (r.HasError)
                    {
                        // The format string comes from a resource lookup and is filled with the
                        // user's fund account and the API error text.
                        sb.AppendLine(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123136), user.FundAccount, r.ErrorInfo));
                    }
                    else
                    {
                        reply.Result.AddRange(r.Result);
                    }
                }
            }
            string errorInfo = sb.ToString();
            // The reply is marked as an error whenever any user failed, yet it still holds the
            // rows of the users that succeeded, so a caller that sees HasError can still read the
            // partial rows from Result.
            if (!string.IsNullOrEmpty(errorInfo))
            {
                reply.SetError(errorInfo);
            }
            return reply;
        }

		        /// <summary>
		        /// The scheme code is passed through unchanged. The H5 and regular branches build
		        /// identical requests and differ only in the API method they call.
		        /// </summary>
		        private async Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfosAsync(long schemecode)
        {
            Reply<QuerySchemeInfoResponse> result;
            if (this.IsH5Mode)
            {
                QuerySchemeInfoRequest request = new QuerySchemeInfoRequest(this.CurrUser);
				request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.CurrUser as User);
				request.ExchangeType = this.ExchangeType;
				request.SchemeCode = schemecode;
				result = await this.CurrApi.QueryH5SchemeInfos(request);
            }
            else
            {
                QuerySchemeInfoRequest request2 = new QuerySchemeInfoRequest(this.CurrUser);
				request2.OpStation = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.CurrUser as User);
				request2.ExchangeType = this.ExchangeType;
				request2.SchemeCode = schemecode;
				result = await this.CurrApi.QuerySchemeInfos(request2);
            }
            return result;
        }

		        /// <summary>
		        /// Follows the same pattern as QuerySchemeInfosAsync but returns instruction rows,
		        /// which feed the progress calculation in CurrUserQueryAlgoScheduleOfTodayAsync.
		        /// </summary>
		        private async Task<Reply<QuerySchemeInsInfoResponse>> QuerySchemeInsInfosAsync(long schemeCode)
        {
            Reply<QuerySchemeInsInfoResponse> result;
            if (this.IsH5Mode)
            {
                QuerySchemeInsInfoRequest request = new QuerySchemeInsInfoRequest(this.CurrUser);
				request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.CurrUser as User);
				request.ExchangeType = this.ExchangeType;
				request.SchemeCode = schemeCode;
				result = await this.CurrApi.QueryH5SchemeInsInfos(request);
            }
            else
            {
                QuerySchemeInsInfoRequest request2 = new QuerySchemeInsInfoRequest(this.CurrUser);
				request2.OpStation = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.CurrUser as User);
				request2.ExchangeType = this.ExchangeType;
				request2.SchemeCode = schemeCode;
				result = await this.CurrApi.QuerySchemeInsInfos(request2);
            }
            return result;
        }

		        private async Task<Reply<QueryAlgoEntrustResponse>> QueryAlgoEntrustsAsync(long schemeCode, string stockCode, string marketNo, string entrustNo)
        {
            Reply<QueryAlgoEntrustResponse> result;
            if (this.IsH5Mode)
            {
				QueryAlgoEntrustRequest request = new QueryAlgoEntrustRequest(this.CurrUser)
				{
				    OpStation = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.CurrUser as User),
				    ExchangeType = this.ExchangeType,
				    SchemeCode = schemeCode,
				    StockCode = stockCode,
				    MarketNo = marketNo,
				    EntrustNo = entrustNo
				}; 
				// The H5 entrust query is called through PTradeApi, so this cast throws
				// InvalidCastException when CurrApi is of another type.
				result = await ((PTradeApi)this.CurrApi).QueryH5AlgoEntrusts(request);
            }
            else
            {
				QueryAlgoEntrustRequest request2 = new QueryAlgoEntrustRequest(this.CurrUser)
				{
				    OpStation = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.CurrUser as User),
				    ExchangeType = this.ExchangeType,
				    SchemeCode = schemeCode,
				    StockCode = stockCode,
				    MarketNo = marketNo,
				    EntrustNo = entrustNo
				}; 
				result = await this.CurrApi.QueryAlgoEntrusts(request2);
            }
            return result;
        }
    }
}
