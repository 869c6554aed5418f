using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 债券询价的买入进度、卖出进度（BondInquiryEntrustViewModel 直接创建的两个页签）：本屏询价面板所下的
    /// 债券交易委托（委托属性 "1"，即 BondInquiryEntrustPanelViewModel 下单所送），按买卖方向列出；
    /// 面板下单后发布的刷新消息令其重查。
    /// </summary>
    public abstract class BondQueryOfferOptimalListViewModel : QueryPlugin
    {
        /// <summary>询价委托的委托属性（BondInquiryEntrustPanelViewModel.Entrust 所送）</summary>
        internal const string InquiryEntrustProp = "1";

        private readonly char entrustBs;

        protected BondQueryOfferOptimalListViewModel(char entrustBs)
        {
            this.entrustBs = entrustBs;
            EntrustInfos = new ObservableCollection<BondTradeEntrustQryResponse>();
        }

        public ObservableCollection<BondTradeEntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        public override async void OnOpened()
        {
            SubscribeMessage<AHStockRefreshMessage>(async m => await OnRefresh(), m => m.GroupId == GroupId);
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            var infos = await CompanyService.Instance.GetCompany(SecuUser).GetBondTradeEntrustInfos(InquiryEntrustProp);
            EntrustInfos = new ObservableCollection<BondTradeEntrustQryResponse>(infos.Where(i => i.EntrustBS == entrustBs));
        }
    }

    /// <summary>买入进度</summary>
    public class BondQueryBidOfferOptimalListViewModel : BondQueryOfferOptimalListViewModel
    {
        public BondQueryBidOfferOptimalListViewModel() : base(EntrustBs.Buy)
        {
        }
    }

    /// <summary>卖出进度</summary>
    public class BondQuerySellOfferOptimalListViewModel : BondQueryOfferOptimalListViewModel
    {
        public BondQuerySellOfferOptimalListViewModel() : base(EntrustBs.Sell)
        {
        }
    }
}
