/*
 * Queries quote details for a date range and lets the user deal on or withdraw a quote. The range
 * is held as two eight-digit integers, both set to today on creation. Opening the screen, the
 * query command, a matching refresh message and a successful withdrawal each lead to the same
 * query. That query passes the range to the shared OTCSwapService instance, so this view model
 * never holds the results itself.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    /// <summary>
    /// 报价明细查询
    /// </summary>
    [Export("QueryOTCAskPriceViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOTCAskPriceViewModel : OTCSwapPlugin
    {

        /// <summary>
        /// 开始日期 8位数字
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        /// <summary>
        /// 结束日期 8位数字
        /// </summary>
        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        public QueryOTCAskPriceViewModel()
        {
            // Formatting as yyyyMMdd and parsing gives an integer whose numeric order matches
            // calendar order, so the first query covers only the current day.
            BeginDate = EndDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
        }

        public override async void OnOpened()
        {
            // Opening the screen runs the same query as the base class's refresh path.
            await Refresh();
        }

        #region implements OTCSwapPlugin
        protected override async Task Refresh()
        {
            await QueryAskPriceInfo();
        }



        protected override void RegisterMessages()
        {
            // A refresh message is acted on only when its title matches this screen and today's
            // yyyyMMdd value lies inside the selected range, so a range that excludes today
            // ignores every broadcast.
            EventAggregator.GetEvent<PubSubEvent<RefreshInfoMessage>>().Subscribe(async (msg) =>
            {
                var now = DateTime.Now;
                var date = int.Parse(now.ToString("yyyyMMdd"));
                if (msg.QryPluginTitle.Equals("报价明细查询") && date >= BeginDate && date <= EndDate)
                {
                    await QueryAskPriceInfo();
                }
            });
        }
        #endregion

        #region commands
        /// <summary>
        /// 查询报价明细
        /// </summary>
        public AsyncCommand QueryAskPriceInfoCommand
        {
            get
            {
                // A new command is built on each read, and it always queries with the current
                // BeginDate and EndDate values.
                return new AsyncCommand(QueryAskPriceInfo);
            }
        }
        /// <summary>
        /// 报价成交
        /// </summary>
        public DelegateCommand<OTCSwapAskPriceQryResponse> AskPriceToDealCommand
        {
            get
            {
                return new DelegateCommand<OTCSwapAskPriceQryResponse>((askPriceInfo) =>
                {
                    // The selected quote row is handed to the deal dialog.
                    var viewModel = new AskPriceToDealViewModel(askPriceInfo);
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }
        /// <summary>
        /// 报价撤销
        /// </summary>
        public DelegateCommand<OTCSwapAskPriceQryResponse> WithdrawCommand
        {
            get
            {
                return new DelegateCommand<OTCSwapAskPriceQryResponse>(async (askPriceInfo) =>
                {
                    // The withdrawal identifies the quote by the row's init date, serial number
                    // and quote number.
                    var request = new OTCSwapAskPriceWithdrawRequest(OTCSwapUser)
                    {
                        InitDate = askPriceInfo.InitDate,
                        SerialNo = askPriceInfo.SerialNo,
                        OptquoteNo = askPriceInfo.OptquoteNo
                    };
                    var response = await OTCSwapRequestAsync(request);
                    // When the withdrawal fails, the error is shown and the method returns early,
                    // so the list is not refreshed.
                    if (response.HasError)
                    {
                        MessageBox.Error(response.ErrorInfo, "报价明细查询");
                        return;
                    }

                    MessageBox.Success("报价撤销成功！", "操作成功");

                    //刷新窗体
                    await QueryAskPriceInfo();
                });
            }
        }

        /// <summary>
        /// 查询报价明细
        /// </summary>
        private async Task QueryAskPriceInfo()
        {
            // Results land in the shared service rather than being returned here.
            await OTCSwapService.Instance.RefreshAskPriceInfos(BeginDate, EndDate);
        }

        private async Task<Reply<OTCSwapAskPriceWithdrawResponse>> OTCSwapRequestAsync(OTCSwapAskPriceWithdrawRequest request)
        {
            return await OTCSwapUser.Api.OTCSwapAskPriceWithdraw(request);
        }
        #endregion
    }
}
