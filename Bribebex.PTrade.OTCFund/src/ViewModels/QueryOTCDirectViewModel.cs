using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryOTCDirectViewModel", typeof(IPlugin))]
    public class QueryOTCDirectViewModel : QueryPlugin
    {
        public QueryOTCDirectViewModel()
        {
            this.Title = UIStringResources.GetString("UFundDirectMangt");
            this.DirectInfos = new ObservableCollection<OTCDirectQryResponse>();

            // OperatorKind '1' shows trader actions and '0' auditor actions; any other kind or a
            // null operator shows neither unless direct mode applies below.
            this.ShowTrader = (Global.OTCOperator?.OperatorKind == '1');
            this.ShowAuditer = (Global.OTCOperator?.OperatorKind == '0');

            // In direct mode every operator who is not kind '1' is treated as an auditor,
            // including one with no OTCOperator, so the auditor flag set just above is overridden
            // here.
            if (Global.IsOTCDirectMode)
            {
                ShowTrader = (Global.OTCOperator?.OperatorKind == '1');
                ShowAuditer = !ShowTrader;
            }
            else
            {
                // Outside direct mode only ShowFund is set; trader and auditor flags keep the
                // values derived from OperatorKind above.
                ShowFund = true;
            }
        }

        #region bind props
        public ObservableCollection<OTCDirectQryResponse> DirectInfos
        {
            get { return GetValue(() => DirectInfos); }
            set { SetValue(() => DirectInfos, value); }
        }


        public bool ShowFund
        {
            get { return GetValue(() => ShowFund); }
            set { SetValue(() => ShowFund, value); }
        }
        public bool ShowTrader
        {
            get { return GetValue(() => ShowTrader); }
            set { SetValue(() => ShowTrader, value); }
        }
        public bool ShowAuditer
        {
            get { return GetValue(() => ShowAuditer); }
            set { SetValue(() => ShowAuditer, value); }
        }
        #endregion

        /// <summary>
        /// async void lets the override keep its void signature; exceptions from the refresh are
        /// not returned to the caller.
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
        }

        #region msg
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // Only entrusted-order messages with Type '1' trigger a refresh, and the handler runs
            // on the UI thread because Refresh replaces a bound collection.
            this.SubscribeMessage<OTCEntrustedMessage>(
                async (msg) => { await OnRefresh(); },
                (msg) => msg.Type == '1',
                ThreadOption.UIThread);
        }
        #endregion

        protected override async Task Refresh()
        {
            // The null-conditional access lets the query run with null credentials when no OTC
            // operator is set, unlike Withdraw, OpDirect and Excute, which dereference
            // Global.OTCOperator directly.
            var reply = await QueryDirect(Global.OTCOperator?.OperatorNo, Global.OTCOperator?.OpPassword);
            if (!reply.HasError)
                this.DirectInfos = new ObservableCollection<OTCDirectQryResponse>(reply.Result.Where(Lists).OrderByDescending(i => i.InitDate).ThenByDescending(i => i.DirectNo));
            else
                MessageBox.Error(reply.ErrorInfo, UIStringResources.GetString("UTip"));
        }

        /// <summary>
        /// Whether the list shows a direct order of the reply: every one here.
        /// </summary>
        protected virtual bool Lists(OTCDirectQryResponse info) => true;

        #region cmds

        public ICommand WithdrawCommand
        {
            // Each read of this property builds a new command instance.
            get
            {
                return new AsyncCommand<OTCDirectQryResponse>(async (info) =>
                {
                    // A null row parameter does nothing, so the command is harmless when no row is
                    // selected.
                    if (info == null) return;
                    if (MessageBox.Confirm(string.Format(UIStringResources.GetString("ConfirmWithdrawDirect"), info.InitDate, info.DirectNo), UIStringResources.GetString("UConfim1")) == MessageBoxResult.Yes)
                    {
                        var reply = await Withdraw(info.InitDate, info.DirectNo);
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo, UIStringResources.GetString("UTip"));
                            return;
                        }
                        else
                        {
                            MessageBox.Success(UIStringResources.GetString("OperationSuc"), UIStringResources.GetString("UPrompt"));
                        }

                        // The list is reloaded only after a successful withdraw; the error branch
                        // returns before it.
                        await OnRefresh();
                    }
                });
            }
        }

        public ICommand AuditPassCommand
        {
            get
            {
                return new AsyncCommand<OTCDirectQryResponse>(async (info) =>
                {
                    if (info == null) return;

                    // OpFlag '0' is sent for approve and '1' for reject; the same value goes to
                    // the notice dialog and to the audit request, so both must stay in step.
                    var opFlag = '0';
                    var window = new DirectAuditNoticeViewModel() { OpFlag = opFlag, InitDate = info.InitDate, DirectNo = info.DirectNo };
                    // ShowDialog returns a nullable bool; a cancelled or closed dialog (false or
                    // null) sends nothing.
                    if (WindowManager.ShowDialog(window) != true)
                        return;

                    // The remark comes from the dialog after it closes, so it is read only on
                    // confirmation.
                    var reply = await OpDirect(info.InitDate, info.DirectNo, opFlag, window.Remark);
                    if (reply.HasError)
                    {
                        MessageBox.Error(reply.ErrorInfo, UIStringResources.GetString("UTip"));
                        return;
                    }

                    await OnRefresh();
                });
            }
        }

        public ICommand AuditRefuseCommand
        {
            get
            {
                return new AsyncCommand<OTCDirectQryResponse>(async (info) =>
                {
                    if (info == null) return;

                    var opFlag = '1';
                    var window = new DirectAuditNoticeViewModel() { OpFlag = opFlag, InitDate = info.InitDate, DirectNo = info.DirectNo };
                    if (WindowManager.ShowDialog(window) != true)
                        return;

                    var reply = await OpDirect(info.InitDate, info.DirectNo, opFlag, window.Remark);
                    if (reply.HasError)
                    {
                        MessageBox.Error(reply.ErrorInfo, UIStringResources.GetString("UTip"));
                        return;
                    }

                    await OnRefresh();
                });
            }
        }

        public ICommand ExcuteCommand
        {
            get
            {
                return new AsyncCommand<OTCDirectQryResponse>(async (info) =>
                {
                    if (info == null) return;
                    if (MessageBox.Confirm(string.Format(UIStringResources.GetString("ConfirmExDirect"), info.InitDate, info.DirectNo), UIStringResources.GetString("UConfim1")) == MessageBoxResult.Yes)
                    {
                        var reply = await Excute(info.InitDate, info.DirectNo);
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo, UIStringResources.GetString("UTip"));
                            return;
                        }
                        // Unlike withdraw, a successful execute shows no success message and goes
                        // straight to the refresh.
                        await OnRefresh();
                    }
                });
            }
        }

        #endregion 

        #region operations

        /// <summary>
        /// Passes the operator number and password given by the caller; the result rows are sorted
        /// by Refresh, not here.
        /// </summary>
        private async Task<Reply<OTCDirectQryResponse>> QueryDirect(string operatorNo, string opPasssword)
        {
            var request = new OTCDirectQryRequest(this.SecuUser)
            {
                OperatorNo = operatorNo,
                OpPassword = opPasssword,
            };
            
            var reply = await OTCFundService.Instance.Api.OTCDirectQry(request);
            return reply;
        }

        private async Task<Reply<OTCDirectWithdrawResponse>> Withdraw(int initDate, int directNo)
        {
            // Every write request carries the current operator's number and password together with
            // the instruction key, InitDate plus DirectNo, that identifies one instruction.
            var request = new OTCDirectWithdrawRequest(this.SecuUser)
                {
                    OperatorNo = Global.OTCOperator.OperatorNo,
                    OpPassword = Global.OTCOperator.OpPassword,
                    InitDate = initDate,
                    DirectNo = directNo
                };

            var reply = await OTCFundService.Instance.Api.OTCDirectWithdraw(request);
            return reply;
        }

        private async Task<Reply<OTCDirectAuditResponse>> OpDirect(int initDate, int directNo, char opFlag, string remark)
        {
            var request = new OTCDirectAuditRequest(this.SecuUser)
            {
                OperatorNo = Global.OTCOperator.OperatorNo,
                OpPassword = Global.OTCOperator.OpPassword,
                InitDate = initDate,
                DirectNo = directNo,
                OpFlag = opFlag,
                Remark = remark
            };

            var reply = await OTCFundService.Instance.Api.OTCDirectAudit(request);
            return reply;
        }

        private async Task<Reply<OTCDirectExcuteResponse>> Excute(int initDate, int directNo)
        {
            var request = new OTCDirectExcuteRequest(this.SecuUser)
            {
                OperatorNo = Global.OTCOperator.OperatorNo,
                OpPassword = Global.OTCOperator.OpPassword,
                InitDate = initDate,
                DirectNo = directNo,
                // The execute request names the instruction by its order number.
                OrderNo = directNo
            };

            var reply = await OTCFundService.Instance.Api.OTCDirectExcute(request);
            return reply;
        }

        #endregion

    }
}
