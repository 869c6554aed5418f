/*
 * Loads the panel's trading data. Held positions are queried only when none are cached, while
 * entrust info is re-queried on every call. The ETF code list is fetched, filtered, and
 * deduplicated by fund code. Its first entry becomes the current ETFCode, after which CodeChanged
 * is called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using System.Windows.Threading;
using System.Windows;
using DevExpress.Xpf.Core;
using CsvHelper;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {

        public async Task LoadPositionInfo()
        {
            // A null or empty position list triggers a query; any existing list is kept as is.
            if (SecuUser.TradeData.PositionInfos == null || SecuUser.TradeData.PositionInfos.Count() == 0)
            {
                await SecuUser.TradeData.QueryPositionInfo();
            }
        }
        public async Task LoadEntrustInfo()
        {
            await SecuUser.TradeData.QueryEntrustInfo();
        }
        public async Task LoadETFCommandsInfo()
        {
            // The dictionary is rebuilt on every call, so if the reply has an error it stays empty
            // and ETFCodeInfos keeps its previous value.
            etfCodeInfoDict = new Dictionary<string, ETFCodeQryResponse>();
            var reply = await QueryETFCode();
            if (!reply.HasError)
            {
                if (reply.Result.Count > 0)
                {
                    foreach (var item in reply.Result)
                    {
                        // Entries whose stock, fund or exchange code is empty or only whitespace
                        // are skipped.
                        if (!string.IsNullOrEmpty(item.StockCode.Trim()) && !string.IsNullOrEmpty(item.FundCode.Trim()) && !string.IsNullOrEmpty(item.ExchangeType.Trim()))
                        {
                            // The first entry seen for a fund code wins and later duplicates are
                            // dropped; the key is the untrimmed FundCode.
                            if (!etfCodeInfoDict.ContainsKey(item.FundCode))
                            {
                                etfCodeInfoDict.Add(item.FundCode, item);
                            }
                        }
                    }
                    ETFCodeInfos = new ObservableCollection<ETFCodeQryResponse>(etfCodeInfoDict.Values);
                    // With no usable entries, ETFCode is left unchanged and CodeChanged is not
                    // called.
                    if (etfCodeInfoDict.Count > 0)
                    {
                        this.ETFCode = etfCodeInfoDict.First().Key;
                        this.CodeChanged();
                    }
                }
            }
        }

    }
}
