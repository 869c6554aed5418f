/*
 * Holds the ETF arbitrage view model's helpers that turn monitor and trigger data into display
 * tables, submit orders and withdrawals, and move quote snapshots through a two-stage pipeline.
 * Incoming snapshots are queued only while monitoring is on. One consumer stores the latest
 * snapshot per product code and queues that code once. A second consumer takes each queued code,
 * under triggerLocker, and passes the latest snapshot to MonUpdateQuote inside the configured time
 * window. The row builders fill tables whose column order is fixed by the matching schema
 * builders, so the two must change together.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFAutoArbitrageViewModel : ToolPlugin
    {
        /// <summary>
        /// Builds the component table for one ETF. It returns the empty 13-column schema unless the
        /// code is in both etfCodeDictionary and monitorInfoDictionary. Otherwise it adds one row
        /// per component, with cost figures from etfArbitageService using the ETF's exchange type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataTable BuildComponentsTable(ETFMonitorInfo monitorInfo)
        {
            DataTable dataTable = this.BuildComponentsTable();
            ETFCodeQryResponse eTFCodeQryResponse;
            ETFAutoArbitrageMonitorInfo eTFAutoArbitrageMonitorInfo;
            // If either lookup misses, no rows are added and the caller still gets a usable empty
            // table with all columns.
            if (this.etfCodeDictionary.TryGetValue(monitorInfo.ETFCode, out eTFCodeQryResponse))
            {
                if (this.monitorInfoDictionary.TryGetValue(monitorInfo.ETFCode, out eTFAutoArbitrageMonitorInfo))
                {
                    // Copies the component values into an array before looping, so the rows
                    // reflect the components present when the copy was taken.
                    ETFComponentInfo[] array = eTFAutoArbitrageMonitorInfo.ComponentInfoDictionary.Values.ToList<ETFComponentInfo>().ToArray<ETFComponentInfo>();
                    for (int i = 0; i < array.Length; i++)
                    {
                        ETFComponentInfo eTFComponentInfo = array[i];
                        // The exchange type passed here is the ETF's, not the component's, so
                        // components on another market can be costed differently from those on the
                        // ETF's own market.
                        ETFComponentCostBalanceInfo eTFComponentCostBalanceInfo = this.etfArbitageService.GetComponentItemCostBalance(eTFComponentInfo, eTFCodeQryResponse.ExchangeType);
                        // The 13 values must stay in the same order and count as the columns in
                        // the parameterless BuildComponentsTable. The market and replace flag are
                        // turned into display names through dictionaries 1301 and 1228.
                        dataTable.Rows.Add(new object[]
                        {
                            eTFComponentInfo.ComponentCode,
                            SystemDictionaryHelper.GetDictionaryItemName<string>(1301, eTFComponentInfo.ComponentMarket),
                            SystemDictionaryHelper.GetDictionaryItemName<char>(1228, eTFComponentInfo.ReplaceFlag),
                            eTFComponentInfo.ReplaceRatio,
                            eTFComponentInfo.ComponentUnit,
                            eTFComponentInfo.LastPrice,
                            eTFComponentInfo.BuyHandicapPrice,
                            eTFComponentInfo.SellHandicapPrice,
                            eTFComponentCostBalanceInfo.CalculateCostBalance,
                            eTFComponentCostBalanceInfo.BuyCostBalance,
                            eTFComponentCostBalanceInfo.SellCostBalance,
                            eTFComponentCostBalanceInfo.BuyReplaceBalance,
                            eTFComponentCostBalanceInfo.SellReplaceBalance
                        });
                    }
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Builds a one-row table describing a single ETF's monitor state against the 33-column
        /// schema from BuildMonitorBaseTable. It expects monitorInfo.ETFCode to be present in
        /// etfCodeDictionary, because it reads the exchange type, report unit and cash balance from
        /// there by indexer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataTable BuildMonitorBaseRow(ETFMonitorInfo monitorInfo)
        {
            DataTable dataTable = this.BuildMonitorBaseTable();
            // The values follow the schema's column order, 33 in all. The five rate values in
            // positions 13 to 17 come from this view model's fields rather than from monitorInfo,
            // so every ETF shows the same current settings.
            dataTable.Rows.Add(new object[]
            {
                 monitorInfo.ETFCode,                 monitorInfo.TradingDay,                 SystemDictionaryHelper.GetDictionaryItemName(1301, this.etfCodeDictionary[monitorInfo.ETFCode].ExchangeType),                 monitorInfo.EstimateBalance,                 this.etfCodeDictionary[monitorInfo.ETFCode].ReportUnit,                 monitorInfo.LastPrice,                 monitorInfo.IOPV,                 this.etfCodeDictionary[monitorInfo.ETFCode].CashBalance,                 monitorInfo.CalculateCostBalance,                 monitorInfo.BuyCostBalance,                 monitorInfo.SellCostBalance,                 monitorInfo.BuyReplaceBalance,                 monitorInfo.SellReplaceBalance,                 this.buyStockFeeRate,                 this.sellStockFeeRate,                 this.buyETFFeeRate,                 this.sellETFFeeRate,                 this.replaceRatio,                 monitorInfo.CalculateIOPV,                 monitorInfo.BuyIOPV,                 monitorInfo.SellIOPV,                 monitorInfo.Spread,                 monitorInfo.Direction,                 monitorInfo.PremiumBuy,                 monitorInfo.PremiumSell,                 monitorInfo.PremiumSpread,                 monitorInfo.PremiumProfitRadio,                 monitorInfo.PremiumProfit,                 monitorInfo.DiscountBuy,                 monitorInfo.DiscountSell,                 monitorInfo.DiscountSpread,                 monitorInfo.DiscountProfitRadio,                 monitorInfo.DiscountProfit
            });
            return dataTable;
        }

        /// <summary>
        /// Computes the five cost figures for one component from its replace flag. Either the cost
        /// fields or the replace fields are filled, and the other group stays zero. In every branch
        /// the buy and sell replace amounts are equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ETFComponentCostBalanceInfo CalculateComponentCostBalance(string exchangeType, ETFComponentInfo componentInfo)
        {
            double calculateCostBalance = 0d;
            double buyCostBalance = 0d;
            double sellCostBalance = 0d;
            double buyReplaceBalance = 0d;
            double sellReplaceBalance = 0d;
            // Last-price replacement applies to flag '3' or '5', and to flag '1' only when the
            // component's market differs from exchangeType. A flag '1' component on the ETF's own
            // market falls through to the cost branch.
            bool replaceByLastPrice = (componentInfo.ComponentMarket != exchangeType && componentInfo.ReplaceFlag == '1')
                || componentInfo.ReplaceFlag == '3' || componentInfo.ReplaceFlag == '5';
            if (replaceByLastPrice)
            {
                calculateCostBalance = 0d;
                buyCostBalance = 0d;
                sellCostBalance = 0d;
                // Example: ComponentUnit 100 and LastPrice 10.5 give 1050 for both replace
                // balances, while all three cost balances stay 0.
                buyReplaceBalance = componentInfo.ComponentUnit * componentInfo.LastPrice;
                sellReplaceBalance = componentInfo.ComponentUnit * componentInfo.LastPrice;
            }
            else if (componentInfo.ReplaceFlag == '2' || componentInfo.ReplaceFlag == '4' || componentInfo.ReplaceFlag == '6')
            {
                calculateCostBalance = 0d;
                buyCostBalance = 0d;
                sellCostBalance = 0d;
                // For flags '2', '4' and '6', the component's own ReplaceBalance is used unchanged
                // on both sides, and prices are ignored.
                buyReplaceBalance = componentInfo.ReplaceBalance;
                sellReplaceBalance = componentInfo.ReplaceBalance;
            }
            else
            {
                // Any other flag, including an unrecognised one, is costed from prices. Example:
                // unit 200, last 9.9, buy handicap 9.91 and sell handicap 9.89 give 1980, 1982 and
                // 1978.
                calculateCostBalance = componentInfo.ComponentUnit * componentInfo.LastPrice;
                buyCostBalance = componentInfo.ComponentUnit * componentInfo.BuyHandicapPrice;
                sellCostBalance = componentInfo.ComponentUnit * componentInfo.SellHandicapPrice;
                buyReplaceBalance = 0d;
                sellReplaceBalance = 0d;
            }
            return new ETFComponentCostBalanceInfo
            {
                CalculateCostBalance = calculateCostBalance,
                BuyCostBalance = buyCostBalance,
                SellCostBalance = sellCostBalance,
                BuyReplaceBalance = buyReplaceBalance,
                SellReplaceBalance = sellReplaceBalance
            };
        }

        /// <summary>
        /// Creates the empty component schema with text columns for code, market and replace flag,
        /// and decimal columns for the rest. The row builder depends on this exact column order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataTable BuildComponentsTable()
        {
            DataTable dataTable = new DataTable();
            DataColumnCollection columns = dataTable.Columns;
            // The array length must match the number of columns assigned below. An unassigned slot
            // would leave a null entry in the array passed to AddRange.
            DataColumn[] dataColumns = new DataColumn[13];
            dataColumns[0] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentCode, Type.GetType(StaticKeys.SysType_String));
            dataColumns[1] = new DataColumn(MenuStockEntrustETF.ETFMonitorExchangeType, Type.GetType(StaticKeys.SysType_String));
            dataColumns[2] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentReplaceFlag, Type.GetType(StaticKeys.SysType_String));
            dataColumns[3] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentReplaceRatio, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[4] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentComponentUnit, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[5] = new DataColumn(MenuStockEntrustETF.ETFMonitorLastPrice, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[6] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentBuyHandicapPrice, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[7] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentSellHandicapPrice, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[8] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentCalculateCostBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[9] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentBuyCostBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[10] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentSellCostBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[11] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentBuyReplaceBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[12] = new DataColumn(MenuStockEntrustETF.ETFMonitorComponentSellReplaceBalance, Type.GetType(StaticKeys.SysType_Decimal));
            columns.AddRange(dataColumns);
            return dataTable;
        }

        /// <summary>
        /// Creates the empty 33-column monitor schema used by BuildMonitorBaseRow. Columns are
        /// filled by position, so inserting or reordering a column here shifts every value that
        /// follows it in the row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataTable BuildMonitorBaseTable()
        {
            DataTable dataTable = new DataTable();
            DataColumnCollection columns = dataTable.Columns;
            DataColumn[] dataColumns = new DataColumn[33];
            dataColumns[0] = new DataColumn(MenuStockEntrustETF.ETFMonitorETFCode, Type.GetType(StaticKeys.SysType_String));
            dataColumns[1] = new DataColumn(MenuStockEntrustETF.ETFMonitorTradingDay, Type.GetType(StaticKeys.SysType_String));
            dataColumns[2] = new DataColumn(MenuStockEntrustETF.ETFMonitorExchangeType, Type.GetType(StaticKeys.SysType_String));
            dataColumns[3] = new DataColumn(MenuStockEntrustETF.ETFMonitorEstimateBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[4] = new DataColumn(MenuStockEntrustETF.ETFMonitorReportUnit, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[5] = new DataColumn(MenuStockEntrustETF.ETFMonitorLastPrice, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[6] = new DataColumn(MenuStockEntrustETF.ETFMonitorIOPV, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[7] = new DataColumn(MenuStockEntrustETF.ETFMonitorCashBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[8] = new DataColumn(MenuStockEntrustETF.ETFMonitorCalculateCostBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[9] = new DataColumn(MenuStockEntrustETF.ETFMonitorBuyCostBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[10] = new DataColumn(MenuStockEntrustETF.ETFMonitorSellCostBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[11] = new DataColumn(MenuStockEntrustETF.ETFMonitorBuyReplaceBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[12] = new DataColumn(MenuStockEntrustETF.ETFMonitorSellReplaceBalance, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[13] = new DataColumn(MenuStockEntrustETF.ETFMonitorServiceFeePercent, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[14] = new DataColumn(MenuStockEntrustETF.ETFMonitorTradeFeePercent, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[15] = new DataColumn(MenuStockEntrustETF.ETFMonitorStampTaxPercent, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[16] = new DataColumn(MenuStockEntrustETF.ETFMonitorSecurityFeePercent, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[17] = new DataColumn(MenuStockEntrustETF.ETFMonitorTransferFeePercent, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[18] = new DataColumn(MenuStockEntrustETF.ETFMonitorCalculateIOPV, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[19] = new DataColumn(MenuStockEntrustETF.ETFMonitorBuyIOPV, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[20] = new DataColumn(MenuStockEntrustETF.ETFMonitorSellIOPV, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[21] = new DataColumn(MenuStockEntrustETF.ETFMonitorSpread, Type.GetType(StaticKeys.SysType_Decimal));
            // Direction is the only text column after the exchange type, and all the figures
            // around it are decimal.
            dataColumns[22] = new DataColumn(MenuStockEntrustETF.ETFMonitorDirection, Type.GetType(StaticKeys.SysType_String));
            dataColumns[23] = new DataColumn(MenuStockEntrustETF.ETFMonitorPremiumBuy, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[24] = new DataColumn(MenuStockEntrustETF.ETFMonitorPremiumSell, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[25] = new DataColumn(MenuStockEntrustETF.ETFMonitorPremiumSpread, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[26] = new DataColumn(MenuStockEntrustETF.ETFMonitorPremiumProfitRadio, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[27] = new DataColumn(MenuStockEntrustETF.ETFMonitorPremiumProfit, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[28] = new DataColumn(MenuStockEntrustETF.ETFMonitorDiscountBuy, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[29] = new DataColumn(MenuStockEntrustETF.ETFMonitorDiscountSell, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[30] = new DataColumn(MenuStockEntrustETF.ETFMonitorDiscountSpread, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[31] = new DataColumn(MenuStockEntrustETF.ETFMonitorDiscountProfitRadio, Type.GetType(StaticKeys.SysType_Decimal));
            dataColumns[32] = new DataColumn(MenuStockEntrustETF.ETFMonitorDiscountProfit, Type.GetType(StaticKeys.SysType_Decimal));
            columns.AddRange(dataColumns);
            return dataTable;
        }

        /// <summary>
        /// Wraps one trigger setting in a single-row table built on the five-column trigger schema.
        /// The values are given in the same order as the columns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataTable BuildTriggerRow(ETFAutoArbitrageTriggerInfo triggerInfo)
        {
            DataTable dataTable = this.BuildTriggerTable();
            dataTable.Rows.Add(new object[]
            {
                 triggerInfo.ETFCode,
                 triggerInfo.Direction,
                 triggerInfo.TriggerValue,
                 triggerInfo.StartTime,
                 triggerInfo.EndTime
            });
            return dataTable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataTable BuildTriggerTable()
        {
            // All five trigger columns, including the trigger value and the start and end times,
            // are declared as text columns.
            return new DataTable
            {
                Columns = 
                {
                    {
                        MenuStockEntrustETF.ETFMonitorETFCode,
                        Type.GetType(StaticKeys.SysType_String)
                    },
                    {
                        MenuStockEntrustETF.ETFMonitorTriggerDirection,
                        Type.GetType(StaticKeys.SysType_String)
                    },
                    {
                        MenuStockEntrustETF.ETFMonitorTriggerValue,
                        Type.GetType(StaticKeys.SysType_String)
                    },
                    {
                        MenuStockEntrustETF.ETFMonitorTriggerStartTime,
                        Type.GetType(StaticKeys.SysType_String)
                    },
                    {
                        MenuStockEntrustETF.ETFMonitorTriggerEndTime,
                        Type.GetType(StaticKeys.SysType_String)
                    }
                }
            };
        }

        /// <summary>
        /// Stamps the entrust way and operator station onto the request, changing the caller's
        /// object, then sends it through the user's Api. It returns the integer result of
        /// EntrustAsync.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SubmitEntrust(EntrustRequest entrustRequest, int menuId)
        {
            // The entrust way is derived from the tool's own menu id, not from the menuId
            // argument. The argument is only passed on to the API call.
            entrustRequest.OpEntrustWay = TradeHelper.GetMenuEntrustWay(base.ToolMenuId, base.SecuUser);
            entrustRequest.OpStation = this.GetOpStation(base.SecuUser);
            return base.SecuUser.Api.EntrustAsync(entrustRequest, menuId);
        }

        /// <summary>
        /// Works like SubmitEntrust but sends a withdrawal through SecuApiService instead of Api.
        /// It sets the same two fields on the caller's request first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SubmitWithdraw(WithdrawRequest withdrawRequest, int menuId)
        {
            withdrawRequest.OpEntrustWay = TradeHelper.GetMenuEntrustWay(base.ToolMenuId, base.SecuUser);
            withdrawRequest.OpStation = this.GetOpStation(base.SecuUser);
            return base.SecuUser.SecuApiService.WithdrawAsync(withdrawRequest, menuId);
        }

        /// <summary>
        /// Adds a fixed Chinese label in front of every message so this tool's debug lines can be
        /// told apart in the shared log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteLog(string log)
        {
            LogHelper.LogDebug(string.Format("ETF量化套利：{0}", log), null);
        }

        /// <summary>
        /// Quote event handler. Snapshots that arrive while monitoring is off are dropped rather
        /// than buffered, so nothing stale is replayed when monitoring starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoSnapshotReceive(object sender, QuoteSnapshot snapshot)
        {
            if (this.isMonitorStart)
            {
                this.subscribeQuoteBlockingCollection.Add(snapshot);
            }
        }

        /// <summary>
        /// Monitoring is stopped before the plugin re-initialises, so the pipeline does not keep
        /// running against state that PostInit is about to replace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoPlugin_PreInit(PreInitMessage message)
        {
            this.StopMonitor();
        }

        /// <summary>
        /// Replaces every process, entrust, log and monitor collection with an empty one and clears
        /// the selected process number to 0. It then loads the settings and queries the ETFs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoPlugin_PostInit(PostInitMessage message)
        {
            this.processInfoDictionary = new ConcurrentDictionary<long, ETFAutoArbitrageProcessInfo>();
            this.ProcessInfos = new ObservableCollection<ETFProcessInfo>();
            this.SelectedProcessNo = 0;
            this.EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            this.LogInfos = new ObservableCollection<ETFAutoArbitrageLogInfo>();
            this.MonitorInfos = new List<ETFMonitorInfo>();
            // Settings are loaded before the ETF query, and both run after the collections are
            // recreated, so anything they fill lands in the new collections.
            this.LoadSettting();
            this.QryETFs();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoPlugin_EntrustUpdate(SecuEntrustUpdateMessage message)
        {
            this.UfxCallback_OnEntrustResponse(message.EntrustInfo);
        }

        /// <summary>
        /// Predicate that matches a process whose TradeNo equals the currently selected process
        /// number. The selection is read at each call, so a later change to SelectedProcessNo
        /// affects any later search.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FindByTradeNo_1(ETFProcessInfo processInfo)
        {
            return processInfo.TradeNo == this.SelectedProcessNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FindByTradeNo_2(ETFProcessInfo processInfo)
        {
            return processInfo.TradeNo == this.SelectedProcessNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FindByTradeNo_3(ETFProcessInfo processInfo)
        {
            return processInfo.TradeNo == this.SelectedProcessNo;
        }

        /// <summary>
        /// First pipeline stage. The consuming enumeration waits for snapshots and ends only when
        /// the collection is marked complete for adding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoSnapshotUpdate()
        {
            foreach (QuoteSnapshot current in this.subscribeQuoteBlockingCollection.GetConsumingEnumerable())
            {
                // Only the newest snapshot per product code is kept. A burst of updates for one
                // code is therefore handled once, using the latest data.
                this.subscribeQuoteDictionary[current.ProdCode] = current;
                // A code is queued only if it is not already waiting, so the second stage does not
                // repeat the same code while an earlier entry is still pending.
                if (!this.subscribeQueue.Any((string prodCode) => prodCode == current.ProdCode))
                {
                    this.subscribeQueue.Add(current.ProdCode);
                }
            }
        }

        /// <summary>
        /// Second pipeline stage. It takes each queued product code, reads that code's newest
        /// stored snapshot and passes it to MonUpdateQuote. The enumeration waits while the queue
        /// is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoSnapshotProcess()
        {
            foreach (string current in this.subscribeQueue.GetConsumingEnumerable())
            {
                // Holding triggerLocker makes quote handling mutually exclusive with any other
                // code that takes the same lock.
                lock (this.triggerLocker)
                {
                    QuoteSnapshot quoteSnapshot;
                    this.subscribeQuoteDictionary.TryGetValue(current, out quoteSnapshot);
                    // A code can be queued without a stored snapshot. In that case TryGetValue
                    // leaves the output null and the code is skipped.
                    if (!object.ReferenceEquals(quoteSnapshot, null))
                    {
                        TimeSpan now = DateTime.Now.TimeOfDay;
                        // Only the time of day of the start and end settings is compared, and both
                        // bounds are exclusive. Example: with a window of 09:30 to 14:55, a quote
                        // handled at exactly 09:30:00.000 is ignored.
                        if (now > this.etfTriggerStartTime.TimeOfDay && now < this.etfTriggerEndTime.TimeOfDay)
                        {
                            this.MonUpdateQuote(quoteSnapshot);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The premium trigger fires at or above the configured rate. Example: a ratio of 0.003
        /// against a rate of 0.003 counts as triggered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckMonitorTriggerPremium(ETFMonitorInfo monitorInfo)
        {
            return monitorInfo.PremiumProfitRadio >= this.premiumProfitRate;
        }

        /// <summary>
        /// The discount trigger uses the same inclusive comparison, but against its own discount
        /// ratio and threshold.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckMonitorTriggerDiscount(ETFMonitorInfo monitorInfo)
        {
            return monitorInfo.DiscountProfitRadio >= this.discountProfitRate;
        }
    }
}
