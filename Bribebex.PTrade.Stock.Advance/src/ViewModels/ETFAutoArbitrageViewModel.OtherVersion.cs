// Left out: members of another version of ETFAutoArbitrageViewModel (named in the README's Left out list).
// Each repeats the work of a member this version's pieces call, and stands on names no piece of this
// version holds.
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Newtonsoft.Json;
    using QUABERIX.Common.Models;
    using QUABERIX.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.TradeApi;

    public partial class ETFAutoArbitrageViewModel
    {
        // From ETFAutoArbitrageViewModel.Commands.cs: another version's monitor reset. After the add-code dialog it
        // subscribes plain code lists and an `IQuoteBase.SubscribeUnique` whose rows carry `InstrumentID` and
        // `Kzz*` fields, and reads `ETFCodeQryResponse.ComponentCodeInfoList`; none of these stand in this
        // version. This version loads the chosen codes through LoadMonitorInfos (ETFAutoArbitrageViewModel.LoadMonitorInfos.cs);
        // its ResetMonitorHandler is in ETFAutoArbitrageViewModel.Added.cs.
        /// <summary>
        /// 重置监控
        /// </summary>
        private void ResetMonitorHandler()
        {
            // Only the first row's IsMonitor is checked, because start and stop always set every
            // row the same way.
            lock (monitorLocker)
            {
                if (MonitorInfos.Count > 0
                    && MonitorInfos[0].IsMonitor)
                {
                    MessageBox.Warn("当前已开启监控，无法重置监控列表。", "信息");
                    return;
                }
            }

            // The dialog receives a snapshot copy of the current list, so edits made there do not
            // touch MonitorInfos until they are confirmed.
            ETFAutoArbitrageAddCodeViewModel addCodeViewModel = new ETFAutoArbitrageAddCodeViewModel(etfCodeDictionary, xXFyE71HqQ, MonitorInfos.ToList());
            bool? result = WindowManager.ShowDialog(addCodeViewModel, null, true, false);
            if (result == true)
            {
                MonitorTip = string.Format("正在加载ETF实时行情，请耐心等待...", new object[0]);
                IsDataLoaded = false;

                // The monitor state is replaced, not cleared, before loading begins. If loading
                // later fails, the user is left with an empty list.
                monitorInfoDictionary = new ConcurrentDictionary<string, ETFAutoArbitrageMonitorInfo>();
                MonitorInfos = new List<ETFMonitorInfo>();
                monitorTriggerKeyDictionary = new Dictionary<ETFAutoArbitrageMonitorTriggerKey, List<ETFAutoArbitrageTriggerInfo>>();

                List<string> monitorETFCodeList = new List<string>();
                // With nothing enabled, no subscription is made and the screen is marked loaded
                // straight away with an empty list.
                if (addCodeViewModel.ETFCodeInfos.Count(p => p.IsEnable) > 0)
                {
                    addCodeViewModel.ETFCodeInfos.Where(p => p.IsEnable).ToList().ForEach(p =>
                    {
                        monitorETFCodeList.Add(p.ETFCode);
                        monitorETFCodeList.AddRange(etfCodeDictionary[p.ETFCode].ComponentCodeInfoList.Select(t => t.ComponentCode));
                    });
                    Task.Run(() =>
                    {
                        QuaberixContext.QuoteAdapter.Subscribe(monitorETFCodeList, this, false, async q =>
                        {
                            // Waits up to ten seconds for ETF prices. A true result is treated as
                            // failure, and the screen tip is set on the UI thread because this
                            // callback runs off it.
                            if (await WaitForetfCodePriceEmpty(10 * 1000))
                            {
                                Log(LogTip.OneKey, "获取ETF行情失败，请稍后重试！");
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    MonitorTip = "获取ETF行情失败，请稍后重试！";
                                });
                            }
                            else
                            {
                                // Waits three seconds after the first quotes arrive before
                                // checking component coverage. The loop below counts as done only
                                // once every component of every ETF in the dictionary has a price.
                                await Task.Delay(3 * 1000);
                                if (etfCodeDictionary.Any(v => v.Value.ComponentCodeInfoList.Any(m => !xXFyE71HqQ.ContainsKey(m.ComponentCode))))
                                {
                                    // Retries at most five times and re-subscribes only the
                                    // component codes that still have no price. Each pass rebuilds
                                    // the list from the dictionary, so codes that arrived in an
                                    // earlier pass are not requested again.
                                    for (var i = 0; i < 5; i++)
                                    {
                                        var codeList = etfCodeDictionary.Where(v => v.Value.ComponentCodeInfoList.Any(m => !xXFyE71HqQ.ContainsKey(m.ComponentCode)))
                                                                        .ToList();
                                        if (codeList.Count == 0)
                                        {
                                            break;
                                        }
                                        var list = new List<string>();
                                        codeList.ForEach(p =>
                                        {
                                            p.Value.ComponentCodeInfoList.ForEach(m =>
                                            {
                                                list.Add(m.ComponentCode);
                                            });
                                        });

                                        var list2 = list.Where(v => !xXFyE71HqQ.ContainsKey(v)).Select(x => x).ToList();


                                        QuaberixContext.QuoteAdapter.SubscribeUnique(list2, data =>
                                        {
                                            if (data != null && data.Count > 0)
                                            {
                                                data.ForEach(p =>
                                                {
                                                    double price;
                                                    // If any of the three numeric fields equals -9999,
                                                    // the price is parsed from the matching string field
                                                    // instead. A failed parse leaves price at 0, and
                                                    // that 0 is still stored.
                                                    if (p.HighestPrice == -9999 || p.OpenPrice == -9999 || p.MatchPrice == -9999)
                                                    {
                                                        double.TryParse(p.HighestPrice == -9999 ? p.KzzHighestVlaue : p.OpenPrice == -9999 ? p.KzzOpenValue : p.KzzNewValue, out price);
                                                    }
                                                    else
                                                    {
                                                        price = p.HighestPrice == -9999 ? p.MatchPrice : p.HighestPrice;
                                                    }
                                                    // Prices arrive scaled by 10000 and are stored
                                                    // divided back, so a raw value of 123400 is stored
                                                    // as 12.34. Later lookups only test whether a
                                                    // component code has an entry, so any price written
                                                    // here counts as loaded.
                                                    xXFyE71HqQ[p.InstrumentID] = Convert.ToDouble(price) / Convert.ToDouble(10000);
                                                });
                                            }

                                        });

                                        if (etfCodeDictionary.All(v => v.Value.ComponentCodeInfoList.All(m => xXFyE71HqQ.ContainsKey(m.ComponentCode))))
                                        {
                                            break;
                                        }
                                    }
                                }
                                // This final check also runs when the retry loop never ran. Any
                                // component still without a price aborts the load, and the monitor
                                // list stays empty.
                                if (etfCodeDictionary.Any(v => v.Value.ComponentCodeInfoList.Any(m => !xXFyE71HqQ.ContainsKey(m.ComponentCode))))
                                {
                                    Log(LogTip.OneKey, "获取ETF行情失败，请稍后重试！");
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        MonitorTip = "获取ETF行情失败，请稍后重试！";
                                    });
                                    return;
                                }

                                if (addCodeViewModel.ETFCodeInfos.Count(p => p.IsEnable) > 0)
                                {

                                    addCodeViewModel.ETFCodeInfos.Where(a => a.IsEnable).ToList().ForEach(p =>
                                    {
                                        // Skips ETF codes already in the list, so duplicate
                                        // enabled rows in the dialog add only one monitor entry.
                                        if (!MonitorInfos.Any(m => m.ETFCode == p.ETFCode))
                                        {
                                            ETFMonitorInfo monitorInfo = new ETFMonitorInfo
                                            {
                                                ETFCode = p.ETFCode,
                                                ETFName = etfCodeDictionary[p.ETFCode].FundName,
                                                IsMonitor = false,
                                                TriggerCount = 0,
                                                TriggerCodeInfo = p,
                                                CalculateDetailInfo = null,
                                                ETFComponentCodeInfo = null
                                            };
                                            ETFAutoArbitrageMonitorInfo arbitrageMonitorInfo = new ETFAutoArbitrageMonitorInfo
                                            {
                                                ETFCode = monitorInfo.ETFCode,
                                                ETFMonitorInfo = monitorInfo,
                                                ETFTriggerInfoList = new List<ETFAutoArbitrageTriggerInfo>()
                                            };
                                            // The concurrent dictionary and MonitorInfos are
                                            // filled together so that both hold the same ETF
                                            // codes. Start and stop walk both of them.
                                            monitorInfoDictionary[monitorInfo.ETFCode] = arbitrageMonitorInfo;
                                            MonitorInfos.Add(monitorInfo);
                                        }
                                    });
                                }

                                Log(LogTip.OneKey, "ETF行情订阅成功，数据加载完毕！");
                                IsDataLoaded = true;
                                MonitorTip = string.Empty;
                            }
                        }, false, false);
                    });
                }
                else
                {
                    IsDataLoaded = true;
                    MonitorTip = string.Empty;
                }
            }
        }


        // From ETFAutoArbitrageViewModel.ProcessStatus.cs: another version's purchase at the quoted price; it ends the
        // process through `ETFArbitageService.End` and resets the monitor with no codes, which this version's
        // service and reset do not take. This version's purchase is applyAtFixedPrice (same piece).
        private void apply(long processNo, string fundCode, string direction)
        {
            // Nothing is sent when the process is unknown or the fund has no code info.
            if (processInfoDictionary.ContainsKey(processNo) && etfCodeDictionary.ContainsKey(fundCode))
            {
                ETFCodeQryResponse etfCodeInfo = etfCodeDictionary[fundCode];
                string exchangeCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(etfCodeInfo.ExchangeType).FirstOrDefault();

                // The request is built only inside the quote callback. If no quote arrives, the
                // failure callback ends the process instead of ordering.
                QuoteHelper.GetSnapshot(etfCodeInfo.FundCode, exchangeCode, (quote) =>
                {
                    QuoteSnapshot snapshot = quote;
                    int entrustAmount = 0;
                    double entrustPrice = 0;

                    // One report unit is the amount for a single basket.
                    entrustAmount = etfCodeInfo.ReportUnit;
                    // The price comes from the nominal price level of the snapshot.
                    entrustPrice = E3VyxnnUQ3.GetHandicapInfo(snapshot, QuoteTypes.NOMINALPRICE, 0).HandicapPrice;

                    ETFApplyRequest etfApplyRequest = new ETFApplyRequest(SecuUser)
                    {
                        ExchangeType = etfCodeInfo.ExchangeType,
                        StockCode = etfCodeInfo.StockCode,
                        EntrustAmount = entrustAmount,
                        EntrustPrice = entrustPrice,
                        EntrustBs = '1',
                        EntrustProp = "P"
                    };
                    etfApplyRequest.PtEntrustSrc = TradeMenuId;

                    int requestId = RequestId.New();
                    EntrustRequest entrustRequest = new EntrustRequest(SecuUser)
                    {
                        ExchangeType = etfApplyRequest.ExchangeType,
                        StockCode = etfApplyRequest.StockCode,
                        EntrustAmount = etfApplyRequest.EntrustAmount,
                        EntrustPrice = etfApplyRequest.EntrustPrice,
                        EntrustBs = etfApplyRequest.EntrustBs,
                        EntrustProp = etfApplyRequest.EntrustProp
                    };
                    // The request is recorded under its request id before it is sent, so a fast
                    // response can still be matched to this process number.
                    entrustNoProcessDictionary.TryAdd(requestId, new ETFAutoArbitrageEntrustInfo
                    {
                        ProcessNo = processNo,
                        EntrustRequest = entrustRequest
                    });

                    string message = string.Format("正在申购【{0}】一篮子，每篮子数量为【{1}】", direction, etfApplyRequest.EntrustAmount);
                    AddOperateMessage(processNo, false, etfApplyRequest.StockCode, message);
                    SecuUser.SecuApiService.ETFApplyAsync(etfApplyRequest, requestId);
                }, () =>
                {
                    // The process is ended before the message and the reset, so no later step runs
                    // on it.
                    E3VyxnnUQ3.End(processNo);

                    string message = string.Format("【{0}】行情获取失败，请检查计算通道是否配置正确。申购流程终止,1.5s后処理投顾设置。", etfCodeInfo.FundCode);
                    AddOperateMessage(processNo, true, string.Empty, message);
                    this.ResetETFAutoArbitrageSettingAsync();
                }); 
            }
        }


        // From ETFAutoArbitrageViewModel.ProcessStatus.cs: another version's monitor reload from a code list (its monitor
        // rows carry `Name`, `MinValue`, `TriValue`, and it stops through a message filter); this version's is
        // LoadMonitorInfos(List<string> resetETFCodeInfos) in ETFAutoArbitrageViewModel.LoadMonitorInfos.cs.
        /// <summary>
        /// async void means callers cannot await this method or catch its exceptions.
        /// </summary>
        private async void ResetETFAutoArbitrageSettingAsync(List<string> resetETFCodeInfos)
        {
            foreach (var resetETFCode in resetETFCodeInfos)
            {
                ETFMonitorInfo etfMonitorInfo = MonitorInfos.Where(t => t.Name == resetETFCode).FirstOrDefault();
                if (etfMonitorInfo != null)
                {
                    // A new monitor entry keeps the minimum and trigger values and sets both
                    // balances to 0.
                    ETFMonitorInfo newMonitorInfo = new ETFMonitorInfo()
                    {
                        Name = resetETFCode,
                        MinValue = etfMonitorInfo.MinValue,
                        TriValue = etfMonitorInfo.TriValue,
                        BuyBalance = 0,
                        SellBalance = 0,
                    };
                    SetMonitorInfo(newMonitorInfo);

                    // The stop message and the notice are sent only when the stop call reports
                    // success.
                    if (StopETFAutoArbitrage(0))
                    {
                        ETFAutoArbitrageStopDistribution distribution = new ETFAutoArbitrageStopDistribution(resetETFCode);
                        ((IMessageFilter)this.E3VyxnnUQ3).SendMessage(distribution);

                        this.AddMessage(string.Format("【{0}】由于投顾设置金额为0，流程自动中止。", resetETFCode));
                    }
                }
            }
        }


        // From ETFAutoArbitrageViewModel.ProcessLoad.cs: another version's start-up load from the saved files. Its monitor
        // part keys monitors by code, direction and replace flag and rebuilds them through a technical-helper
        // quote service and per-direction strategy objects that no piece of this version holds. This version
        // restores its processes in Init (loadProcessInfos) and its monitors in QryETFs (LoadMonitorInfos).
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadDataFromCache()
        {
            // Runs are loaded before watched ETFs; the order-to-run map built while loading runs
            // does not depend on the watched list.
            this.loadProcessInfos();
            this.loadMonitorInfos();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadMonitorInfos()
        {
            Dictionary<string, ETFAutoArbitrageMonitorInfo> dictionary = DataHelper.LoadUserToolJsonData<Dictionary<string, ETFAutoArbitrageMonitorInfo>>(string.Format(StringDecryptor.Get(51106), this.SecuUser.FundAccount), false, TypeNameHandling.None);
            // A missing or empty file falls through to the else branch, which shows a tip for one
            // second and then marks the data as loaded.
            bool flag = dictionary != null && dictionary.Count > 0;
            if (flag)
            {
                this.monitorInfoDictionary = new ConcurrentDictionary<string, ETFAutoArbitrageMonitorInfo>();
                List<string> etfCodeInfos = new List<string>();
                dictionary.Keys.ToList<string>().ForEach(delegate(string i)
                {
                    ETFProcessInfo etfprocessInfo = new ETFProcessInfo();
                    // Each key is split on the separator into ETF code, direction and the first
                    // character of the replace flag, and then rebuilt. A key with fewer than three
                    // parts throws.
                    etfprocessInfo.ETFCode = i.Split(new string[]
                    {
                        StringDecryptor.Get(39442)
                    }, StringSplitOptions.RemoveEmptyEntries)[0];
                    etfprocessInfo.Direction = i.Split(new string[]
                    {
                        StringDecryptor.Get(39442)
                    }, StringSplitOptions.RemoveEmptyEntries)[1];
                    etfprocessInfo.ReplaceFlag = i.Split(new string[]
                    {
                        StringDecryptor.Get(39442)
                    }, StringSplitOptions.RemoveEmptyEntries)[2][0];
                    string text = etfprocessInfo.ETFCode + StringDecryptor.Get(39442) + etfprocessInfo.Direction + StringDecryptor.Get(39442) + etfprocessInfo.ReplaceFlag;
                    this.monitorInfoDictionary.TryAdd(text, dictionary[i]);
                    etfCodeInfos.Add(text);
                });
                Task.Run(delegate()
                {
                    List<ETFMonitorInfo> list = new List<ETFMonitorInfo>();
                    for (int i = 0; i < etfCodeInfos.Count; i++)
                    {
                        string text = etfCodeInfos[i];
                        this.MonitorTip = string.Format(StringDecryptor.Get(51116), i + 1, etfCodeInfos.Count);
                        ETFAutoArbitrageMonitorInfo etfauotoarbitrageMonitorInfo;
                        bool flag2 = this.monitorInfoDictionary.TryGetValue(text, out etfauotoarbitrageMonitorInfo);
                        if (flag2)
                        {
                            ETFMonitorInfo etfmonitorInfo = etfauotoarbitrageMonitorInfo.ETFMonitorInfo;
                            // Each ETF is loaded one at a time: this background thread waits until
                            // the component callback signals. If the callback never runs, the
                            // thread blocks forever.
                            AutoResetEvent autoResetEvent = new AutoResetEvent(false);
                            this.Tradeapi<ETFComponentApi>(base.SecuUser, new ETFComponentRequest((IUser)base.SecuUser)
                            {
                                ETFCode = etfmonitorInfo.ETFCode,
                                PtBzType = StringDecryptor.Get(49596)
                            }, delegate(List<ETFComponentQryResponse> etfComponentQryList)
                            {
                                Dictionary<string, ETFComponentInfo> dictionary2 = this.calculateETFComponentInfo(etfComponentQryList);
                                bool flag3 = dictionary2.Count == 0;
                                if (flag3)
                                {
                                    autoResetEvent.Set();
                                }
                                else
                                {
                                    // The saved components are pruned only when the live count
                                    // differs. Entries that are still live are kept, those no
                                    // longer returned by the query are removed, and the strategy
                                    // is then rebuilt and quotes are subscribed.
                                    bool flag4 = dictionary2.Keys.Count != etfauotoarbitrageMonitorInfo.ComponentInfoDictionary.Keys.Count;
                                    if (flag4)
                                    {
                                        this.ETFCodeDictionary = new Dictionary<string, string>();
                                        string[] monitorInfoKeys = etfauotoarbitrageMonitorInfo.ComponentInfoDictionary.Keys.ToArray<string>();
                                        string[] array = etfauotoarbitrageMonitorInfo.ComponentInfoDictionary.Keys.ToArray<string>();
                                        for (int j = 0; j < array.Length; j++)
                                        {
                                            string valueKey = array[j];
                                            ETFComponentInfo etfcomponentInfo;
                                            bool flag5 = dictionary2.TryGetValue(valueKey, out etfcomponentInfo);
                                            if (flag5)
                                            {
                                                this.ETFCodeDictionary.Add(valueKey, etfcomponentInfo.ComponentStockType);
                                            }
                                        }
                                        // The rebuild runs on another task, so the wait below can
                                        // be released at once. This means the monitor row may be
                                        // added before its strategy has been rebuilt.
                                        Task.Run(delegate()
                                        {
                                            IEnumerable<string> source = monitorInfoKeys.Where((string componentKey) => !this.ETFCodeDictionary.Keys.Contains(componentKey));
                                            string[] array2 = source.ToArray<string>();
                                            for (int k = 0; k < array2.Length; k++)
                                            {
                                                string key = array2[k];
                                                etfauotoarbitrageMonitorInfo.ComponentInfoDictionary.Remove(key);
                                            }
                                            etfmonitorInfo.ComponentInfos = new ObservableCollection<ETFComponentInfo>(etfauotoarbitrageMonitorInfo.ComponentInfoDictionary.Values);
                                            ETFAutoArbitrageMonitorInfo etfauotoarbitrageMonitorInfo2;
                                            this.monitorInfoDictionary.TryRemove(text, out etfauotoarbitrageMonitorInfo2);
                                            this.technicalHelperService.GetMonitorHandicapQuote(etfmonitorInfo);
                                            ETFAutoArbitrageStrategyInfo etfauotoarbitrageStrategyInfo = (etfmonitorInfo.Direction == StringDecryptor.Get(49602)) ? this.etfAutoArbitrageSubscribeCreation(etfmonitorInfo) : this.etfAutoArbitrageRedemptionCreation(etfmonitorInfo);
                                            this.monitorInfoDictionary.TryAdd(text, new ETFAutoArbitrageMonitorInfo
                                            {
                                                ETFMonitorInfo = etfmonitorInfo,
                                                ComponentInfoDictionary = etfauotoarbitrageStrategyInfo.ComponentInfoDictionary
                                            });
                                            foreach (ETFComponentInfo etfcomponentInfo2 in etfmonitorInfo.ComponentInfos)
                                            {
                                                string text2 = string.Concat(new string[]
                                                {
                                                    etfcomponentInfo2.ComponentMarket,
                                                    StringDecryptor.Get(39442),
                                                    etfcomponentInfo2.ComponentCode,
                                                    StringDecryptor.Get(39442),
                                                    etfcomponentInfo2.ComponentStockType
                                                });
                                                this.technicalHelperService.Subscribe(MarketExchangeTypeHelper.MarketCodeToExchangeType(etfcomponentInfo2.ComponentMarket), etfcomponentInfo2.ComponentCode, false, new Action<string, HandicapQuote>(etfauotoarbitrageStrategyInfo.OnHandicapQuoteUpdate), text2);
                                                etfauotoarbitrageStrategyInfo.ConfigComponentInfo(etfcomponentInfo2.ComponentCode, etfcomponentInfo2, true);
                                            }
                                            etfauotoarbitrageStrategyInfo.HandicapQuoteUpdated += this.onETFPriceChanged;
                                        });
                                        autoResetEvent.Set();
                                    }
                                    else
                                    {
                                        autoResetEvent.Set();
                                    }
                                }
                            });
                            autoResetEvent.WaitOne();
                            // Figures from the previous session are reset for each row that is
                            // shown.
                            etfmonitorInfo.QuoteStatus = StringDecryptor.Get(49758);
                            etfmonitorInfo.ProcessCount = 0;
                            etfmonitorInfo.EstimateBalance = 0.0;
                            etfmonitorInfo.BuyBalance = 0.0;
                            etfmonitorInfo.SellBalance = 0.0;
                            etfmonitorInfo.IncomeBalance = 0.0;
                            etfmonitorInfo.ReplaceRatio = 0.0;
                            etfmonitorInfo.ReplaceBalance = 0.0;
                            etfmonitorInfo.NavPrice = 0.0;
                            list.Add(etfmonitorInfo);
                        }
                    }
                    // The collection is swapped on the UI thread because it is bound to the view.
                    Application.Current.Dispatcher.Invoke(delegate()
                    {
                        this.EtfInfos = new ObservableCollection<ETFMonitorInfo>(list);
                        this.MonitorTip = string.Empty;
                        this.IsDataLoaded = true;
                    });
                });
            }
            else
            {
                this.MonitorTip = StringDecryptor.Get(52620);
                // This branch blocks the calling thread for one second.
                Thread.Sleep(1000);
                this.MonitorTip = string.Empty;
                this.IsDataLoaded = true;
            }
        }
    }
}
