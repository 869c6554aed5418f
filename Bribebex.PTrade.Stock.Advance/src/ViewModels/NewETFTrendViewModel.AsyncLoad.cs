/*
 * Builds the ETF arbitrage view's working data from trade-system queries and market snapshots.
 * QueryETFCodeInfosAsync fills ETF_OptionDictionary with one entry per fund, and
 * LoadCollectedETFOptionsAsync keeps only saved funds that are found there, so it needs that
 * dictionary filled first. It then hands those funds to LoadETFCodeSourceInfosAsync, which
 * rebuilds CodeSourceDictionary with each fund's components, positions and prices and subscribes
 * every collected quote code in one call. RefreshTradeDataAsync re-queries entrusts, positions and
 * capital, and ResetComponentEntrustAmountAsync later restores component entrust amounts from the
 * basket size.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
  public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
  {
    /// <summary>
    /// Declared async void, so callers cannot await it and it returns at the first await. The
    /// entrust list is refreshed only for an existing trade; positions and capital are then queried
    /// one after the other.
    /// </summary>
    private async void RefreshTradeDataAsync()
    {
      if (!this.IsNewTrade)
        this.RefreshEntrustNoCollection(this.SelectProcessTradeNo, true);
      await this.SecuUser.TradeData.QueryPositionInfo();
      await this.SecuUser.TradeData.QueryCapitalInfo();
    }

    /// <summary>
    /// Does nothing when the query fails or returns no rows. Funds already present in
    /// ETF_OptionDictionary are skipped and never replaced, so calling this again only adds new
    /// funds.
    /// </summary>
    private async Task QueryETFCodeInfosAsync()
    {
      Reply<ETFCodeQryResponse> reply = await this.QueryETFCode();
      if (!reply.HasError && reply.Result.Count > 0)
      {
        // The first pass gathers every usable fund code so that all snapshots come from one
        // batched lookup; the second pass builds the entries.
        List<ETFTrendCodeInfo> etfKeyCodeInfos = new List<ETFTrendCodeInfo>();
        for (int index = 0; index < reply.Result.Count; ++index)
        {
          ETFCodeQryResponse etfcodeQryResponse = reply.Result[index];
          // Rows with a blank fund code or exchange type are dropped in both passes, so the two
          // loops see the same set of funds.
          if (!string.IsNullOrEmpty(etfcodeQryResponse.FundCode.Trim()) && !string.IsNullOrEmpty(etfcodeQryResponse.ExchangeType.Trim()))
          {
            ETFTrendCodeInfo etfTrendCodeInfo = new ETFTrendCodeInfo()
            {
              StockCode = etfcodeQryResponse.FundCode,
              ExchangeType = etfcodeQryResponse.ExchangeType
            };
            etfKeyCodeInfos.Add(etfTrendCodeInfo);
          }
        }
        Dictionary<ETFTrendCodeKey, QuoteSnapshot> quoteSnapshotByConvertibles = this.GetETFComponentQuoteSnapshots(etfKeyCodeInfos);
        for (int index = 0; index < reply.Result.Count; ++index)
        {
          ETFCodeQryResponse etfcodeQryResponse = reply.Result[index];
          if (!string.IsNullOrEmpty(etfcodeQryResponse.FundCode.Trim()) && !string.IsNullOrEmpty(etfcodeQryResponse.ExchangeType.Trim()))
          {
            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(etfcodeQryResponse.FundCode, etfcodeQryResponse.ExchangeType);
            if (!this.ETF_OptionDictionary.ContainsKey(etfCodeKey))
            {
              ETFTrendETFCodeInfo trendetfCodeInfo = new ETFTrendETFCodeInfo();
              trendetfCodeInfo.FundCode = etfcodeQryResponse.FundCode;
              trendetfCodeInfo.StockCode = etfcodeQryResponse.StockCode;
              trendetfCodeInfo.ExchangeType = etfcodeQryResponse.ExchangeType;
              trendetfCodeInfo.ETFCodeType = etfcodeQryResponse.ETFCodeType;
              trendetfCodeInfo.CapitalCode = etfcodeQryResponse.CapitalCode;
              trendetfCodeInfo.SubscribeCode = etfcodeQryResponse.SubscribeCode;
              trendetfCodeInfo.SubscriptionCode = etfcodeQryResponse.SubscriptionCode;
              trendetfCodeInfo.TradingDay = etfcodeQryResponse.TradingDay;
              trendetfCodeInfo.ReportUnit = etfcodeQryResponse.ReportUnit;
              trendetfCodeInfo.CashBalance = etfcodeQryResponse.CashBalance;
              trendetfCodeInfo.MaxCashRatio = etfcodeQryResponse.MaxCashRatio;
              trendetfCodeInfo.Status = etfcodeQryResponse.Status;
              trendetfCodeInfo.RecordNum = etfcodeQryResponse.RecordNum;
              trendetfCodeInfo.PdSecuFlag = etfcodeQryResponse.PdSecuFlag;
              QuoteSnapshot quoteSnapshot;
              // Quote fields are copied only when a snapshot exists and its entrust status is not
              // the value from Y8ltIpb4hCU(51018). Otherwise the entry is still added, with its
              // price and name fields left at their defaults.
              if (quoteSnapshotByConvertibles.TryGetValue(etfCodeKey, out quoteSnapshot) && this.GetEntrustStatus(quoteSnapshot) != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018))
              {
                trendetfCodeInfo.Snapshot = quoteSnapshot;
                trendetfCodeInfo.CodeName = quoteSnapshot.Name;
                trendetfCodeInfo.LastPrice = (double) quoteSnapshot.LastPrice;
                trendetfCodeInfo.IOPV = (double) quoteSnapshot.IOPV;
                trendetfCodeInfo.ETFBuyPrice = this.GetCodeHandicap(quoteSnapshot, this.BuyETFPriceType).HandicapPrice;
                trendetfCodeInfo.ETFSellPrice = this.GetCodeHandicap(quoteSnapshot, this.SellETFPriceType).HandicapPrice;
              }
              this.ETF_OptionDictionary.Add(etfCodeKey, trendetfCodeInfo);
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs once per requested fund and awaits one component query after another, so load time
    /// grows with the number of funds. Funds missing from ETF_OptionDictionary are skipped with no
    /// entry. CodeSourceDictionary is replaced at the start, so an empty list leaves it empty.
    /// </summary>
    private async Task LoadETFCodeSourceInfosAsync(List<ETFCodeQryResponse> etfOptionInfos)
    {
      this.CodeSourceDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendCodeSourceInfo>();
      // Positions are fetched once and looked up for each component of each fund.
      Dictionary<ETFTrendCodeKey, PositionQryResponse> positions = this.GetETFComponentPosition();
      for (int index = 0; index < etfOptionInfos.Count; ++index)
      {
        ETFCodeQryResponse etfOptionInfo = etfOptionInfos[index];
        ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(etfOptionInfo.FundCode, etfOptionInfo.ExchangeType);
        // Progress text takes the fund code, a 1-based position and the total; for the third of
        // ten funds the values are 3 and 10.
        this.ETFTrendTipInfo = string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(134088), etfOptionInfo.FundCode, index + 1, etfOptionInfos.Count);
        if (this.ETF_OptionDictionary.ContainsKey(etfCodeKey))
        {
          ETFTrendCodeSourceInfo sourceInfo = new ETFTrendCodeSourceInfo();
          // A deep copy is taken so that trade calculations on this source entry leave the shared
          // ETF_OptionDictionary entry unchanged.
          sourceInfo.ETFCodeInfo = Bribebex.PTrade.Core.DataHelper.DeepCopy<ETFTrendETFCodeInfo>(this.ETF_OptionDictionary[etfCodeKey]);
          if (!this.ALL_TradeNoCodes_Dictionary.ContainsKey(etfCodeKey))
          {
            QuoteCode quoteCode = new QuoteCode()
            {
              ProdCode = etfOptionInfo.FundCode,
              MarketCode = Bribebex.PBOXFAST.Infrastructure.MarketExchangeTypeHelper.ExchangeTypeToMarketCode(etfOptionInfo.ExchangeType)
            };
            this.ALL_TradeNoCodes_Dictionary.Add(etfCodeKey, quoteCode);
          }
          sourceInfo.ETFComponentCodesDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();
          // Components are queried by the copied info's StockCode, not by its FundCode.
          Reply<ETFComponentQryResponse> reply = await this.QueryETFETFComponent(sourceInfo.ETFCodeInfo.StockCode, sourceInfo.ETFCodeInfo.ExchangeType);
          // On a failed query the fund is still added below, with an empty component dictionary.
          if (!reply.HasError)
          {
            List<ETFTrendCodeInfo> etfKeyCodeInfos = new List<ETFTrendCodeInfo>();
            for (int index1 = 0; index1 < reply.Result.Count; ++index1)
            {
              ETFTrendCodeInfo etfTrendCodeInfo = new ETFTrendCodeInfo()
              {
                StockCode = reply.Result[index1].ComponentCode,
                ExchangeType = reply.Result[index1].ComponentMarket
              };
              etfKeyCodeInfos.Add(etfTrendCodeInfo);
            }
            Dictionary<ETFTrendCodeKey, QuoteSnapshot> quoteSnapshotByConvertibles = this.GetETFComponentQuoteSnapshots(etfKeyCodeInfos);
            foreach (ETFComponentQryResponse component in reply.Result)
            {
              ETFTrendCodeKey codeKey = new ETFTrendCodeKey(component.ComponentCode, component.ComponentMarket);
              // A component that appears twice keeps its first row.
              if (!sourceInfo.ETFComponentCodesDictionary.ContainsKey(codeKey))
              {
                ETFTrendComponentCodeInfo componentCodeInfo = new ETFTrendComponentCodeInfo();
                PositionQryResponse positionQryResponse;
                // Components with no position keep default EnableAmount and HoldAmount values.
                if (positions.TryGetValue(codeKey, out positionQryResponse))
                {
                  componentCodeInfo.EnableAmount = positionQryResponse.EnableAmount;
                  componentCodeInfo.HoldAmount = positionQryResponse.CurrentAmount;
                }
                componentCodeInfo.ComponentCode = component.ComponentCode;
                componentCodeInfo.ComponentName = component.ComponentName;
                componentCodeInfo.ComponentMarket = component.ComponentMarket;
                componentCodeInfo.ReplaceRatio = component.ReplaceRatio;
                componentCodeInfo.ComponentUnit = component.ComponentAmount;
                componentCodeInfo.ReplaceFlag = component.ReplaceFlag;
                componentCodeInfo.ReplaceBalance = component.ReplaceBalance;
                componentCodeInfo.ComponentEntrustNos = new List<ETFTrendEntrustKey>();
                // 100 is kept as the amount step unless a usable snapshot supplies one at the
                // GetEntrustAmountMin call.
                componentCodeInfo.AmountInterval = 100;
                QuoteSnapshot quoteSnapshot;
                if (quoteSnapshotByConvertibles.TryGetValue(codeKey, out quoteSnapshot))
                {
                  // Status is stored even when it is the value from Y8ltIpb4hCU(51018). In that
                  // case the price, amount and subscription steps below are skipped.
                  componentCodeInfo.Status = this.GetEntrustStatus(quoteSnapshot);
                  if (componentCodeInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018))
                  {
                    componentCodeInfo.Snapshot = quoteSnapshot;
                    componentCodeInfo.ComponentLastPrice = (double) quoteSnapshot.LastPrice;
                    componentCodeInfo.ChangePct = quoteSnapshot.ChangePct;
                    componentCodeInfo.ComponentBuyPrice = this.GetCodeHandicap(quoteSnapshot, this.BuyComponentPriceType).HandicapPrice;
                    componentCodeInfo.ComponentSellPrice = this.GetCodeHandicap(quoteSnapshot, this.SellComponentPriceType).HandicapPrice;
                    // The characters '1' and '2' select the buy and sell side for the handicap
                    // price.
                    componentCodeInfo.BuyHandicapPrice = this.GetComponentCodeHandicapPrice(componentCodeInfo, '1', this.BuyComponentPriceType);
                    componentCodeInfo.SellHandicapPrice = this.GetComponentCodeHandicapPrice(componentCodeInfo, '2', this.SellComponentPriceType);
                    componentCodeInfo.PreClose = (double) quoteSnapshot.PreClose;
                    componentCodeInfo.ComponentTradeStatus = quoteSnapshot.TradeStatus.ToString();
                    // Entrust amount and amount step are computed only after the price, status and
                    // previous-close fields have been filled.
                    componentCodeInfo.EntrustAmount = this.CalculateComponentCodeEntrustAmount(componentCodeInfo);
                    componentCodeInfo.AmountInterval = this.GetEntrustAmountMin(componentCodeInfo);
                    // Only components with a usable snapshot are added to the subscription set.
                    if (!this.ALL_TradeNoCodes_Dictionary.ContainsKey(codeKey))
                    {
                      QuoteCode quoteCode = new QuoteCode()
                      {
                        ProdCode = quoteSnapshot.ProdCode,
                        MarketCode = quoteSnapshot.MarketCode
                      };
                      this.ALL_TradeNoCodes_Dictionary.Add(codeKey, quoteCode);
                    }
                  }
                }
                // Each visibility flag is asked for with a different fixed key from Y8ltIpb4hCU;
                // this runs whether or not a snapshot was found.
                componentCodeInfo.IsScheduleVisibility = this.GetETFTrendComponentCodeControlVisibility(componentCodeInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57014));
                componentCodeInfo.IsReplaceVisibility = this.GetETFTrendComponentCodeControlVisibility(componentCodeInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57046));
                componentCodeInfo.IsPositionVisibility = this.GetETFTrendComponentCodeControlVisibility(componentCodeInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57076));
                sourceInfo.ETFComponentCodesDictionary.Add(codeKey, componentCodeInfo);
                // CalculateReplaceBalance receives the fund's copied info together with each newly
                // added component.
                this.CalculateReplaceBalance(sourceInfo.ETFCodeInfo, componentCodeInfo);
              }
            }
          }
          // Trade info is computed after every component is added, including when the component
          // query failed.
          this.CalculateTradeInfo(sourceInfo.ETFCodeInfo);
          this.CodeSourceDictionary.Add(etfCodeKey, sourceInfo);
        }
      }
      // Every quote code collected across all funds is subscribed in a single call.
      this.SubscribeSnapshot(this.ALL_TradeNoCodes_Dictionary);
    }

    private async Task LoadCollectedETFOptionsAsync()
    {
      // Saved options are read per fund account. Only their keys are used; field values come from
      // the current ETF_OptionDictionary entries.
      Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo> collectETFOptions = Bribebex.PTrade.Core.DataHelper.LoadUserToolJsonData<Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo>>(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72880), this.SecuUser.FundAccount), false, TypeNameHandling.None);
      // When nothing is saved, the method returns and CodeSourceDictionary keeps its previous
      // contents.
      if (collectETFOptions != null)
      {
        List<ETFCodeQryResponse> etfOptionInfos = new List<ETFCodeQryResponse>();
        foreach (KeyValuePair<ETFTrendCodeKey, ETFTrendETFCodeInfo> item in collectETFOptions)
        {
          ETFTrendETFCodeInfo trendetfCodeInfo;
          // Saved funds that are missing from ETF_OptionDictionary are dropped, so an empty
          // dictionary yields an empty list.
          if (this.ETF_OptionDictionary.TryGetValue(item.Key, out trendetfCodeInfo))
          {
            ETFCodeQryResponse etfCodeQryResponse = new ETFCodeQryResponse()
            {
              FundCode = trendetfCodeInfo.FundCode,
              ExchangeType = trendetfCodeInfo.ExchangeType
            };
            etfOptionInfos.Add(etfCodeQryResponse);
          }
        }
        await this.LoadETFCodeSourceInfosAsync(etfOptionInfos);
        this.UpdateETFOptionDictionary();
      }
    }

    /// <summary>
    /// tradeNo must exist in TradeNoInfosDictionary when the 8 second delay ends, or the indexer
    /// throws.
    /// </summary>
    private async Task ResetComponentEntrustAmountAsync(int tradeNo)
    {
      await Task.Delay(8000);
      // Status is read once before the loop, so either all components are reset or none are.
      string status = this.TradeNoInfosDictionary[tradeNo].ProcessInfo.Status;
      Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo> componentCodesDictionary = this.TradeNoInfosDictionary[tradeNo].ComponentCodesDictionary;
      // Keys are copied to an array before the loop reads entries from the dictionary.
      ETFTrendCodeKey[] codeKeys = componentCodesDictionary.Keys.ToArray<ETFTrendCodeKey>();
      for (int index = 0; index < codeKeys.Length; ++index)
      {
        ETFTrendComponentCodeInfo componentCodeInfo = componentCodesDictionary[codeKeys[index]];
        if (status == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(49926))
        {
          int entrustAmount = 0;
          // The amount is the component unit times the basket unit, kept only for replace flags
          // '0' and '1' and a status other than the value from Y8ltIpb4hCU(51018). For example, a
          // unit of 200 and a basket unit of 3 give 200 × 3 × 100 / 100 = 600; any other case
          // gives 0.
          if (componentCodeInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018) && (componentCodeInfo.ReplaceFlag == '0' || componentCodeInfo.ReplaceFlag == '1'))
            entrustAmount = componentCodeInfo.ComponentUnit * this.TradeNoInfosDictionary[tradeNo].TradePramInfo.BasketUnit * 100 / 100;
          // Both amount fields are set inside one block under _componentDictionary_LOCKER, so code
          // holding that lock sees them change together.
          lock (this._componentDictionary_LOCKER)
          {
            componentCodeInfo.EntrustAmount = entrustAmount;
            componentCodeInfo.CalculateEntrustAmount = entrustAmount;
          }
        }
      }
    }
  }
}
