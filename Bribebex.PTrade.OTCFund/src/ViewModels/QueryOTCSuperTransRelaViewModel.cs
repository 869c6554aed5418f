/*
 * Lists the current user's OTC super transfer relations and lets a double-clicked row send its
 * product codes to order entry. Opening the plugin awaits the base OnRefresh, and the Refresh
 * override queries the API through the OTCFundService singleton. On success it rebinds the list;
 * on failure it shows the error. The row command publishes an OTCCodeInputMessage with the row's
 * product and switch codes, marked as a purchase order and tagged with this plugin's GroupId.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
  [Export("QueryOTCSuperTransRelaViewModel", typeof(IPlugin))]
  [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
  public class QueryOTCSuperTransRelaViewModel : QueryPlugin
  {
    public QueryOTCSuperTransRelaViewModel()
    {
      Title = "OTC Super Transfer Relation";
      SuperTransRelaInfos = new ObservableCollection<ExtProdSuperTransRelaQryResponse>();
    }

    public ObservableCollection<ExtProdSuperTransRelaQryResponse> SuperTransRelaInfos
    {
      get { return GetValue(() => SuperTransRelaInfos); }
      set { SetValue(() => SuperTransRelaInfos, value); }
    }

    /// <summary>
    /// Starts loading the list as soon as the plugin is opened.
    /// </summary>
    public override async void OnOpened()
    {
      await OnRefresh();
    }

    protected override async Task Refresh()
    {
      var result = await GetExtProdSuperTransRelaInfos();
      if (!result.HasError)
      {
        // Assigns a new collection built from the reply, so the whole list is swapped at once; on
        // error the previous rows stay as they were.
        SuperTransRelaInfos = new ObservableCollection<ExtProdSuperTransRelaQryResponse>(result.Result);
      }
      else
      {
        MessageBox.Error(result.ErrorInfo, "错误");
      }
    }

    private async Task<Reply<ExtProdSuperTransRelaQryResponse>> GetExtProdSuperTransRelaInfos()
    {
      // The query is scoped by the SecuUser passed into the request.
      var request = new ExtProdSuperTransRelaQryRequest(SecuUser);
      return await OTCFundService.Instance.Api.QueryExtProdSuperTransRela(request);
    }

    public ICommand RowDoubleClickCommand
    {
      get
      {
        // Each read of this property builds a new command instance.
        return new DelegateCommand<ExtProdSuperTransRelaQryResponse>(model =>
        {
          // A null row publishes nothing.
          if (model == null) return;
          // Code carries the row's own product and SwitchCode carries its switch product, both as
          // ProdtaNo and ProdCode pairs.
          this.EventAggregator.GetEvent<PubSubEvent<OTCCodeInputMessage>>().Publish(new OTCCodeInputMessage()
          {
            Code = new OTCCode()
            {
              ProdtaNo = model.ProdtaNo,
              ProdCode = model.ProdCode
            },
            SwitchCode = new OTCCode()
            {
              ProdtaNo = model.SwitchProdtaNo,
              ProdCode = model.SwitchProdCode
            },
            EntrustMode = EntrustMode.PurchaseOrder,
            GroupId = GroupId,
            Source = this
          });
        });
      }
    }
  }
}
