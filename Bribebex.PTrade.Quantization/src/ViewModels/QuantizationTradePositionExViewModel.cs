/*
 * Shows one of several position query lists inside a query group panel and links its rows to the
 * quote view. UpdateParam maps the name it receives to a title and a source query plugin, then
 * calls Load. Load builds the panel, sets up that plugin and, for two of the names, gives it a
 * complementary exchange-type filter. Double-clicking a row publishes the row's quote code to this
 * plugin's group.
 */
using System.Linq.Expressions;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Quantization.ViewModels {
  [Export("QuantizationTradePositionExViewModel", typeof(IPlugin))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public class QuantizationTradePositionExViewModel : Plugin {
    /// <summary>
    /// These three fields are set only by UpdateParam. A name matching none of the five cases
    /// leaves them unchanged before Load runs.
    /// </summary>
    string _Title;
    string _ViewModelName;
    string _SourceViewModelName;

    public QuantizationTradePositionExViewModel() {
    }

    public override void UpdateParam(object param) {
      _ViewModelName = param as string;
      if (_ViewModelName == Constant.QUANTIZATION_TRADE_POSITION) {
        _Title = Constant.QUANTIZATION_U_POSITION;
        _SourceViewModelName = Constant.TRADE_POSITION;
      }
      else if (_ViewModelName == Constant.QUANTIZATION_C_TRADE_POSITION) {
        _Title = Constant.QUANTIZATION_C_POSITION;
        _SourceViewModelName = Constant.TRADE_POSITION;
      }
      else if (_ViewModelName == Constant.QUANTIZATION_H_TRADE_POSITION) {
        _Title = Constant.QUANTIZATION_H_POSITION;
        _SourceViewModelName = Constant.H_TRADE_POSITION;
      }
      else if (_ViewModelName == Constant.INSTANCE_TRADE_POSITION) {
        _Title = Constant.INSTANCE_POSITION;
        _SourceViewModelName = Constant.INSTANCE_C_TRADE_POSITION;
      }
      else if (_ViewModelName == Constant.QUANTIZATION_OTC_POSITION) {
        _Title = Constant.QUANTIZATION_OTC__POSITION;
        _SourceViewModelName = Constant.OTC_POSITION;
      }
      Load();
    }

    public IQueryGroupPanel QueryGroupPanel { get { return GetValue(() => QueryGroupPanel); } set { SetValue(() => QueryGroupPanel, value); } }

    /// <summary>
    /// A new command object is built on each read of this property.
    /// </summary>
    public DelegateCommand<PositionQryResponse> RowDoubleClickCommand { get { return new DelegateCommand<PositionQryResponse>(OnRowDoubleClick); } }

    private void OnRowDoubleClick(PositionQryResponse o) {
      if (o == null)
        return;
      // The snapshot lookup needs a market code, so the row's exchange type is converted first. A
      // null snapshot stops here with an error box.
      var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(o.ExchangeType);
      var result = QuoteHelper.GetSnapshot(o.StockCode, marketCode, null);
      if (result == null) {
        MessageBox.Error("标的代码" + o.StockCode + " 在快照行情列表并不存在！", "提示");
        return;
      }
      // GroupId is carried in the message so listeners can tell which group the code came from.
      var message = new QuoteCodeMessage() { QuoteCode = new QUABERIX.Common.Models.QuoteCode(result.ProdCode, result.MarketCode), GroupId = this.GroupId };
      EventAggregator.GetEvent<PubSubEvent<QuoteCodeMessage>>().Publish(message);
    }

    private void Load() {
      TradeMenuId = int.Parse(Constant.MENU_QUANTIZATION);
      QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
      var quantizationTradePositionQueryViewModel = IoC.Get<IPlugin>(_SourceViewModelName) as IQueryPlugin;
      quantizationTradePositionQueryViewModel.Title = _Title;
      quantizationTradePositionQueryViewModel.ShowRefresh = true;
      quantizationTradePositionQueryViewModel.TradeMenuId = TradeMenuId;
      // These two filters split the same source list. The first hides the HK stock and US option
      // types, and the second keeps only those types. Other names get no filter here.
      if (_ViewModelName == Constant.QUANTIZATION_TRADE_POSITION) {
        quantizationTradePositionQueryViewModel.Filter = (o) => {
          var p = o as PositionQryResponse;
          return p.ExchangeType != ApexOperationType.HK_ORD_TYPE_HK_GP
                   && p.ExchangeType != ApexOperationType.USA_OPTION_SECURITY;
        };
      }
      else if (_ViewModelName == Constant.QUANTIZATION_C_TRADE_POSITION) {
        quantizationTradePositionQueryViewModel.Filter = (o) => {
          var p = o as PositionQryResponse;
          return p.ExchangeType == ApexOperationType.HK_ORD_TYPE_HK_GP
                   || p.ExchangeType == ApexOperationType.USA_OPTION_SECURITY;
        };
      }
      QueryGroupPanel.Panels.Add(quantizationTradePositionQueryViewModel);
    }
  }

}
