/*
 * Loads the current user's strategy-mall orders whose pay flag is "N" and shows them in a list.
 * LoadData clears a shared error buffer and result list, then runs two queries one after the other
 * through the same API call: a plain one and one with strategy type '1'. Each query adds its
 * filtered rows or its error text to those shared buffers. The bound collection is replaced only
 * after both queries finish, and any errors are shown together in one message box.
 */
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Bribebex.PTrade.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 我的策略商城订单查询界面的后台逻辑代码
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMyStrategyMallOrderViewModel", typeof(IPlugin))]
    public class QueryMyStrategyMallOrderViewModel : QueryPlugin
    {
        /// <summary>
        /// 获取或设置未支付的策略订单集合
        /// </summary>
        public ObservableCollection<StratetgyMallMenuResponse> MyStrategyMallOrderInfos { get { return GetValue(() => MyStrategyMallOrderInfos); } set { SetValue(() => MyStrategyMallOrderInfos, value); } }

        /// <summary>
        /// 错误
        /// </summary>
        private StringBuilder Error;

        /// <summary>
        /// 未支付的策略订单
        /// </summary>
        private List<StratetgyMallMenuResponse> ResultList;

        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryMyStrategyMallOrderViewModel()
        {

        }

        /// <summary>
        /// OnOpened后续处理
        /// </summary>
        public async override void OnOpened()
        {
            await OnRefresh();

            // The subscription is made only after the first load has been awaited, and its handler
            // runs on a background thread.
            SubscribeMessage<InitDataMessage>(OnInitData, null, ThreadOption.BackgroundThread);
        }

        protected async override Task Refresh()
        {
            await LoadData();
        }

        protected async override Task HandleInit()
        {
            await LoadData();
        }

        async Task LoadData()
        {
            // Both buffers are recreated on every load, so rows and errors from an earlier run
            // never carry over.
            Error = new StringBuilder();

            ResultList = new List<StratetgyMallMenuResponse>();

            await QueryStrategyOrders();

            await QueryFollowStrategyOrders();

            // Built from the finished list, so the view receives every row at once, plain orders
            // first and follow-strategy orders after them. If both queries fail, the two error
            // lines are shown in one message.
            MyStrategyMallOrderInfos = new ObservableCollection<StratetgyMallMenuResponse>(ResultList);

            if (!string.IsNullOrEmpty(Error.ToString()))
            {
                MessageBox.Error(Error.ToString(), "错误");//弹出错误信息
            }
        }

        async Task QueryStrategyOrders()
        {
            StratetgyMallMenuRequest request = new StratetgyMallMenuRequest(SecuUser)
            {
                QueryFlag = "N",
            };

            var reply = await QueryStrategyMallMenu(request);

            if (!reply.HasError)
            {
                // Only rows with pay flag "N" are kept. A failed reply adds no rows, only an error
                // line.
                var response = reply.Result.Where(r => r.StrategyPayFlag == "N");

                if (response.Count() > 0)
                {
                    ResultList.AddRange(response);
                }
            }
            else
            {
                Error.AppendLine(reply.ErrorInfo);
            }
        }

        async Task QueryFollowStrategyOrders()
        {
            // This request matches the plain query except for MarkStrategyType '1'.
            StratetgyMallMenuRequest request = new StratetgyMallMenuRequest(SecuUser)
            {
                MarkStrategyType = '1',
                QueryFlag = "N"
            };

            var reply = await QueryStrategyMallMenu(request);

            if (!reply.HasError)
            {
                var response = reply.Result.Where(r => r.StrategyPayFlag == "N");

                if (response.Count() > 0)
                {
                    ResultList.AddRange(response);
                }
            }
            else
            {
                Error.AppendLine(reply.ErrorInfo);
            }
        }

        async Task<Reply<StratetgyMallMenuResponse>> QueryStrategyMallMenu(StratetgyMallMenuRequest request)
        {
            var reply = await SecuUser.Api.QueryStrategyMallMenu(request);

            return reply;
        }

        async void OnInitData(InitDataMessage message)
        {
            await OnHandleInit();
        }
    }
}
