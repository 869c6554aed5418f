/*
 * Keeps each monitored ETF's arbitrage figures in step with incoming quote snapshots, and starts
 * an automatic arbitrage when a profit ratio reaches its threshold. LoadSettting fills the
 * thresholds, fee rates and timings. InitSubscribeCode subscribes the ETF and its component codes,
 * and SubscribeShapshotMessage starts the consumer tasks. Each snapshot goes through
 * MonUpdateQuote to either the ETF path or the component path, and then to MonAllTrigger. The
 * component path keeps running balances by taking out a component's previous contribution before
 * adding its new one, so those balances stay correct only while every price change passes through
 * that path.
 */
#pragma warning disable 1591

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using QUABERIX.Adapter.Quote;
    using QUABERIX.Common.Models;
    using QUABERIX.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.TradeApi;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using TORREBEX.WPF.Core;

    public partial class ETFAutoArbitrageViewModel : ToolPlugin
    {
        /// <summary>
        /// Fills the monitor's settings fields from SettingService, one key per field; start and
        /// end times are stored as text and parsed with Convert.ToDateTime, which throws
        /// FormatException on text it cannot parse.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadSettting()
        {
            isAutoTradeEnabled = SettingService.Read<bool>(RDIS.qrkIsRDIS("LHyjMzRQtOp3Y1pFqLGTCEPI688)(LW83l)"));
            etfBuyHandicapType = SettingService.Read<string>(RDIS.qrkIsRDIS("RyMaq7YzkMbKYRzwTO65H7wz8nOu)%wb1mJRP"));
            etfSellHandicapType = SettingService.Read<string>(RDIS.qrkIsRDIS("9PUyn30fpcEiPLvswGJqPNpLpID0kfjWLGOow"));
            componentBuyHandicapType = SettingService.Read<string>(RDIS.qrkIsRDIS("EHgNvKFmFTU)(I)jDLRyfROCL6lSnNkOZ1djt"));
            componentSellHandicapType = SettingService.Read<string>(RDIS.qrkIsRDIS("eA8iuluwYX46M%wh1CngARt)iNwqdZk3QDSp"));
            basketUnit = SettingService.Read<int>(RDIS.qrkIsRDIS("dmTEH3ghvjhw5hsK4grGS(6lTCOk"));
            // These two ratios are the minimum PremiumProfitRadio and DiscountProfitRadio at which
            // MonAllTrigger will pick an ETF.
            premiumProfitRate = SettingService.Read<double>(RDIS.qrkIsRDIS("ZF)IWQ6zC2PS7DFPGHriS%WAnfwCWUBUZ"));
            discountProfitRate = SettingService.Read<double>(RDIS.qrkIsRDIS("Y4wTj6FUoBa8kWCMRlihIQ69ohQ9K2hR2"));
            autoWithdrawSpan = SettingService.Read<int>(RDIS.qrkIsRDIS("auwtahzDG1h2t3ixsOvFt3R8YEbiNHAOQsix6"));
            // MonAllTrigger compares this many seconds against the time elapsed since the
            // reference time it parses, and returns early while fewer have passed.
            triggerIntervalSeconds = SettingService.Read<int>(RDIS.qrkIsRDIS("fkKZtjloXx2H85(olCbJbr5lddpdOIJ4R%ppx"));
            etfTriggerStartTime = Convert.ToDateTime(SettingService.Read<string>(RDIS.qrkIsRDIS("Ta02OHTxQrFB8s8Vh85qWHpuoQy2sOe)rAqj5")));
            etfTriggerEndTime = Convert.ToDateTime(SettingService.Read<string>(RDIS.qrkIsRDIS("sGgPQErxC3hwtRosDQPBnZOWF%iQLKHpiTDNK")));
            buyStockFeeRate = SettingService.Read<double>(RDIS.qrkIsRDIS("w6qrGan3KsF17ujU0nBdkfE80rTN629UzOqqR"));
            sellStockFeeRate = SettingService.Read<double>(RDIS.qrkIsRDIS("o0UsOTfyCEo5VlFM1XqdEOBaM5qMWlzGDDA(U"));
            buyETFFeeRate = SettingService.Read<double>(RDIS.qrkIsRDIS("ySW2EsxYWsAUu15R%AFAeeU3ftoXs5I(IZkxS"));
            sellETFFeeRate = SettingService.Read<double>(RDIS.qrkIsRDIS("vNpUcj8OqAYDBUGj3DfBT4aCbW6x22GSkpdKp"));
            // replaceRatio raises the replaced part of the basket in BuyIOPV and lowers it in
            // SellIOPV.
            replaceRatio = SettingService.Read<double>(RDIS.qrkIsRDIS("Q0BKvcMYBf3Dr%ZTsimg4)vrhpmeauhpD4qDE"));
        }

        /// <summary>
        /// Builds a new subscription list for one ETF, with the fund code first and then each
        /// component code with its market, and subscribes the whole list in one call with this
        /// instance passed as the receiver; any earlier list in the field is replaced, not
        /// extended.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitSubscribeCode(ETFAutoArbitrageMonitorInfo etfInfo)
        {
            subscribeQuoteList = new List<QUABERIX.Common.Models.QuoteCode>();

            var etfCode = etfInfo.ETFCodeInfo;
            QUABERIX.Common.Models.QuoteCode etfQuoteCode = new QUABERIX.Common.Models.QuoteCode()
            {
                ProdCode = etfCode.FundCode,
                MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(etfCode.ExchangeType)
            };

            subscribeQuoteList.Add(etfQuoteCode);

            foreach (var assetCode in etfInfo.ComponentInfoDictionary.Values)
            {
                QUABERIX.Common.Models.QuoteCode quoteCode = new QUABERIX.Common.Models.QuoteCode()
                {
                    ProdCode = assetCode.ComponentCode,
                    MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(assetCode.ComponentMarket)
                };


                // Contains relies on QuoteCode's Equals, so a repeated component is dropped only
                // when that comparison treats the two newly built objects as equal.
                if (!subscribeQuoteList.Contains(quoteCode))
                {
                    subscribeQuoteList.Add(quoteCode);
                }
            }

            QuaberixContext.QuoteAdapter.Subscribe(subscribeQuoteList, this, SubscribeType.Subscribe);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubscribeShapshotMessage()
        {
            // The two snapshot consumers (queueing the codes, then pricing each one) each block
            // on their queue, so each runs on its own task.
            Task.Factory.StartNew(() => { DoSnapshotUpdate(); });
            Task.Factory.StartNew(() => { DoSnapshotProcess(); });
        }

        /// <summary>
        /// A ProdCode that is a key of etfCodeDictionary takes the ETF path; every other code is
        /// treated as a possible component and matched inside MonUpdateComponent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonUpdateQuote(QUABERIX.Common.Models.QuoteSnapshot quoteSnap)
        {
            if (etfCodeDictionary.ContainsKey(quoteSnap.ProdCode))
            {
                MonUpdateETF(quoteSnap);
            }
            else
            {
                MonUpdateComponent(quoteSnap);
            }

            //刷新条件
            MonAllTrigger();
        }


        /// <summary>
        /// Recomputes the ETF-side legs: PremiumSell is the sell-side ('2') handicap price reduced
        /// by sellETFFeeRate, and DiscountBuy is the buy-side ('1') price increased by
        /// buyETFFeeRate; for example, 2.000 with a fee rate of 0.0003 gives PremiumSell 1.9994.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonUpdateETF(QUABERIX.Common.Models.QuoteSnapshot etfQuote)
        {
            if (!isMonitorStart)
            {
                return;
            }

            var fund = etfCodeDictionary[etfQuote.ProdCode];

            ETFAutoArbitrageMonitorInfo etfItem;
            if (monitorInfoDictionary.TryGetValue(fund.FundCode, out etfItem))
            {
                var info = etfItem.ETFMonitorInfo;

                // With no trade yet LastPrice is zero, so the previous close is used instead; for
                // example, LastPrice 0 and PreClose 1.234 give 1.234.
                double lastPrice = etfQuote.LastPrice == decimal.Zero ? (double)etfQuote.PreClose : (double)etfQuote.LastPrice;
                double iNavPrice = (double)etfQuote.IOPV;

                info.LastPrice = lastPrice;
                info.IOPV = iNavPrice;
                info.PremiumSell = etfArbitageService.GetETFHandicapPrice(fund, etfQuote, '2') * (1 - sellETFFeeRate);
                // PremiumBuy comes from the basket side set in MonUpdateComponent, so this spread
                // pairs the newest ETF price with the last computed basket cost; DiscountSell
                // below works the same way.
                info.PremiumSpread = info.PremiumSell - info.PremiumBuy;
                info.PremiumProfitRadio = info.PremiumSpread / info.LastPrice;
                info.DiscountBuy = etfArbitageService.GetETFHandicapPrice(fund, etfQuote, '1') * (1 + buyETFFeeRate);
                info.DiscountSpread = info.DiscountSell - info.DiscountBuy;
                info.DiscountProfitRadio = info.DiscountSpread / info.LastPrice;
                // For the direction label that MonAllTrigger also uses for premium trades, this is
                // last price minus the sell-side handicap; otherwise it is the buy-side handicap
                // minus last price.
                info.ETFAttack = info.Direction== RDIS.qrkIsRDIS("nNwasWBZpt0)wPga0U9xvUWpAyeLwUU)") ? info.LastPrice-etfArbitageService.GetETFHandicapPrice(fund, etfQuote, '2') : etfArbitageService.GetETFHandicapPrice(fund, etfQuote, '1') - info.LastPrice;
                // This is the value of one creation unit at the last price; for example, 1.234 ×
                // 1,000,000 gives 1,234,000.
                info.EstimateBalance = lastPrice * fund.ReportUnit;
            }
        }

        /// <summary>
        /// The keys are copied to an array and each ETF is fetched by key. isMonitorStart is
        /// checked again before every ETF, so stopping the monitor ends the loop partway through,
        /// and the ETFs already visited stay updated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonUpdateComponent(QuoteSnapshot snapShot)
        {
            var arrKey = monitorInfoDictionary.Keys.ToArray<string>();

            for (int i = 0; i < arrKey.Length; i++)
            {
                if (!isMonitorStart)
                {
                    return;
                }

                var item = monitorInfoDictionary[arrKey[i]];

                if (item.ComponentInfoDictionary.ContainsKey(snapShot.ProdCode))
                {
                    var asset = item.ComponentInfoDictionary[snapShot.ProdCode];

                    var exchangeCode = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapShot.MarketCode);

                    // A snapshot from a market other than the component's own market is ignored.
                    // Components with ReplaceFlag '2', '4' or '6' are also ignored, so their
                    // contribution to the balances stays at whatever it was.
                    if (asset.ComponentMarket != exchangeCode || asset.ReplaceFlag == '2' || asset.ReplaceFlag == '4' || asset.ReplaceFlag == '6')
                    {
                        continue;
                    }

                    var fund = etfCodeDictionary[item.ETFCodeInfo.FundCode];

                    // These are the values added on the previous update, captured before they are
                    // overwritten below; subtracting them removes exactly that contribution. For
                    // example, with 100 units and a price move from 10.00 to 10.50,
                    // CalculateCostBalance changes by −1000 then +1050, a net +50.
                    double preClosePrice = asset.LastPrice;
                    double preBuyReplacePrice = asset.BuyHandicapPrice;
                    double preSellReplacePrice = asset.SellHandicapPrice;

                    // Cross-market components with flag '1' and components with flag '3' or '5'
                    // count only in the replace balances, at last price; all others count in the
                    // cost and impact balances. These conditions must match the branch below so
                    // that each addition lands in the bucket it was subtracted from.
                    if (asset.ComponentMarket != fund.ExchangeType && asset.ReplaceFlag == '1')
                    {
                        item.ETFMonitorInfo.BuyReplaceBalance -= asset.ComponentUnit * preClosePrice;
                        item.ETFMonitorInfo.SellReplaceBalance -= asset.ComponentUnit * preClosePrice;
                    }
                    else if (asset.ReplaceFlag == '3' || asset.ReplaceFlag == '5')
                    {
                        item.ETFMonitorInfo.BuyReplaceBalance -= asset.ComponentUnit * preClosePrice;
                        item.ETFMonitorInfo.SellReplaceBalance -= asset.ComponentUnit * preClosePrice;
                    }
                    else
                    {
                        item.ETFMonitorInfo.CalculateCostBalance -= asset.ComponentUnit * preClosePrice;
                        item.ETFMonitorInfo.BuyCostBalance -= asset.ComponentUnit * preBuyReplacePrice;
                        item.ETFMonitorInfo.SellCostBalance -= asset.ComponentUnit * preSellReplacePrice;
                        // The buy impact is how far the buy handicap price sits above the last
                        // price, times units; the sell impact is how far the sell handicap sits
                        // below it.
                        item.ETFMonitorInfo.BuyImpactBalance -= (preBuyReplacePrice - preClosePrice) * asset.ComponentUnit;
                        item.ETFMonitorInfo.SellImpactBalance -= (preClosePrice - preSellReplacePrice) * asset.ComponentUnit;
                    }

                    double currPrice = snapShot.LastPrice == decimal.Zero ? (double)snapShot.PreClose : (double)snapShot.LastPrice;
                    double currBuyReplacePrice = etfArbitageService.GetComponentCodeHandicapPrice(asset, snapShot, '1', componentBuyHandicapType);
                    double currSellReplacePrice = etfArbitageService.GetComponentCodeHandicapPrice(asset, snapShot, '2', componentSellHandicapType);

                    asset.LastPrice = currPrice;
                    asset.BuyHandicapPrice = currBuyReplacePrice;
                    asset.SellHandicapPrice = currSellReplacePrice;
                    // Status takes one of two labels depending on QuoteHelper.IsStopt for this
                    // snapshot.
                    asset.Status = QuoteHelper.IsStopt(snapShot) ? RDIS.qrkIsRDIS("49g(3flKmrkpCxx(rY4wXPmbeBNfod7a0f9pWb") : RDIS.qrkIsRDIS("i1zhziQTGJ6qkDyvxwxb12Ek1btQyzuTlq2K4f");
                    asset.ComponentTradeStatus = snapShot.TradeStatus.ToString();

                    if (asset.ComponentMarket != fund.ExchangeType && asset.ReplaceFlag == '1')
                    {
                        item.ETFMonitorInfo.BuyReplaceBalance += asset.ComponentUnit * currPrice;
                        item.ETFMonitorInfo.SellReplaceBalance += asset.ComponentUnit * currPrice;
                    }
                    else if (asset.ReplaceFlag == '3' || asset.ReplaceFlag == '5')
                    {
                        item.ETFMonitorInfo.BuyReplaceBalance += asset.ComponentUnit * currPrice;
                        item.ETFMonitorInfo.SellReplaceBalance += asset.ComponentUnit * currPrice;
                    }
                    else
                    {
                        item.ETFMonitorInfo.CalculateCostBalance += asset.ComponentUnit * currPrice;
                        item.ETFMonitorInfo.BuyCostBalance += asset.ComponentUnit * currBuyReplacePrice;
                        item.ETFMonitorInfo.SellCostBalance += asset.ComponentUnit * currSellReplacePrice;
                        item.ETFMonitorInfo.BuyImpactBalance += (currBuyReplacePrice - currPrice) * asset.ComponentUnit;
                        item.ETFMonitorInfo.SellImpactBalance += (currPrice - currSellReplacePrice) * asset.ComponentUnit;
                    }

                    // Example: a cost balance of 950,000, a replace balance of 40,000 and cash of
                    // 10,000 over a ReportUnit of 1,000,000 give a CalculateIOPV of 1.0.
                    item.ETFMonitorInfo.CalculateIOPV = (item.ETFMonitorInfo.CalculateCostBalance + item.ETFMonitorInfo.BuyReplaceBalance + fund.CashBalance) / fund.ReportUnit;
                    // The buy side marks the basket up by the stock fee and the replace ratio, and
                    // the sell side marks it down by the same amounts, so BuyIOPV ≥ SellIOPV
                    // whenever the rates and balances are non-negative.
                    item.ETFMonitorInfo.BuyIOPV = (item.ETFMonitorInfo.BuyCostBalance * (1 + buyStockFeeRate) + item.ETFMonitorInfo.BuyReplaceBalance * (1 + replaceRatio) + fund.CashBalance) / fund.ReportUnit;
                    item.ETFMonitorInfo.SellIOPV = (item.ETFMonitorInfo.SellCostBalance * (1 - sellStockFeeRate) + item.ETFMonitorInfo.SellReplaceBalance * (1 - replaceRatio) + fund.CashBalance) / fund.ReportUnit;

                    item.ETFMonitorInfo.Spread = item.ETFMonitorInfo.CalculateIOPV - item.ETFMonitorInfo.LastPrice;
                    // A spread below −1E-07 means the ETF trades above the calculated IOPV; the
                    // small tolerance keeps rounding noise near zero from choosing that direction.
                    item.ETFMonitorInfo.Direction = item.ETFMonitorInfo.Spread < -1E-07 ?RDIS.qrkIsRDIS("nNwasWBZpt0)wPga0U9xvUWpAyeLwUU)") : RDIS.qrkIsRDIS("6J192MBlsBNlTJQ9eqalF7pOorhxDYUi6HWhT");
                    item.ETFMonitorInfo.PremiumBuy = item.ETFMonitorInfo.BuyIOPV;
                    item.ETFMonitorInfo.PremiumSpread = item.ETFMonitorInfo.PremiumSell - item.ETFMonitorInfo.PremiumBuy;
                    item.ETFMonitorInfo.PremiumProfitRadio = item.ETFMonitorInfo.PremiumSpread / item.ETFMonitorInfo.LastPrice;
                    // This is the profit per creation unit; for example, a spread of 0.002 ×
                    // 1,000,000 gives 2,000.
                    item.ETFMonitorInfo.PremiumProfit = item.ETFMonitorInfo.PremiumSpread * fund.ReportUnit;
                    item.ETFMonitorInfo.DiscountSell = item.ETFMonitorInfo.SellIOPV;
                    item.ETFMonitorInfo.DiscountSpread = item.ETFMonitorInfo.DiscountSell - item.ETFMonitorInfo.DiscountBuy;
                    item.ETFMonitorInfo.DiscountProfitRadio = item.ETFMonitorInfo.DiscountSpread / item.ETFMonitorInfo.LastPrice;
                    item.ETFMonitorInfo.DiscountProfit = item.ETFMonitorInfo.DiscountSpread * fund.ReportUnit;
                    // Attack is the impact per unit on the side that the direction implies.
                    item.ETFMonitorInfo.Attack = item.ETFMonitorInfo.Direction == RDIS.qrkIsRDIS("nNwasWBZpt0)wPga0U9xvUWpAyeLwUU)") ? item.ETFMonitorInfo.BuyImpactBalance / fund.ReportUnit : item.ETFMonitorInfo.SellImpactBalance / fund.ReportUnit;
                    item.ETFMonitorInfo.EnableBalance = (item.ETFMonitorInfo.BuyCostBalance * (1 + buyStockFeeRate) + item.ETFMonitorInfo.BuyReplaceBalance * (1 + replaceRatio) + item.ETFMonitorInfo.BuyImpactBalance) / fund.ReportUnit;

                }
            }
        } 

        /// <summary>
        /// Returns unless auto trading and monitoring are both on. Under processLocker it also
        /// returns while any process has the first status label, and, when none has the second,
        /// until triggerIntervalSeconds have passed since the time parsed from etfAccountNo. Under
        /// monitorLocker it then starts at most one arbitrage for the best qualifying ETF.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonAllTrigger()
        {
            if (!isAutoTradeEnabled)
            {
                return;
            }

            if (!isMonitorStart)
            {
                return;
            }

            lock (processLocker)
            {
                if (ProcessInfos.Count > 0)
                {
                    if (ProcessInfos.Any(x => x.Status == RDIS.qrkIsRDIS("tRt6b3RBEthQ")))
                    {
                        return;
                    }
                }

                if (ProcessInfos.Count > 0)
                {
                    if (!ProcessInfos.Any(x => x.Status == RDIS.qrkIsRDIS("gpM8SC9oAGT2")))
                    {
                        if (!string.IsNullOrEmpty(etfAccountNo))
                        {
                            var serverDateTime = Convert.ToDateTime(etfAccountNo);

                            // The cast truncates, so 29.9 elapsed seconds count as 29 and still
                            // block a 30-second interval.
                            int seconds = (int)DateTime.Now.Subtract(serverDateTime).TotalSeconds;
                            if (seconds < triggerIntervalSeconds)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            lock (monitorLocker)
            {
                // Both queries are lazy, so every Count, Max and First call below runs through
                // MonitorInfos again; this stays consistent only while monitorLocker is held.
                var filterPremiumInfos = MonitorInfos.Where(x => x.PremiumProfitRadio >= premiumProfitRate);
                var filterDiscountInfos = MonitorInfos.Where(x => x.DiscountProfitRadio >= discountProfitRate);

                if (filterPremiumInfos.Count() > 0 && filterDiscountInfos.Count() > 0)
                {
                    double maxPremiumProfitRadio = filterPremiumInfos.Max(x => x.PremiumProfitRadio);
                    double maxDiscountProfitRadio = filterDiscountInfos.Max(x => x.DiscountProfitRadio);

                    // On a tie between the best premium and the best discount ratio, the discount
                    // side is chosen; for example, 0.004 against 0.003 picks premium.
                    if (maxPremiumProfitRadio > maxDiscountProfitRadio)
                    {
                        // First always finds a match because the maximum came from the same
                        // sequence; if several ETFs share it, the earliest one in MonitorInfos
                        // wins.
                        var etfCode = filterPremiumInfos.First(x => x.PremiumProfitRadio == maxPremiumProfitRadio).ETFCode;

                        WriteLog(RDIS.qrkIsRDIS("VNHNE)jQoIzk0h0QQdSli5(f7M5FpwFfAGK8A9BzMrPCWw(zTd") + maxPremiumProfitRadio);
                        StartArbitrage(etfCode, RDIS.qrkIsRDIS("nNwasWBZpt0)wPga0U9xvUWpAyeLwUU)"), 0);
                    }
                    else
                    {
                        var etfCode = filterDiscountInfos.First(x => x.DiscountProfitRadio == maxDiscountProfitRadio).ETFCode;

                        WriteLog(RDIS.qrkIsRDIS("dWV3AYLyAo7R5IRCQPHQowv0XOMjLw35JMfgdbK) mscQ") + maxDiscountProfitRadio);
                        StartArbitrage(etfCode, RDIS.qrkIsRDIS("6J192MBlsBNlTJQ9eqalF7pOorhxDYUi6HWhT"), 0);
                    }
                }
                else if (filterPremiumInfos.Count() > 0)
                {
                    // Only the premium side passes its threshold, so its best ETF is started with
                    // the same direction label as at 290.
                    double maxPremiumProfitRadio = filterPremiumInfos.Max(x => x.PremiumProfitRadio);
                    var etfCode = filterPremiumInfos.First(x => x.PremiumProfitRadio == maxPremiumProfitRadio).ETFCode;

                    WriteLog(RDIS.qrkIsRDIS("VNHNE)jQoIzk0h0QQdSli5(f7M5FpwFfAGK8A9BzMrPCWw(zTd") + maxPremiumProfitRadio);
                    StartArbitrage(etfCode, RDIS.qrkIsRDIS("nNwasWBZpt0)wPga0U9xvUWpAyeLwUU)"), 0);
                }
                else if (filterDiscountInfos.Count() > 0)
                {
                    // Only the discount side passes its threshold, so its best ETF is started with
                    // the discount direction label.
                    double maxDiscountProfitRadio = filterDiscountInfos.Max(x => x.DiscountProfitRadio);
                    var etfCode = filterDiscountInfos.First(x => x.DiscountProfitRadio == maxDiscountProfitRadio).ETFCode;

                    WriteLog(RDIS.qrkIsRDIS("dWV3AYLyAo7R5IRCQPHQowv0XOMjLw35JMfgdbK) mscQ") + maxDiscountProfitRadio);
                    StartArbitrage(etfCode, RDIS.qrkIsRDIS("6J192MBlsBNlTJQ9eqalF7pOorhxDYUi6HWhT"), 0);
                }
            }
        }
    }
}
