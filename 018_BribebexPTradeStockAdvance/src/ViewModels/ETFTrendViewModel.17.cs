using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
  public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
  {
    private async Task ShowWithInvoke()
    {
      int wait = SettingService.Read<int>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54232));
      // The stored setting is never allowed below lSF9vo3ePj; a stored 1 with a floor of 3 becomes
      // 3.
      this.tRR9tcL8bP = wait < this.lSF9vo3ePj ? this.lSF9vo3ePj : wait;
      this.ETFTrendViewModels = new Dictionary<int, ETFTrendInfo>();
      Dictionary<int, ETFTrendInfo> dictionary = DataHelper.LoadUserJsonData<Dictionary<int, ETFTrendInfo>>(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54344), ((User) this.SecuUser).FundAccount, ((User) this.SecuUser).InitDate), false, TypeNameHandling.None);
      // With no saved file, lXpTExJ6NR is skipped, and ProcessInfos ends up built from an empty
      // dictionary.
      if (dictionary != null)
      {
        foreach (KeyValuePair<int, ETFTrendInfo> keyValuePair in dictionary)
        {
          // Only trend entries processed on the account's current init date are kept, so data
          // saved on another day is dropped.
          if (keyValuePair.Value.ETFProcesDate == ((User) this.SecuUser).InitDate && !this.ETFTrendViewModels.ContainsKey(keyValuePair.Key))
            this.ETFTrendViewModels.Add(keyValuePair.Key, keyValuePair.Value);
        }
        await this.lXpTExJ6NR();
      }
      this.Uj3TkWCWtU();
      List<ETFProcessInfo> baseProcessInfos = new List<ETFProcessInfo>();
      this.ETFTrendViewModels.Values.ToList<ETFTrendInfo>().ForEach((Action<ETFTrendInfo>) (e => baseProcessInfos.AddRange(e.ProcessInfos.Select<ETFProcessInfo, ETFProcessInfo>((Func<ETFProcessInfo, ETFProcessInfo>) (p => this.YLO9cXBHnH(e, p))))));
      var processInfos = this.ProcessList(baseProcessInfos);
      // The bound collection is replaced on the UI thread because this method may resume on a
      // worker thread.
      Execute.OnUIThread((Action) (() => this.ProcessInfos = new ObservableCollection<ETFProcessInfo>(processInfos)));
    }

    private async void LoadComponentAsync(ETFCodeQryResponse etfCodeInfo)
    {
      // The timer stays stopped while components reload and is restarted even when the query
      // fails.
      this.dispatcherTimer.Stop();
      this.monitorInfo = new ETFMonitorInfo();
      List<ETFComponentInfo> componentInfos = new List<ETFComponentInfo>();
      this.FastQuotes = new List<QuoteSnapshot>();
      Reply<ETFComponentQryResponse> reply = await this.QueryETFComponent(etfCodeInfo.StockCode, etfCodeInfo.ExchangeType);
      if (!reply.HasError)
      {
        List<QuoteCode> componentQuoteCodes = new List<QuoteCode>();
        reply.Result.ForEach((Action<ETFComponentQryResponse>) (e => componentQuoteCodes.Add(new QuoteCode()
        {
          ProdCode = e.ComponentCode,
          MarketCode = Enumerable.FirstOrDefault<string>((IEnumerable<string>) MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(e.ComponentMarket))
        })));
        QuoteHelper.GetSnapshotList(componentQuoteCodes, new Action<List<QuoteSnapshot>>(this.qCKuFtvaGK), (Action) null);
        foreach (ETFComponentQryResponse componentResponse in reply.Result)
        {
          ETFComponentQryResponse e = componentResponse;
          // A component with no matching snapshot in FastQuotes is left out of the list and out of
          // EstimateBalance.
          if (Enumerable.Any<QuoteSnapshot>((IEnumerable<QuoteSnapshot>) this.FastQuotes, (Func<QuoteSnapshot, bool>) (s => s.ProdCode == e.ComponentCode)))
          {
            QuoteSnapshot snapShot = Enumerable.FirstOrDefault<QuoteSnapshot>((IEnumerable<QuoteSnapshot>) this.FastQuotes, (Func<QuoteSnapshot, bool>) (s => s.ProdCode == e.ComponentCode));
            ETFComponentInfo componentInfo = this.hRfTKelUWj(e, snapShot);
            if (this.y72xvgu0Ni(snapShot) == TradeStatus.停牌)
            {
              componentInfo.Status = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018);
              componentInfo.EntrustAmount = 0;
              // A suspended component gets no order amount, and its weight uses the previous close
              // because it has no live price. A zero IOPV gives weight 0 instead of dividing by
              // zero.
              componentInfo.MarketValue = this.IOPV == 0.0 ? 0.0 : componentInfo.ComponentUnit * componentInfo.PreClose / (this.IOPV * this.ETFUnit) * 100.0;
            }
            else
            {
              componentInfo.Status = this.XInxUZ3Bu8(snapShot);
              componentInfo.EntrustAmount = this.GetEntrustAmount(componentInfo);
              // Weight is the component's share of one fund unit's value, in percent. For example,
              // unit 1000, price 10, IOPV 2 and ETFUnit 100000 give 1000*10/(2*100000)*100 = 5.
              componentInfo.MarketValue = this.IOPV == 0.0 ? 0.0 : componentInfo.ComponentUnit * componentInfo.ComponentPrice / (this.IOPV * this.ETFUnit) * 100.0;
            }
            componentInfo.IsScheduleVisibility = this.IsComponentEditable(componentInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57014));
            componentInfo.IsReplaceVisibility = this.IsComponentEditable(componentInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57046));
            componentInfo.IsPositionVisibility = this.IsComponentEditable(componentInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57076));
            // EstimateBalance only grows here and is not reset in this method.
            this.EstimateBalance += this.GetEstimateBalance(componentInfo);
            componentInfos.Add(componentInfo);
          }
        }
        ETFMonitorInfo trendMonitor = this.FwD9gd7KGY.GetETFCodeMonitorInfo(etfCodeInfo, componentInfos, (double[]) null);
        this.MonitorInfos = new ObservableCollection<ETFMonitorInfo>()
        {
          trendMonitor
        };
      }
      // On a failed query this publishes an empty component list.
      this.ComponentInfos = new ObservableCollection<ETFComponentInfo>(componentInfos);
      this.dispatcherTimer.Start();
    }

    private async void TrendPost(string fundCode, string ETFExchangeType)
    {
      if (this.ETFCodeInfos == null)
        return;
      object obj = (object) ((TradeData) this.SecuUser.TradeData).PositionLocker;
      bool lockTaken = false;
      try
      {
        // Positions are read under the trade data's position lock so the list is not swapped
        // mid-read. The lock is released only if it was taken.
        Monitor.Enter(obj, ref lockTaken);
        if (this.SecuUser.TradeData.PositionInfos != null && Enumerable.Any<PositionQryResponse>((IEnumerable<PositionQryResponse>) this.SecuUser.TradeData.PositionInfos, (Func<PositionQryResponse, bool>) (s => s.StockCode == fundCode)))
          this.ETFEnableAmount = Enumerable.First<PositionQryResponse>((IEnumerable<PositionQryResponse>) this.SecuUser.TradeData.PositionInfos, (Func<PositionQryResponse, bool>) (s => s.StockCode == fundCode)).EnableAmount;
        else
          this.ETFEnableAmount = 0;
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(obj);
      }
      // This indexer throws if fundCode has no entry in etfCodeInfoDict.
      string stockCode = this.etfCodeInfoDict[fundCode].StockCode;
      this.ETFRedeemAmount = await CompanyService.Instance.GetCompany((User) this.SecuUser).GetETFRedeemAmount(stockCode, ETFExchangeType);
    }

    protected async void Refresh()
    {
      // Without a selected fund, or when single entrust is hidden, the quote and stock code are
      // cleared.
      if (!this.CheckETFCode() || !this.IsShowSingleEntrust)
      {
        this.QuoteCode = (QuoteCode) null;
        this.StockCode = string.Empty;
      }
      else
      {
        List<string> marketCodes = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(this.EdxuOugysG.ExchangeType);
        // Only the first keyboard-wizard match within the fund's markets is used.
        QuoteSnapshot snapshot = Enumerable.FirstOrDefault<QuoteSnapshot>((IEnumerable<QuoteSnapshot>) QuaberixContext.QuoteAdapter.GetKeyboradWizard(this.EdxuOugysG.FundCode, 20, (IList<string>) marketCodes, (IList<string>) null));
        if (snapshot == null)
        {
          // When no quote is found, the error is shown and the quote fields are cleared so no
          // stale code stays selected.
          MessageBox.Error(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(128898), (object) this.EdxuOugysG.FundCode), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
          this.QuoteCode = (QuoteCode) null;
          this.StockCode = string.Empty;
        }
        else
        {
          this.QuoteCode = new QuoteCode()
          {
            ProdCode = snapshot.ProdCode,
            MarketCode = snapshot.MarketCode
          };
          this.StockCode = snapshot.ProdCode;
          await this.lWKuQRseSe();
        }
      }
    }
  }
}
