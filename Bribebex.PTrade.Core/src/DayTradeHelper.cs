/*
 * Owns the process-wide day-trade service and gathers static helpers around it. Instance lazily
 * creates the securities service. Switching the credit option swaps Service under InstanceLocker
 * to a lazily created credit service or back, fires ServiceSwitch, then refreshes the new service
 * in the background. The other members derive keys, view-model names, open cost and fees, and
 * cache stock types per code.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public static class DayTradeHelper
    {
        /// <summary>
        /// Invoked after Service changes so that holders of the old instance can pick up the new
        /// one; DayTradePlugin subscribes to it in its constructor.
        /// </summary>
        public static Action ServiceSwitch;

        public static Action EntrustInfosRefresh;
        public static Action DealInfosRefresh;

        private static int entrustinForzengKey = 100000;
        private static readonly object ForzenKeyLocker = new object();

        private static readonly object InstanceLocker = new object();

        private static DayTradeService Service { get; set; }
        private static DayTradeService DayTradeSecuService { get; set; }
        private static DayTradeService DayTradeCreService { get; set; }

        public static DayTradeService Instance
        {
            get
            {
                // This null test takes no lock. InitService repeats the test under the lock, so
                // concurrent first calls create only one securities service.
                if (Service == null)
                {
                    InitService();
                }
                return Service;
            }
        }

        public static void HandleEnableCreditChanged(bool enableCredit)
        {
            lock (InstanceLocker)
            {
                if (enableCredit)
                {
                    // The credit service is created at most once and reused on later switches.
                    if (DayTradeCreService == null)
                    {
                        DayTradeCreService = new DayTradeCreService();
                    }
                    Service = DayTradeCreService;
                }
                else
                {
                    // If Instance was never read, DayTradeSecuService is still null here, and the
                    // Instance access below then creates it.
                    Service = DayTradeSecuService;
                }
            }
            ServiceSwitch?.Invoke();
            // Refresh runs on a pool thread, so this method returns before the new service has
            // reloaded.
            Task.Run(() => Instance.Refresh());
        }

        public static void HandleInitData()
        {
            // Both services load in parallel, and the outer task lets the caller return at once. A
            // service not yet created is skipped by the null-conditional call.
            Task.Run(() =>
            {
                Task.WaitAll(
                    Task.Run(() => DayTradeSecuService?.HandleInitDate()),
                    Task.Run(() => DayTradeCreService?.HandleInitDate())
                    );
            });
        }


        public static string GetPluginViewModel(DayTradePluginType pluginType)
        {
            // For example, a type named Foo gives "DayTradeFooViewModel".
            return string.Format("DayTrade{0}ViewModel", pluginType.ToString());
        }

        public static bool IsTradePlugin(this IDayTradePlugin plugin)
        {
            return plugin is IDayTradeEntrustPlugin;
        }
        public static char GetSwitchKey(KeyEventArgs e)
        {
            Key key = e.Key;
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey; while
            // an IME is active, the real key is in ImeProcessedKey.
            if (e.Key == Key.System)
            {
                key = e.SystemKey;
            }
            else if (e.Key == Key.ImeProcessed)
            {
                key = e.ImeProcessedKey;
            }

            // Zero is returned when Alt is not held or when the key falls outside the handled
            // ranges.
            char inputKey = (char)0;

            ModifierKeys mk = Keyboard.Modifiers;
            if ((mk & ModifierKeys.Alt) > 0)
            {
                if (key >= Key.D1 && key <= Key.D9)
                {
                    // Digit keys are named "D1" to "D9", so trimming the D leaves the digit; for
                    // example, Key.D5 gives '5'.
                    inputKey = key.ToString().Trim('D')[0];
                }
                else if (e.Key >= Key.NumPad1 && e.Key <= Key.NumPad9)
                {
                    inputKey = key.ToString().Insert(6, " ")[0];
                }
                else if (key >= Key.A && key <= Key.Z)
                {
                    inputKey = key.ToString()[0];
                }
            }
            return inputKey;
        }

        /// <summary>
        /// Takes deals from the highest entrust number, then the highest business id, downward
        /// until openAmount shares are covered, summing their balance and fare. The deal that
        /// crosses the target counts only pro rata. Example: openAmount 300 with deals of 200
        /// shares (balance 2000, fare 2) and 200 shares (balance 2100, fare 2.1). The second deal
        /// reaches 400, so its rate is 1 − 100/200 = 0.5, giving totals 3050 and 3.05. Empty input
        /// gives zeros.
        /// </summary>
        public static void GetOpenInfo(IEnumerable<IDealQryResponse> deals, int openAmount, out double openBalance, out double openFare)
        {
            var sortedDeals = deals.OrderByDescending(s => s.EntrustNo, new IntComparer()).ThenByDescending(s => s.BusinessId, new IntComparer()).ToList();
            openBalance = openFare = 0;
            int calAmount = 0;
            foreach (var item in sortedDeals)
            {
                calAmount += item.BusinessAmount;
                if (calAmount > openAmount)
                {
                    double rate = 1 - (calAmount - openAmount) * 1.0 / item.BusinessAmount;
                    openBalance += item.BusinessBalance * rate;
                    openFare += item.BusinessFare * rate;
                    break;
                }
                openBalance += item.BusinessBalance;
                openFare += item.BusinessFare;
            }

        }

        /// <summary>
        /// Returns the counter before incrementing it, so the first key is 100000; the lock keeps
        /// keys unique across threads.
        /// </summary>
        public static int NewForzenKey()
        {
            int forzenKey;
            lock (ForzenKeyLocker)
            {
                forzenKey = entrustinForzengKey++;
            }
            return forzenKey;
        }

        static ConcurrentDictionary<string, string> StockTypeDict = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Results are cached under the stock code followed by the exchange type. A lookup that
        /// throws is logged and returns the default without being cached, so the next call tries
        /// again.
        /// </summary>
        public static string GetStockType(string stockCode, string exchangeType)
        {
            string key = string.Format("{0}{1}", stockCode, exchangeType);
            if (StockTypeDict.ContainsKey(key))
            {
                return StockTypeDict[key];
            }
            string stockType = "0"; //默认A股
            try
            {
                string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);
                QuoteCode quoteCode = QuoteHelper.GetSnapshot(stockCode, marketCode);
                stockType = MarketExchangeTypeHelper.MarketCodeToStockType(quoteCode.MarketCode);
                StockTypeDict.TryAdd(key, stockType);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            return stockType;
        }


        /// <summary>
        /// With quota distribution on, the fee comes from that service according to stock type;
        /// otherwise it is the balance times a flat rate, e.g. 10000 × 0.0003 = 3.
        /// </summary>
        public static double CalculBusinessFare(string stockCode, string exchangeType , char entrustBS,double businesBalance)
        {
            if (QuotaDistributionService.EnableQuotaDistribution)
            {
                return QuotaDistributionService.CalculateFare(GetStockType(stockCode, exchangeType), exchangeType, entrustBS, businesBalance);
            }
            else
            {
                double rate = SettingService.Read<double>("SystemSetting/TradeFareRate");
                return businesBalance * rate;
            }
        }

        private static void InitService()
        {
            lock (InstanceLocker)
            {
                if (Service == null)
                {
                    DayTradeSecuService = new DayTradeSecuService();
                    Service = DayTradeSecuService;
                }
            }
        }
    }
}
