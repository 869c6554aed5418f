/*
 * Updates the ETF panel's sellable fund holding and its redeemable amount for one fund code: the
 * holding is read from the user's position list under that list's lock, then the redeemable amount
 * is fetched asynchronously.
 */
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

    /// <summary>
    /// Callers cannot await this method; ETFEnableAmount is set before the first await,
    /// ETFRedeemAmount only once the service call completes.
    /// </summary>
    private async void TrendPost(string fundCode, string ETFExchangeType)
    {
      // With no ETF code info loaded, both amounts keep their previous values.
      if (this.ETFCodeInfos == null)
        return;
      object positionLock = this.SecuUser.TradeData.PositionLocker;
      bool lockTaken = false;
      try
      {
        // The lockTaken flag makes the finally block release the lock only if it was actually
        // acquired.
        Monitor.Enter(positionLock, ref lockTaken);
        // Only the first position with the matching code counts; a null list or no match gives 0.
        if (this.SecuUser.TradeData.PositionInfos != null && Enumerable.Any<PositionQryResponse>(this.SecuUser.TradeData.PositionInfos, s => s.StockCode == fundCode))
          this.ETFEnableAmount = Enumerable.First<PositionQryResponse>(this.SecuUser.TradeData.PositionInfos, s => s.StockCode == fundCode).EnableAmount;
        else
          this.ETFEnableAmount = 0;
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(positionLock);
      }
      // This indexer throws if fundCode has no entry in etfCodeInfoDict.
      string stockCode = this.etfCodeInfoDict[fundCode].StockCode;
      // The query uses the stock code mapped from the fund code, not fundCode itself.
      this.ETFRedeemAmount = await CompanyService.Instance.GetCompany(this.SecuUser).GetETFRedeemAmount(stockCode, ETFExchangeType);
    }

  }
}
