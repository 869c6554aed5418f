/*
 * Lists, adds and deletes major-shareholder holding-change plans through the trade API and keeps
 * each plan's progress current. A refresh queries the plans, fetches quote snapshots to fill in
 * stock names and pinyin initials, then rebuilds HoldingChangePlanInfos and a copy in
 * StockPoolInfos. Pushed holding-change returns are queued in a blocking collection and applied by
 * a background consumer that OnOpened starts after the first refresh. Reads and edits of the plan
 * list's contents happen under _lockObj, which the commands, the quote callback and the consumer
 * all share.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MajorShareholderPlanMgrViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MajorShareholderPlanMgrViewModel : Bribebex.PTrade.Core.QueryPlugin
    {
        #region property
        /// <summary>
        /// Setting the value checks or unchecks every loaded plan; the lock keeps the loop from
        /// running while a refresh or background update is changing the collection.
        /// </summary>
        public bool IsSelectedAll { get => GetValue(() => IsSelectedAll); set => SetValue(() => IsSelectedAll, value, () => { lock (_lockObj) { foreach (var plan in HoldingChangePlanInfos) { plan.IsChecked = value; } } }); }
        public ObservableCollection<HoldingChangePlanInfo> HoldingChangePlanInfos { get => GetValue(() => HoldingChangePlanInfos); set => SetValue(() => HoldingChangePlanInfos, value); }
        /// <summary>
        /// A separate copy of HoldingChangePlanInfos, replaced with a new collection after each
        /// refresh or delete rather than edited in place.
        /// </summary>
        public ObservableCollection<HoldingChangePlanInfo> StockPoolInfos { get => GetValue(() => StockPoolInfos); set => SetValue(() => StockPoolInfos, value); }
        #endregion

        #region field
        /// <summary>
        /// Unbounded queue that hands pushed responses from the message handler to the consumer
        /// task started in StartHandle.
        /// </summary>
        private BlockingCollection<MajorShareholderQryResponse> _BlockingCollection = new BlockingCollection<MajorShareholderQryResponse>();
        private readonly object _lockObj = new object();
        #endregion

        #region construct
        public MajorShareholderPlanMgrViewModel()
        {
            HoldingChangePlanInfos = new ObservableCollection<HoldingChangePlanInfo>();
            this.UpdateGroup(145);
        }
        #endregion

        #region override
        /// <summary>
        /// The consumer starts only after OnRefresh completes, so returns received earlier stay
        /// queued until the list has been loaded.
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
            StartHandle();
        }

        /// <summary>
        /// Initial load suppresses error popups, but a failed query still empties the list.
        /// </summary>
        protected override async Task HandleInit()
        {
            await Refresh(isPopError: false);
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            SubscribeMessage<HoldingChangeReturnMessage>(HandleHoldingChangeReturnMsg);
            SubscribeMessage<InitDataMessage>(HandleInitData);
        }

        protected override async Task Refresh()
        {
            await Refresh(isPopError: true);
        }
        #endregion

        #region interface
        /// <summary>
        /// Sends the add request only when the dialog returns true; on error it shows the message
        /// and skips the reload, and on success it reloads the whole list.
        /// </summary>
        public ICommand AddPlanCommand { get => new DelegateCommand(async () => { var planViewModel = new MajorShareholderAddPlanViewModel(); if ((WindowManager.ShowDialog(planViewModel) == true)) { var reply = await AddPlan(planViewModel.HoldingChangePlanInfo); if (reply.HasError) { MessageBox.Error(reply.ErrorInfo, Properties.Resources.Title_Error); return; } await OnRefresh(); } }); }
        /// <summary>
        /// Checked plans are copied under the lock and then deleted one by one outside it, because
        /// C# does not allow await inside a lock. For example, with three checked plans and one
        /// failure, two rows are removed and one error line is shown. StockPoolInfos is rebuilt at
        /// the end even if every delete failed.
        /// </summary>
        public ICommand DeletePlansCommand { get => new DelegateCommand(async () => { var plans = new List<HoldingChangePlanInfo>(); lock (_lockObj) { plans = HoldingChangePlanInfos.Where(i => i.IsChecked).ToList(); } if (plans.Count() == 0) return; int failCount = 0; var strBuilder = new StringBuilder(); foreach (var plan in plans) { var reply = await DeletePlan(plan); if (reply.HasError) { failCount++; strBuilder.AppendLine(string.Format(Properties.Resources.DeleteFailure, plan.StockCode, reply.ErrorInfo)); } else { lock (_lockObj) { HoldingChangePlanInfos.Remove(plan); } } } if (failCount > 0) { MessageBox.Error(strBuilder.ToString(), Properties.Resources.Title_Error); } lock (_lockObj) { StockPoolInfos = new ObservableCollection<HoldingChangePlanInfo>(HoldingChangePlanInfos); } }); }
        #endregion

        #region method
        private void StartHandle()
        {
            Task.Factory.StartNew(() =>
            {
                // GetConsumingEnumerable blocks until items arrive. Each exception is logged
                // inside the loop, so one bad response does not end the consumer.
                foreach (var response in _BlockingCollection.GetConsumingEnumerable())
                {
                    try
                    {
                        Handle(response);
                    }
                    catch (Exception e)
                    {
                        UcfContext.LogException(e);
                    }
                }
            });
        }

        private void Handle(MajorShareholderQryResponse response)
        {
            lock (_lockObj)
            {
                // Rows are matched by PositionStr; a response with no matching row is dropped.
                var planInfo = HoldingChangePlanInfos.FirstOrDefault(s => s.PositionStr == response.PositionStr); if (planInfo != default)
                {
                    planInfo.OrderAmount = response.OrderAmount;
                    planInfo.BusinessAmount = response.BusinessAmount;
                    // Uses the row's existing PlanAmount. For example, 2500 traded against a plan
                    // of 10000 gives 0.25; a plan amount of zero yields 0 instead of dividing by
                    // zero.
                    planInfo.PlanRate = planInfo.PlanAmount == 0 ? 0 : (double)planInfo.BusinessAmount / planInfo.PlanAmount;
                }
            }
        }

        private async Task Refresh(bool isPopError = true)
        {
            var reply = await QueryPlan();
            if (reply.HasError)
            {
                // On a failed query the list is emptied instead of keeping stale rows.
                lock (_lockObj)
                {
                    HoldingChangePlanInfos.Clear();
                    StockPoolInfos = new ObservableCollection<HoldingChangePlanInfo>(HoldingChangePlanInfos);
                }
                if (isPopError) MessageBox.Error(reply.ErrorInfo, Properties.Resources.Title_Error);
                return;
            }
            var stockPoolQuoteCodes = new List<QuoteCode>();
            // The market code is the first one mapped from the exchange type, or the default if
            // none is mapped.
            reply.Result.ForEach(r => { stockPoolQuoteCodes.Add(new QuoteCode { ProdCode = r.StockCode, MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(r.ExchangeType).FirstOrDefault() }); });
            // Rows are built inside the snapshot callback, so the list is replaced only once the
            // quotes arrive.
            QuoteHelper.GetSnapshotList(stockPoolQuoteCodes, (stockPoolSnapshots) =>
            {
                lock (_lockObj)
                {
                    HoldingChangePlanInfos.Clear();
                    foreach (var plan in reply.Result)
                    {
                        string stockName = string.Empty, acronymy = string.Empty;
                        // Snapshots are matched on ProdCode alone; a stock without a snapshot
                        // keeps an empty name and acronymy.
                        var param = stockPoolSnapshots.FirstOrDefault(s => s.ProdCode == plan.StockCode);if (param != default)
                        {
                            stockName = param.Name;
                            // Takes the first entry returned by GetFirstPinyin for the stock name.
                            acronymy = PinYin.GetFirstPinyin(stockName)[0];
                        }
                        var selectedPlan = new HoldingChangePlanInfo
                        {
                            ExchangeType = plan.ExchangeType,
                            StockCode = plan.StockCode,
                            StockName = stockName,
                            Acronymy = acronymy,
                            EntrustBS = plan.EntrustBS,
                            PlanAmount = plan.PlanAmount,
                            PlanRate = plan.PlanAmount == 0 ? 0 : (double)plan.BusinessAmount / plan.PlanAmount,
                            OrderAmount = plan.OrderAmount,
                            BusinessAmount = plan.BusinessAmount,
                            BeginDate = plan.BeginDate,
                            EndDate = plan.EndDate,
                            PositionStr = plan.PositionStr
                        };
                        HoldingChangePlanInfos.Add(selectedPlan);
                    }
                    StockPoolInfos = new ObservableCollection<HoldingChangePlanInfo>(HoldingChangePlanInfos);
                }

            });
        }

        private async Task<Reply<MajorShareholderAddResponse>> AddPlan(HoldingChangePlanInfo info)
        {
            var addRequest = new MajorShareholderAddRequest(SecuUser) { ExchangeType = info.ExchangeType, StockCode = info.StockCode, EntrustBS = info.EntrustBS, PlanAmount = info.PlanAmount, BeginDate = info.BeginDate, EndDate = info.EndDate };
            // Tags the request with this plugin's TradeMenuId as its entrust source.
            addRequest.PtEntrustSrc = TradeMenuId;
            return await SecuUser.Api.AddMajorShareholder(addRequest);
        }

        private async Task<Reply<MajorShareholderQryResponse>> QueryPlan()
        {
            var request = new MajorShareholderQryRequest(SecuUser);
            return await SecuUser.Api.QueryMajorShareholder(request);
        }

        private async Task<Reply<MajorShareholderDeleteResponse>> DeletePlan(HoldingChangePlanInfo info)
        {
            // A plan is identified for deletion by exchange type and stock code only.
            var deleteReuqest = new MajorShareholderDeleteRequest(SecuUser) { ExchangeType = info.ExchangeType, StockCode = info.StockCode };
            return await SecuUser.Api.DeleteMajorShareholder(deleteReuqest);
        }

        private void HandleHoldingChangeReturnMsg(HoldingChangeReturnMessage msg)
        {
            // Only enqueues the return; Handle applies it on the consumer task.
            _BlockingCollection.Add(msg.HoldingChangeReturn);
        }
        /// <summary>
        /// Reruns initialisation, which refreshes without error popups.
        /// </summary>
        private async void HandleInitData(InitDataMessage msg)
        {
            await OnHandleInit();
        }
        #endregion
    }
}
