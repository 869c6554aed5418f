/*
 * Lists the current user's margin securities in a grid and lets a row double-click hand that
 * security to an order panel. HandleQuery fetches the raw list through the user's API and, when
 * the last cash-group message chose group 2, passes it through the company-specific cash-group
 * conversion. Either way, the result goes through the company's GetMarginEnSloSecuInfos before it
 * replaces EnSloSecuInfos. A query runs when the panel opens and whenever a credit order,
 * cash-group or init-data message arrives.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Margin.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMarginEnSloSecuViewModel", typeof(IPlugin))]
    public partial class QueryMarginEnSloSecuViewModel : QueryPlugin
    {
        public ObservableCollection<MarginEnSloSecuResponse> EnSloSecuInfos
        {
            get { return GetValue(() => EnSloSecuInfos); }
            set { SetValue(() => EnSloSecuInfos, value); }
        }

        public MarginEnSloSecuResponse EnSloSecuInfo
        {
            get { return GetValue(() => EnSloSecuInfo); }
            set { SetValue(() => EnSloSecuInfo, value); }
        }

        /// <summary>
        /// Rebuilt on every query, so a failed query leaves it empty rather than holding the
        /// previous result.
        /// </summary>
        private List<MarginEnSloSecuResponse> enSloSecuInfosTemp;
        /// <summary>
        /// Starts false and is changed only by HandleCashGroupMsg; HandleQuery reads it to choose
        /// the conversion path.
        /// </summary>
        private bool _IsCashGroup2 = false;

        public QueryMarginEnSloSecuViewModel() : base()
        {
            enSloSecuInfosTemp = new List<MarginEnSloSecuResponse>();
            Init();
        }

        public ICommand RowDoubleClickCommand
        {
            // Each read of the property builds a new command bound to the row currently in
            // EnSloSecuInfo.
            get { return new DelegateCommand(OnRowDoubleClickCommand); }
        }

        #region 事件

        private void OnRowDoubleClickCommand()
        {
            HandleRowDoubleClick(EnSloSecuInfo);
        }

        #endregion

        #region init

        /// <summary>
        /// The init-data subscription is made here, while the two subscriptions in Init are made in
        /// the constructor.
        /// </summary>
        public override async void OnOpened()
        {
            SubscribeMessage<InitDataMessage>(HandleInitDataMessage);

            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            await HandleQuery();
        }

        protected override async Task HandleInit()
        {
            // Passes false so a failed query during init updates the grid silently instead of
            // showing an error box.
            await HandleQuery(false);
        }

        #endregion

        #region MessageHandle

        /// <summary>
        /// Credit orders (SecurityTradePanel) and the cash-group choice of the margin order panels
        /// (MarginEntrustPanel) both refresh the list.
        /// </summary>
        private void Init()
        {
            SubscribeMessage<CrdtEntrustedMessage>(DoHandleStreamCrdtEntrustedMessage, null, ThreadOption.UIThread);
            SubscribeMessage<MarginCashGroupMessage>(HandleCashGroupMsg, null, ThreadOption.UIThread);
        }

        private async void DoHandleStreamCrdtEntrustedMessage(CrdtEntrustedMessage message)
        {
            await OnRefresh();
        }

        private async void HandleCashGroupMsg(MarginCashGroupMessage message)
        {
            // Stored before the refresh so that the query started here already uses the new
            // cash-group choice.
            _IsCashGroup2 = message.IsCashGroupProp_2;
            await OnRefresh();
        }

        private async Task HandleQuery(bool isPopError = true)
        {
            enSloSecuInfosTemp = new List<MarginEnSloSecuResponse>();
            var reply = await GetEnSloSecuInfo();

            // On error, enSloSecuInfosTemp stays as the empty list created above.
            if (reply.HasError)
            {
                if (isPopError)
                    MessageBox.Error(string.Format("查询券信息错误!{0}", reply.ErrorInfo), "提示");
            }
            else
            {
                if (_IsCashGroup2)
                {
                    enSloSecuInfosTemp = await CompanyService.Instance.GetCompany(CreUser)
                    .GetMarginEnSloSecuCashGroupInfos(reply.Result);
                }
                else
                {
                    enSloSecuInfosTemp = new List<MarginEnSloSecuResponse>(reply.Result);
                }
            }
            // Runs on success and on error alike, so after a failure the grid shows whatever
            // GetMarginEnSloSecuInfos makes of an empty list.
            EnSloSecuInfos = new ObservableCollection<MarginEnSloSecuResponse>(CompanyService.Instance.GetCompany(CreUser)
                .GetMarginEnSloSecuInfos(enSloSecuInfosTemp));
        }
        #endregion

        #region 逻辑
        private async Task<Reply<MarginEnSloSecuResponse>> GetEnSloSecuInfo()
        {
            var request = new MarginEnSloSecuRequest(CreUser);
            return await CreUser.Api.QueryMarginEnSloSecu(request);
        }

        private async void HandleInitDataMessage(InitDataMessage message)
        {
            await OnHandleInit();
        }

        private void HandleRowDoubleClick(MarginEnSloSecuResponse info)
        {
            // A double-click with no selected row does nothing.
            if (info != null)
            {
                // Converts the row's exchange type into the market codes the quote lookup expects.
                var exchangeTypeCodes = Bribebex.PBOXFAST.Infrastructure.MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(info.ExchangeType);
                // Searches quotes by stock code within those markets, with 20 as the lookup's
                // numeric argument, and keeps only the first match.
                var snapshot = QuaberixContext.QuoteAdapter.GetKeyboradWizard(info.StockCode, 20, exchangeTypeCodes).FirstOrDefault();
                if (snapshot != null)
                {
                    // Publishes only when a quote was found, carrying the quote's product and
                    // market code, a fixed EntrustBS of '2' and this panel's GroupId.
                    EventAggregator
                        .GetEvent<PubSubEvent<PositionDoubleClickMessage>>()
                        .Publish(new PositionDoubleClickMessage()
                        {
                            QuoteCode = new QuoteCode(snapshot.ProdCode, snapshot.MarketCode),
                            EntrustBS = '2',
                            GroupId = GroupId,
                            Source = "SOURCE_PLACEHOLDER",
                        });
                }
            }
        }

        #endregion
    }
}
