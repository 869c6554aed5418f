/*
 * Queries over-the-counter asset applications for the current user within a date range and shows
 * them in a bindable list. The constructor sets both dates to today. Opening the screen, the query
 * command and matching refresh messages all run one query method. That method builds a request
 * from the date range, awaits the API, and then either shows the error or replaces the list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    /// <summary>
    /// 场外-资产放申请查询
    /// </summary>
    [Export(@"QueryOTCAssetApplyViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOTCAssetApplyViewModel : QueryPlugin
    {

        /// <summary>
        /// 开始日期
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        /// <summary>
        /// 查询场外资产放申请
        /// </summary>
        public ObservableCollection<OTCSwapBalanceApplyQryResponse> AssetApplyInfos
        {
            get { return GetValue(() => AssetApplyInfos); }
            set { SetValue(() => AssetApplyInfos, value); }
        }

        public async override void OnOpened()
        {
            await Refresh();
        }

        public QueryOTCAssetApplyViewModel()
            : base()
        {
            // Dates are held as yyyyMMdd integers, so comparing them as numbers orders them by
            // day.
            this.BeginDate = this.EndDate = int.Parse(DateTime.Now.ToString(@"yyyyMMdd"));
            AssetApplyInfos = new ObservableCollection<OTCSwapBalanceApplyQryResponse>();

        }

        protected async override Task Refresh()
        {
            await QueryAssetApplyInfo();
        }

        protected override void RegisterMessages()
        {
            base.EventAggregator.GetEvent<PubSubEvent<RefreshInfoMessage>>().Subscribe(async msg =>
            {
                var time = DateTime.Now;
                int d = int.Parse(time.ToString(@"yyyyMMdd"));
                // Re-queries only when the message names this page and today falls within
                // BeginDate to EndDate inclusive.
                if (msg.QryPluginTitle.Equals("场外-资产放申请查询Page") && d >= this.BeginDate && d <= this.EndDate)
                    await this.QueryAssetApplyInfo();

            });
        }

        public AsyncCommand QueryAssetApplyInfoCommand
        {
            get
            {
                // Each read of this property builds a new command wrapping the same query method.
                return new AsyncCommand(QueryAssetApplyInfo);
            }
        }

        /// <summary>
        /// 查询场外资产放申请
        /// </summary>
        private async Task QueryAssetApplyInfo()
        {
            OTCSwapBalanceApplyQryRequest request = new OTCSwapBalanceApplyQryRequest(this.OTCSwapUser);
            request.BeginDate = this.BeginDate;
            request.EndDate = this.EndDate;
            var reply = await QueryAssetApply(request);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "提示");
            }
            else
            {
                // The list is replaced rather than filled in place, so bindings see the property
                // change. When the reply has an error, the previous list stays on screen.
                this.AssetApplyInfos = new ObservableCollection<OTCSwapBalanceApplyQryResponse>(reply.Result);
            }
        }

        /// <summary>
        /// 调用接口查询场外资产放申请
        /// </summary>
        private async Task<Reply<OTCSwapBalanceApplyQryResponse>> QueryAssetApply(OTCSwapBalanceApplyQryRequest request)
        {
            return await this.OTCSwapUser.Api.OTCSwapBalanceApplyQry(request);
        }
    }
}
