/*
 * Shows trading account rows bound through the shared OTC fund service instance and turns a
 * double-click on a row into a redeem choice for that product. The handler publishes an
 * OTCCodeInputMessage on the event aggregator. The message carries the row's TA number and product
 * code, the Redeem entrust mode, this view's GroupId and the view itself as source, so any
 * subscriber to that event receives the selection.
 */
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 持有人
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryOTCTransRelaViewModel", typeof(IPlugin))]
    public class QueryOTCTransRelaViewModel : QueryPlugin
    {
        /// <summary>
        /// 基金配置
        /// </summary>
        public OTCFundService Service
        {
            // Exposes the singleton service as a bindable property so the view can bind to data
            // held on the service itself; the constructor assigns it once.
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        /// <summary>
        /// 行双击时发生
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            // A new typed command is created on each read, and the double-clicked row item arrives
            // as its parameter.
            get { return new DelegateCommand<SecumProCodeQryResponse>(OnRowDoubleClick); }
        }

        /// <summary>
        /// 行双击时事件
        /// </summary>
        /// <param name="response"></param>
        void OnRowDoubleClick(SecumProCodeQryResponse response)
        {
            // A double-click that yields no row item publishes nothing.
            if (response == null)
            {
                return;
            }
            //发布证券选择事件
            EventAggregator.GetEvent<PubSubEvent<OTCCodeInputMessage>>()
                .Publish(new OTCCodeInputMessage()
                            {
                                SwitchCode = new OTCCode() { ProdtaNo = response.ProdtaNo, ProdCode = response.ProdCode },
                                EntrustMode = EntrustMode.Redeem,
                                GroupId = GroupId,
                                Source = this
                            });
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryOTCTransRelaViewModel()
        {
            Title = "交易账户列表";
            Service = OTCFundService.Instance;
        }
    }
}
