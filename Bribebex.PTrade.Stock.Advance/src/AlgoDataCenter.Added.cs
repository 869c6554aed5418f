using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.Communication;

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class AlgoDataCenter
    {
        /// <summary>
        /// Set by the first RefreshUserStrategyList, so the users' data is loaded once.
        /// </summary>
        private bool isUserStrategyListLoaded;

        /// <summary>
        /// The user's schemes (all of them for scheme code 0), as AlgoDataCenter.Queries.cs's queries ask.
        /// </summary>
        private async Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfos(IUser user, long schemeCode)
        {
            QuerySchemeInfoRequest request = new QuerySchemeInfoRequest(user);
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            request.SchemeCode = schemeCode;
            return await GetApi(user).QuerySchemeInfos(request);
        }

        /// <summary>
        /// A new deal of an algo order (SchemeDealDataPushEvent): the order it belongs to takes the deal into its
        /// dealt amount and balance, partly or wholly dealt (status '6' or '7', as IsNeedUpdate ranks them), and the
        /// order screens are told.
        /// </summary>
        private void JumpParentOrder(QueryAlgoDealResponse dealInfo, IT2UnPacker unpacker)
        {
            QueryAlgoEntrustResponse parent;
            lock (syncObj3)
            {
                parent = GetSchemeEntrust(dealInfo);
                if (parent == null)
                {
                    return;
                }
                var dealt = new QueryAlgoEntrustResponse();
                dealt.DealAmount = parent.DealAmount + dealInfo.DealAmount;
                dealt.DealBalance = parent.DealBalance + dealInfo.DealBalance;
                dealt.EntrustStatus = dealt.DealAmount >= parent.EntrustAmount ? '7' : '6';
                dealt.WithdrawAmount = parent.WithdrawAmount;
                dealt.RevokeCause = parent.RevokeCause;
                if (!parent.IsNeedUpdate(dealt))
                {
                    return;
                }
                parent.Update(dealt);
            }
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeEntrustDataChangedMessage>>().Publish(new SchemeEntrustDataChangedMessage(parent.SchemeCode, parent.StockCode, parent.MarketNo));
        }
    }
}
