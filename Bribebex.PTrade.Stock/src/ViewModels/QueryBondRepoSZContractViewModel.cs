/*
 * Lists contracts from the trading API, filtered by a chosen business-status key and a fixed
 * contract status, and sends either a deal declaration or a delete order for one of them. Changing
 * the selected status refetches through the SetValue callback. Opening the view refreshes once,
 * then refreshes again on timing messages for this account. Init must run in the constructor
 * before any Refresh, because Refresh reads the selected status key without a null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// MEF exports this under a named IPlugin contract, and NonShared gives every import its own
    /// instance, so each opened view holds its own subscription and selection.
    /// </summary>
    [Export("QueryBondRepoSZContractViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryBondRepoSZContractViewModel : QueryPlugin
    {
        /// <summary>
        /// One entry in the status picker: the key goes into requests and the value is the display
        /// text.
        /// </summary>
        public class EntrustPropInfo
        {
            public string EntrustPropKey { get; set; }

            public string EntrustPropValue { get; set; }
        }

        public ObservableCollection<EntrustPropInfo> ClickEntrustPropInfos
        {
            get { return GetValue(() => ClickEntrustPropInfos); }
            set { SetValue(() => ClickEntrustPropInfos, value); }
        }

        public EntrustPropInfo ClickEntrustPropInfo
        {
            get { return GetValue(() => ClickEntrustPropInfo); }
            set
            {
                // Do is passed as the change callback, so picking another status reloads the list
                // for that key.
                SetValue(
                    () => ClickEntrustPropInfo,
                    value,
                    Do);
            }
        }
        public ObservableCollection<ExtfinContractQyrResponse> ContractInfos
        {
            get { return GetValue(() => ContractInfos); }
            set { SetValue(() => ContractInfos, value); }
        }

        public ExtfinContractQyrResponse ContractInfo
        {
            get { return GetValue(() => ContractInfo); }
            set { SetValue(() => ContractInfo, value); }
        }

        public QueryBondRepoSZContractViewModel()
        {
            ContractInfos = new ObservableCollection<ExtfinContractQyrResponse>();
            Init();
        }

        /// <summary>
        /// The first load finishes before timed refreshes are subscribed, so they do not start
        /// against an empty list.
        /// </summary>
        public async override void OnOpened()
        {
            await OnRefresh();
            TimingUpdate();
        }

        protected async override Task Refresh()
        {
            // ClickEntrustPropInfo is used without a null check here; Init guarantees it is set,
            // so clearing it would throw.
            var reply =
                await
                    SecuUser.Api.QueryExtfinContract(new ExtfinContractQyrRequest(SecuUser)
                    {
                        EnBusinessStatus = ClickEntrustPropInfo.EntrustPropKey,
                        EnContractStatus = "1"
                    });

            // On error the previous list stays on screen rather than being cleared.
            if (!reply.HasError)
            {
                // The whole collection is replaced, not edited in place, so bindings see one
                // property change.
                ContractInfos = new ObservableCollection<ExtfinContractQyrResponse>(reply.Result);
            }
        }

        public AsyncCommand<ExtfinContractQyrResponse> BprEntrustCommand
        {
            // Each get builds a new command instance around BprEntrust.
            get { return new AsyncCommand<ExtfinContractQyrResponse>(BprEntrust); }
        }

        private async Task BprEntrust(ExtfinContractQyrResponse ContractInfo)
        {
            if (ContractInfo == null)
            {
                MessageBox.Info("请选择合约", "删单");
                return;
            }
            // The action depends on the status filter, not on the contract: key "0721" sends a
            // deal declaration, and every other key sends a delete. With the default key "0709", a
            // click goes to ExtfinBprBou.
            if (ClickEntrustPropInfo.EntrustPropKey == "0721")
            {
                await ExtfinCbsbprbou(ContractInfo);
            }
            else
            {
                await ExtfinBprBou(ContractInfo);
            }
        }

        //成交申报
        private async Task ExtfinCbsbprbou(ExtfinContractQyrResponse ContractInfo)
        {
            // The confirm prompt only appears when the BondTrade_DangerConfirm setting is true;
            // answering No stops before the dialog.
            if (SettingService.Read<bool>("BondTrade_DangerConfirm")
                && MessageBox.Confirm("确认成交申报，原合同编号为" + ContractInfo.OrigReportID + "的合约？", "提示") == MessageBoxResult.No)
                return;

            var ConnfirmWindowsView = new BondTradeBtjComfirmViewModel()
            {
                OppoBondInvestorType = ContractInfo.OppoBondInvestorType,
                WindowTitle = "成交申报"
            };
            var result = WindowManager.ShowDialog(ConnfirmWindowsView, null, true, false);

            // ShowDialog returns a nullable bool, so both false and null cancel the request.
            if (result == true)
            {
                // The contract supplies the report ID and rate, and the dialog supplies the remark
                // and CbpconferId.
                var request = new ExtfinCbsBprBpuEntrustRequest(SecuUser)
                {
                    OrigReportId = ContractInfo.OrigReportID,
                    ExpireYearRate = ContractInfo.ExpireYearRate,
                    Remark = ConnfirmWindowsView.Remark,
                    CbpconferId = ConnfirmWindowsView.CbpconferId

                };
                var reply = await SecuUser.Api.ExtfinCbsBprBpuEntrust(request);
                if (reply.HasError)
                {
                    //error
                    SettingService.LoadEntrustFailSound(true);
                    MessageBox.Error(reply.ErrorInfo, "委托失败");
                }
                else
                {
                    //success
                    SettingService.LoadEntrustSuccessSound(true);
                    MessageBox.Success(string.Format("委托成功，委托号【{0}】", GetEntrustNoView(reply.Response.EntrustNo)), "委托成功");
                }

            }
        }

        //删单
        private async Task ExtfinBprBou(ExtfinContractQyrResponse ContractInfo)
        {
            if (SettingService.Read<bool>("BondTrade_DangerConfirm")
               && MessageBox.Confirm("确认删单，原合同编号为" + ContractInfo.OrigReportID + "的合约？", "提示") == MessageBoxResult.No)
                return;

            // The contract's InitDate is sent as the original date together with its report ID.
            var request = new ExtfinBprEntrustRequest(SecuUser)
            {
                OrigReportId = ContractInfo.OrigReportID,
                OriginalDate = ContractInfo.InitDate
            };
            var reply = await SecuUser.Api.ExtfinBprEntrust(request);
            if (reply.HasError)
            {
                //error
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(reply.ErrorInfo, "委托失败");
            }
            else
            {
                //success
                SettingService.LoadEntrustSuccessSound(true);
                MessageBox.Success(string.Format("委托成功，委托号【{0}】", GetEntrustNoView(reply.Response.EntrustNo)), "委托成功");
            }
        }

        /// <summary>
        /// Because this is async void, Do can use it as a plain callback, but the caller cannot
        /// await it or catch its failures.
        /// </summary>
        private async void RefreshContracts()
        {
            await OnRefresh();
        }

        //定时刷新
        private void TimingUpdate()
        {
            // The handler runs on a background thread and only for messages whose FundAccount
            // equals this user's account.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(async x =>
            {
                await OnRefresh();
            }, x =>
            {
                return x.FundAccount == this.SecuUser.FundAccount;
            }, ThreadOption.BackgroundThread);
        }


        //初始化
        private void Init()
        {
            var lEntrustPropInfos = new List<EntrustPropInfo>();

            var tEntrustNoInfo0 = new EntrustPropInfo()
            {
                EntrustPropKey = "0709",
                EntrustPropValue = "成交申报"
            };
            var tEntrustNoInfo1 = new EntrustPropInfo()
            {
                EntrustPropKey = "2201",
                EntrustPropValue = "待确认确定申请已经发送"
            };
            var tEntrustNoInfo2 = new EntrustPropInfo()
            {
                EntrustPropKey = "0721",
                EntrustPropValue = "已删单"
            };
            var tEntrustNoInfo3 = new EntrustPropInfo()
            {
                EntrustPropKey = "2202",
                EntrustPropValue = "待确认拒绝申请已经发送"
            };

            lEntrustPropInfos.Add(tEntrustNoInfo0);
            lEntrustPropInfos.Add(tEntrustNoInfo1);
            lEntrustPropInfos.Add(tEntrustNoInfo2);
            lEntrustPropInfos.Add(tEntrustNoInfo3);

            ClickEntrustPropInfos = new ObservableCollection<EntrustPropInfo>(lEntrustPropInfos);
            // Selecting index 0 ("0709") goes through the setter, so its callback runs the first
            // contract load.
            ClickEntrustPropInfo = ClickEntrustPropInfos[0];
        }

        /// <summary>
        /// Wraps RefreshContracts as the parameterless callback that the ClickEntrustPropInfo
        /// setter passes to SetValue.
        /// </summary>
        private void Do()
        {
            RefreshContracts();
        }

    }
}
