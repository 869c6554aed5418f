/*
 * Loads the current user's deal records through the company service and shows them newest first in
 * a bound collection. When the view opens it refreshes once, then subscribes to timing-update
 * messages for the user's fund account and to init-data messages. Each of those messages triggers
 * the same refresh on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using QUABERIX.Adapter.Quote;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.ViewModels
{
  [Export("QuerySHLOFDealViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
  public class QuerySHLOFDealViewModel : QueryPlugin
  {
    public ObservableCollection<SecuprtDealQryResponse> DealInfos
    {
      get { return GetValue(() => DealInfos); }
      set { SetValue(() => DealInfos, value); }
    }

    public QuerySHLOFDealViewModel()
    {
      DealInfos = new ObservableCollection<SecuprtDealQryResponse>();
    }

    public override async void OnOpened()
    {
      await OnRefresh();
      // The filter drops timing updates meant for any other fund account.
      SubscribeMessage<TimingUpdateMessage>(OnMessageRecieved, m => m.FundAccount == SecuUser.FundAccount, ThreadOption.BackgroundThread);
      SubscribeMessage<InitDataMessage>((a) => OnMInitDataMessage(a), null, ThreadOption.BackgroundThread);
    }

    protected override async Task Refresh()
    {
      var result = new List<SecuprtDealQryResponse>();
      var request = new SecuprtDealQryRequest(SecuUser);
      // The entrust-property filter is made by formatting StrName.ARBG with three other StrName
      // values.
      request.EnEntrustProp = string.Format(StrName.ARBG, StrName.ARIG, StrName.ARHG, StrName.ARKG);

      var ret = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuprtDeal(Filter, request);
      // On an error or an empty reply, result stays empty, so the bound list is cleared.
      if (!ret.HasError && ret.Result.Count > 0)
      {
        result = ret.Result.OrderByDescending(d => d.BusinessId, new IntComparer()).ToList();
      }
      // The collection is replaced as a whole rather than edited in place.
      DealInfos = new ObservableCollection<SecuprtDealQryResponse>(result);
    }

    private async void OnMInitDataMessage(InitDataMessage msg)
    {
      await OnRefresh();
    }

    private async void OnMessageRecieved(TimingUpdateMessage msg)
    {
      await OnRefresh();
    }
  }
}
