/*
 * Loads securities-lending contract records for the current user into a bindable list, and lets
 * the selected record be sent as either of two declarations. A refresh replaces the list with what
 * the queries return. Credit accounts run two queries, each with a different exchange type, and
 * merge the results; other accounts run one query with no exchange type. Both declaration actions
 * work the same way: they read the selected record, open a dialog seeded with its rate, send a
 * request built from the record and the dialog's values, show the outcome and reload. Refresh
 * messages whose GroupId matches this plugin's also trigger a reload once the plugin has opened.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    /// <summary>券申报-融券书面合约查询
    /// 
    /// </summary>
    [Export("QueryRefLendCompactViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryRefLendCompactViewModel : QueryPlugin
    {
        /// <summary>融券书面合约信息
        /// 
        /// </summary>
        public ObservableCollection<RefLendCompactQryResponse> CompactInfos
        {
            get { return GetValue(() => CompactInfos); }
            set { SetValue(() => CompactInfos, value); }
        }

        /// <summary>融券书面合约信息
        /// 
        /// </summary>
        public RefLendCompactQryResponse CompactInfo
        {
            get { return GetValue(() => CompactInfo); }
            set { SetValue(() => CompactInfo, value); }
        }

        /// <summary>融券书面合约查询
        /// 
        /// </summary>
        public QueryRefLendCompactViewModel()
        {
            // The list starts empty and non-null, so bindings have a collection to show before the
            // first load finishes.
            this.CompactInfos = new ObservableCollection<RefLendCompactQryResponse>();
        }

        /// <summary>刷新融券书面合约查询信息
        /// 
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            var list = await this.LoadCompactInfos();
            // The whole collection is swapped through the property setter instead of being cleared
            // and refilled.
            this.CompactInfos = new ObservableCollection<RefLendCompactQryResponse>(list);
        }

        /// <summary>插件加载完成事件(但此时还未绑定事件)
        /// 
        /// </summary>
        public override async void OnOpened()
        {
            // Subscribing comes first, so a refresh message that arrives while the first load is
            // still running still triggers another load.
            this.SubscribeRefreshMessage();
            await base.OnRefresh();
        }

        /// <summary>申报命令
        /// 
        /// </summary>
        public ICommand ApplyCommand => new DelegateCommand(this.OnApply);

        /// <summary>提前了结申报命令
        /// 
        /// </summary>
        public ICommand ReportCommand => new DelegateCommand(this.OnReport);

        /// <summary>申报操作
        /// 
        /// </summary>
        public async void OnApply()
        {
            // When no row is selected, the command returns without any message or request.
            if (this.CompactInfo == null)
                return;

            var vm = new RefExtViewModel()
            {
                RefbaseRate = CompactInfo.RefbaseRate
            };
            this.WindowManager.ShowDialog(vm);
            // The action continues only on an explicit true result; a false or null result ends it
            // without sending anything.
            if (vm.DialogResult != true)
                return;

            // Only the rate comes from the dialog. Every other field is copied from the selected
            // record, and its CompactAmount is sent as EntrustAmount.
            var request = new RefExtConfirmRequest(this.SecuUser)
            {
                CbpconferId = this.CompactInfo.CbpconferId,
                CompactId = this.CompactInfo.CompactId,
                OppcsfcCompactId = this.CompactInfo.OppcsfcCompactId,
                RefbaseRate = vm.RefbaseRate,
                RefTerm = this.CompactInfo.RefTerm,
                ExchangeType = this.CompactInfo.ExchangeType,
                EntrustAmount = this.CompactInfo.CompactAmount,
                OpenDate = this.CompactInfo.OpenDate
            };
            var reply = await SecuUser.Api.RefExtConfirm(request);
            if(reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, MsgText.r8K4CQLdK8(141));
                return;
            }
            // The success text is a format string filled with the entrust number as
            // GetEntrustNoView renders it. The reload that follows brings the list up to date
            // after the declaration.
            MessageBox.Success(string.Format(MsgText.r8K4CQLdK8(170), this.GetEntrustNoView(reply.Response.EntrustNo)), MsgText.r8K4CQLdK8(1));
            await this.Refresh();
        }

        /// <summary>提前了结申报操作
        /// 
        /// </summary>
        public async void OnReport()
        {
            if (this.CompactInfo == null)
                return;

            var vm = new RefReportViewModel()
            {
                RefbaseRate = CompactInfo.RefbaseRate
            };
            this.WindowManager.ShowDialog(vm);
            if (vm.DialogResult != true)
                return;

            // Unlike the other request, this one sends an end date chosen in the dialog and leaves
            // out OppcsfcCompactId and RefTerm. PreendDate is the dialog date formatted with a
            // pattern and then parsed as an int, so the pattern must yield digits only.
            var request = new RefAdvanceReportRequest(this.SecuUser)
            {
                CbpconferId = this.CompactInfo.CbpconferId,
                CompactId = this.CompactInfo.CompactId,
                PreendDate = int.Parse(vm.PreendDate.ToString(MsgText.r8K4CQLdK8(195))),
                RefbaseRate = vm.RefbaseRate,
                ExchangeType = this.CompactInfo.ExchangeType,
                CompactAmount = this.CompactInfo.CompactAmount,
                OpenDate = this.CompactInfo.OpenDate
            };
            var reply = await SecuUser.Api.RefAdvanceReport(request);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, MsgText.r8K4CQLdK8(141));
                return;
            }
            MessageBox.Success(string.Format(MsgText.r8K4CQLdK8(170), this.GetEntrustNoView(reply.Response.EntrustNo)), MsgText.r8K4CQLdK8(1));
            await this.Refresh();
        }

        /// <summary>加载融券书面合约信息
        /// 
        /// </summary>
        /// <returns></returns>
        private async Task<List<RefLendCompactQryResponse>> LoadCompactInfos()
        {
            var list = new List<RefLendCompactQryResponse>();
            // Credit-account nodes query each exchange type separately. Every other node type
            // sends a single request with no exchange type.
            if (this.SecuUser.NodeType == NodeType.AccountCredit)
            {
                var request1 = new RefLendCompactQryRequest(this.SecuUser)
                {
                    ExchangeType = MsgText.r8K4CQLdK8(2776)
                };
                var reply1 = await this.SecuUser.Api.QueryRefLendCompact(request1);
                // A failed query shows an error message. The list then holds only the
                // exchanges that answered, and it is empty if none did.
                if (!reply1.HasError)
                    list.AddRange(reply1.Result);
                else
                    MessageBox.Error(reply1.ErrorInfo, MsgText.r8K4CQLdK8(141));

                // The second query runs even when the first one failed. Each failure gets its own
                // error message.
                var request = new RefLendCompactQryRequest(this.SecuUser)
                {
                    ExchangeType = MsgText.r8K4CQLdK8(2782)
                };
                var reply = await this.SecuUser.Api.QueryRefLendCompact(request);
                if (!reply.HasError)
                    list.AddRange(reply.Result);
                else
                    MessageBox.Error(reply.ErrorInfo, MsgText.r8K4CQLdK8(141));
            }
            else
            {
                // ExchangeType is left unset here, so the result depends on how the query treats a
                // missing exchange type.
                var request = new RefLendCompactQryRequest(this.SecuUser);
                var reply = await this.SecuUser.Api.QueryRefLendCompact(request);
                if (!reply.HasError)
                    list.AddRange(reply.Result);
                else
                    MessageBox.Error(reply.ErrorInfo, MsgText.r8K4CQLdK8(141));
            }
            return list;
        }

        /// <summary>订阅刷新消息
        /// 
        /// </summary>
        private void SubscribeRefreshMessage()
        {
            // The filter passes on only messages that carry this plugin's GroupId. The handler
            // starts Refresh and returns without waiting for it to finish.
            this.EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe((c) => this.Refresh(),
                c => c.GroupId == this.GroupId);
        }
    }
}
