/*
 * Lists this user's repo deals from one trade API query and lets the user send a follow-up order
 * for a chosen deal. Opening the view loads the list first, then subscribes to timing messages so
 * that later refreshes follow the user's fund account. The order command opens a settings dialog,
 * builds the request from the dialog's values plus the chosen deal's date and report id, and
 * reports the reply with a sound and a message box.
 */
using System;
using System.Linq.Expressions;
using System.Timers;
using System.Collections.ObjectModel;
using Bribebex.WPF.Controls;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using System.Reflection;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new view model for each import, so each opened view has its own
    /// list and subscription.
    /// </summary>
    [Export("QueryBondRepoSZCbsBprBptViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryBondRepoSZCbsBprBptViewModel : QueryPlugin
    {
        public QueryBondRepoSZCbsBprBptViewModel()
        {
            CbsBprBptInfos = new ObservableCollection<ExtfinCbsBprBptQyrResponse>();
        }

        /// <summary>
        /// The first load is awaited before subscribing, so a timing message cannot start a refresh
        /// while the initial one is still running.
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
            RegisterQueueMessage();
        }

        protected override async System.Threading.Tasks.Task Refresh()
        {
            var reply = await this.SecuUser.Api.QueryExtfinCbsBprBpt(new ExtfinCbsBprBptQyrRequest(SecuUser));
            if (!reply.HasError)
            {
                CbsBprBptInfos = new ObservableCollection<ExtfinCbsBprBptQyrResponse>(reply.Result);
            }
        }

        public ObservableCollection<ExtfinCbsBprBptQyrResponse> CbsBprBptInfos
        {
            get { return GetValue(() => CbsBprBptInfos); }
            set { SetValue(() => CbsBprBptInfos, value); }
        }

        public ExtfinCbsBprBptQyrResponse CbsBprBptInfo
        {
            get { return GetValue(() => CbsBprBptInfo); }
            set { SetValue(() => CbsBprBptInfo, value); }
        }

        public AsyncCommand<ExtfinCbsBprBptQyrResponse> CbsBprBptCommand
        {
            get
            {
                // A new command is built on each property read, and its lambda parameter hides the
                // CbsBprBptInfo property, so the deal comes from the command parameter, not the
                // selected row.
                return new AsyncCommand<ExtfinCbsBprBptQyrResponse>(async (CbsBprBptInfo) =>
                {
                    if (CbsBprBptInfo == null)
                    {
                        MessageBox.Info("没有选中成交成份，请选中成交成份进行操作", "警告");
                        return;
                    }
                    {
                        var extFm = new ExtfinCbsSetViewModel();
                        this.WindowManager.ShowDialog(extFm);
                        // DialogResult is a nullable bool, so both a null and a false result skip
                        // the order.
                        if (extFm.DialogResult == true)
                        {
                            ExtfinCbsEntrustRequest rq = new ExtfinCbsEntrustRequest(SecuUser)
                            {
                                DateBack =Int32.Parse(extFm.RepurchaseDate.ToString("yyyyMMdd")),
                                EntrustBalance = extFm.EntrustBalance,
                                ExpireYearRate = extFm.ExpireYearRate,
                                OriginalDate = CbsBprBptInfo.EntrustDate,
                                OrigReportId = CbsBprBptInfo.OrigReportID,
                                EntrustBs = '1',
                                GraceDays = extFm.GraceDays,
                                DisposalFlag = extFm.DisposalFlag ? 1 : 0,
                                CbpconferId = extFm.CbpconferId, 
                            };

                            var reply = await SecuUser.Api.ExtfinCbsEntrust(rq);

                            if (reply.HasError)
                            {
                                SettingService.LoadEntrustFailSound(false); 
                                MessageBox.Error(reply.ErrorInfo, "报价失败");
                            }
                            else
                            {
                                SettingService.LoadEntrustSuccessSound(false); 
                                MessageBox.Success(string.Format("合同序列号：{0} 委托成功", GetEntrustNoView(reply.Response.EntrustNo)), "报价成功");
                            }
                        }
                    }
                });
            }
        }

        private void RegisterQueueMessage()
        {
            // The filter passes only messages for this user's fund account, and the handler runs
            // on the UI thread because it replaces a bound collection.
            this.EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(async (e) =>
            {
                await OnRefresh();
            },
             (e) =>
             {
                 return e.FundAccount == this.SecuUser.FundAccount;
             }, ThreadOption.UIThread);

        }
    }
}
