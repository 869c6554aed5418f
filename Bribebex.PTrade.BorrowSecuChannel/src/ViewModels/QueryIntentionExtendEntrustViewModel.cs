/*
 * Lists intention borrowing extension entrusts and lets the user withdraw one from the list.
 * Refresh and withdrawal both go through the service assigned in the constructor: Refresh asks it
 * to reload the entrusts, and the withdraw command builds a request from the selected row and
 * sends it through the service's API. Errors from either path appear only as message boxes. A
 * successful withdrawal triggers another reload.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.BorrowSecuChannel.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.BorrowSecuChannel.ViewModels
{
    /// <summary>
    /// 意向借用延期委托查询
    /// </summary>
    [Export("QueryIntentionExtendEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryIntentionExtendEntrustViewModel : QueryPlugin
    {
        #region Ctor

        /// <summary>
        /// 构造
        /// </summary>
        public QueryIntentionExtendEntrustViewModel()
        {
            this.Title = "意向借用延期委托查询";
            // Set here so that Refresh and Withdraw can use it before any command runs.
            this.Service = IntentionSecuChannelService.Instance;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 业务服务
        /// </summary>
        public IntentionSecuChannelService Service
        {
            get
            {
                return this.GetValue(() => this.Service);
            }
            set
            {
                this.SetValue(() => this.Service, value);
            }
        }

        #endregion

        #region 查询

        /// <summary>
        /// 刷新意向借用延期委托数据
        /// </summary>
        protected override async Task Refresh()
        {
            //刷新委托
            var result = await this.Service.RefreshIntentionExtendEntrustInfos();
            // A failed refresh shows only the error text; nothing is thrown to the caller.
            if (result.HasError)
                MessageBox.Error(result.ErrorInfo, "错误");
        }

        #endregion

        #region 命令

        /// <summary>
        /// 撤单
        /// </summary>
        public ICommand WithdrawCommand
        {
            // Each read of this property wraps Withdraw in a new AsyncCommand, and the command
            // parameter must be an IntentionExtendEntrustQryResponse row.
            get { return new AsyncCommand<IntentionExtendEntrustQryResponse>(Withdraw); }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        /// <returns></returns>
        private async Task Withdraw(IntentionExtendEntrustQryResponse info)
        {
            //检查是否允许撤单
            if (!info.CanCancel)
            {
                MessageBox.Error("不允许撤单", "错误");
                return;
            }
            // Only the row's stock account and order id are passed on; no request is sent when
            // CanCancel is false.
            var result = await this.NoticeWithDrawRequest(info.StockAccount, info.OrderId);

            if (result.HasError)
                MessageBox.Error(result.ErrorInfo, "错误");
            else
            {
                MessageBox.Success(string.Format("撤单申请成功,订单号{0}", result.Response.OrderId), "信息");
                // The list is reloaded only after a successful withdrawal, and the result of this
                // reload is not checked.
                await this.Service.RefreshIntentionExtendEntrustInfos();
            }
        }

        /// <summary>
        /// 通知WithDrawRequest
        /// </summary>
        /// <param name="stockAccount"></param>
        /// <param name="orderId"></param>
        /// <returns></returns>
        private async Task<Reply<IntentionExtendWithdrawResponse>> NoticeWithDrawRequest(string stockAccount, string orderId)
        {
            // The request takes the service's User at the time of the call.
            var withDrawRequest = new IntentionExtendWithdrawRequest(this.Service.User)
            {
                StockAccount = stockAccount,
                OrderId = orderId
            };
            // The reply is returned unchanged, and Withdraw checks HasError on it.
            return await this.Service.Api.IntentionExtendWithdrawAsync(withDrawRequest);
        }
        #endregion
    }
}
