/*
 * Drives a swap user's contract screen. On open it picks a contract title from the user's node
 * type, then loads the contract list, from what SwapUser.TradeData already holds or by querying
 * the server, and selects the first entry. A chosen contract is copied into SwapUser.TradeData and
 * announced with a ContractChangeMessage. InitialPanels builds the query tabs and, unless the Swap
 * config's IsSwap attribute is "1", an entrust panel. UpdateGroup passes the group id on to
 * whichever panels exist.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.Windows.Input;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Swap.Models;
using Bribebex.Core;
using Bribebex.PTrade.Swap.ViewModels;

namespace Bribebex.PTrade.Swap.ViewModels
{
    /// <summary>
    /// MEF export under the contract name ReturnSwapViewModel; NonShared gives each import its own
    /// instance.
    /// </summary>
    [NeedUser(UserType = UserType.Swap)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ReturnSwapViewModel", typeof(IPlugin))]
    public class ReturnSwapViewModel : TradePlugin
    {
        /// <summary>
        /// Selected contract. It reaches SwapUser.TradeData only when a contract list loads or
        /// ContractChangedCommand runs.
        /// </summary>
        public SwapContractQryResponse ContractInfo
        {
            get { return GetValue(() => ContractInfo); }
            set { SetValue(() => ContractInfo, value); }
        }

        public ObservableCollection<SwapContractQryResponse> ContractInfos
        {
            get { return GetValue(() => ContractInfos); }
            set { SetValue(() => ContractInfos, value); }
        }

        /// <summary>
        /// Holds a progress note during a query, the error text after a failure, and an empty
        /// string once contracts load.
        /// </summary>
        public string NoticeText
        {
            get { return GetValue(() => NoticeText); }
            set { SetValue(() => NoticeText, value); }
        }

        /// <summary>
        /// Set true only after a failed contract query, and false again when the next query starts.
        /// </summary>
        public bool ShowRetry
        {
            get { return GetValue(() => ShowRetry); }
            set { SetValue(() => ShowRetry, value); }
        }

        /// <summary>
        /// Set in OnOpened and put into the progress and error texts of GenRefreshContractsCommand.
        /// </summary>
        public string ContractTitle
        {
            get { return GetValue(() => ContractTitle); }
            set { SetValue(() => ContractTitle, value); }
        }

        public ReturnSwapViewModel()
            : base()
        {
            // If the panels do not exist yet, the null-conditional calls in UpdateGroup skip them.
            UpdateGroup(189);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // With no swap user, no title is set and no contracts load.
            if (SwapUser == null) return;
            // Each known node type gets its own title; any other value falls through to the
            // generic title.
            if (SwapUser.SwapNodeType == SwapNodeType.上A)
            {
                ContractTitle = "“上缴店”合约";
            }
            else if (SwapUser.SwapNodeType == SwapNodeType.下A)
            {
                ContractTitle = "“下放店”合约";
            }
            else if (SwapUser.SwapNodeType == SwapNodeType.上B)
            {
                ContractTitle = "“上调店”合约";
            }
            else if (SwapUser.SwapNodeType == SwapNodeType.下B)
            {
                ContractTitle = "“下收店”合约";
            }
            else
            {
                ContractTitle = "其他合约";
            }
            
            // Runs after the title is chosen, because the notice and error texts include
            // ContractTitle.
            GenRefreshContractsCommand();

        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // EntrustPanel stays null when IsSwap is "1", so the null-conditional call is needed
            // here.
            EntrustPanel?.UpdateGroup(groupId);
            QueryGroupPanel?.UpdateGroup(groupId);
        }

        protected override void InitialPanels()
        {
            // IsSwap "1" gives four query panels and no entrust panel; any other value adds an
            // entrust panel and a fifth query panel.
            if (Global.SystemConfig.GetItem("Swap").GetAttribute("IsSwap") == "1")
            {
                // Each panel is resolved by export name, titled, has its own refresh hidden and is
                // appended in this order.
                this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
                var swapContractsPanel = IoC.Get<IPlugin>("QuerySwapContractViewModel") as IQueryPlugin;
                swapContractsPanel.Title = "上级合约查询";
                swapContractsPanel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(swapContractsPanel);

                var swapAllContractsPanel = IoC.Get<IPlugin>("AllSwapQueryPanelViewModel") as IQueryPlugin;
                swapAllContractsPanel.Title = "上级所有合约查询";
                swapAllContractsPanel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(swapAllContractsPanel);

                var swapReportsPanel = IoC.Get<IPlugin>("ReturnSwapReportQueryPanelViewModel") as IQueryPlugin;
                swapReportsPanel.Title = "上级申报单查询";
                swapReportsPanel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(swapReportsPanel);

                var swapDetailBillsPanel = IoC.Get<IPlugin>("ReturnSwapDetailQueryPanelViewModel") as IQueryPlugin;
                swapDetailBillsPanel.Title = "上级出入金明细查询";
                swapDetailBillsPanel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(swapDetailBillsPanel);
            }
            else
            {
                this.EntrustPanel = IoC.Get<IPlugin>("ReturnSwapEntrustPanelViewModel") as IEntrustPanel;
                this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
                var swapContractsPanel = IoC.Get<IPlugin>("QuerySwapContractViewModel") as IQueryPlugin;
                swapContractsPanel.Title = "上级合约查询";
                swapContractsPanel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(swapContractsPanel);

                var swapAllContractsPanel = IoC.Get<IPlugin>("AllSwapQueryPanelViewModel") as IQueryPlugin;
                swapAllContractsPanel.Title = "上级所有合约查询";
                swapAllContractsPanel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(swapAllContractsPanel);

                var swapReportsPanel = IoC.Get<IPlugin>("ReturnSwapReportQueryPanelViewModel") as IQueryPlugin;
                swapReportsPanel.Title = "上级申报单查询";
                swapReportsPanel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(swapReportsPanel);

                var swapDetailBillsPanel = IoC.Get<IPlugin>("ReturnSwapDetailQueryPanelViewModel") as IQueryPlugin;
                swapDetailBillsPanel.Title = "上级出入金明细查询";
                swapDetailBillsPanel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(swapDetailBillsPanel);

                // This back funds query panel exists only in the non-IsSwap branch.
                var backFundsReportsPanel = IoC.Get<IPlugin>("BackFundsFundsPanelViewModel") as IQueryPlugin;
                backFundsReportsPanel.Title = "上级追加保证金申报查询";
                backFundsReportsPanel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(backFundsReportsPanel);
            }
        }



        public ICommand RetryCommand
        {
            // Reruns the same load as OnOpened; the view can offer it once ShowRetry is true.
            get { return new DelegateCommand(GenRefreshContractsCommand); }
        }

        public ICommand ContractChangedCommand
        {
            get { return new DelegateCommand(SwapContractChangedCommandExecute); }
        }

        private void SwapContractChangedCommandExecute()
        {
            // TradeData is updated before publishing, so subscribers that read it on the message
            // see the new contract.
            SwapUser.TradeData.ContractInfo = ContractInfo;
            EventAggregator.GetEvent<PubSubEvent<ContractChangeMessage>>().Publish(new ContractChangeMessage());
        }


        //重置,重新获取合约信息
        private async void GenRefreshContractsCommand()
        {
            // An empty cached list triggers a server query; otherwise the cached list is reused
            // with no request.
            if (SwapUser.TradeData.GetContractInfos(null).Count == 0)
            {
                ShowRetry = false;
                NoticeText = string.Format("正在查询{0}, 请耐心等待...", ContractTitle);

                var reply = await SwapUser.TradeData.QueryContractInfo();
                // On failure the previous ContractInfos and selection stay in place; only the
                // notice and retry flag change.
                if (reply.HasError)
                {
                    MessageBox.Error(string.Format("获取{0}失败, 错误信息: {1}, 请点击下方重试", ContractTitle, reply.ErrorInfo), "提示");
                    ShowRetry = true;
                    NoticeText = reply.ErrorInfo;
                    return;
                }
                else
                {
                    // The list is read back from TradeData after the query instead of from the
                    // reply; FirstOrDefault gives null when it is still empty.
                    ContractInfos = SwapUser.TradeData.GetContractInfos(null);
                    ContractInfo = ContractInfos.FirstOrDefault();
                    SwapUser.TradeData.ContractInfo = ContractInfo;
                    NoticeText = string.Empty;
                }
            }
            else
            {
                // Same three steps as after a successful query, taken straight from the cache.
                ContractInfos = SwapUser.TradeData.GetContractInfos(null);
                ContractInfo = ContractInfos.FirstOrDefault();
                SwapUser.TradeData.ContractInfo = ContractInfo;
                NoticeText = string.Empty;
            }
        }

        //验证代码
        private async Task<Reply<SwapCodeQryResponse>> SwapCodeQry(SwapCodeQryRequest request)
        {
            // Passes the request to SwapUser.Api and returns its reply as is.
            return await SwapUser.Api.SwapCodeQry(request);
        }
    }
}
