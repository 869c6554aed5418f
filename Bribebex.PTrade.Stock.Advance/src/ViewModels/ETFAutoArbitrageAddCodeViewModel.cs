/*
 * Builds the rows of a dialog for picking ETF codes for auto arbitrage. The constructor first
 * requests quote snapshots for every fund code in the dictionary. It then turns each entry into a
 * row with its last price from those snapshots, report unit, a balance from the K-line dictionary,
 * and an estimate of price times unit. Rows whose fund code already appears among the monitor
 * infos start checked. The select-all box pushes its value to every row, and OK and Cancel only
 * set DialogResult.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using DelegateCommand = Bribebex.WPF.Core.DelegateCommand;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("ETFAutoArbitrageAddCodeViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ETFAutoArbitrageAddCodeViewModel : Plugin
    {

        /// <summary>
        /// Filled by the snapshot callback in LoadETFQuote; LastETFPrice reads prices from it and
        /// returns 0 while it is null.
        /// </summary>
        private List<QuoteSnapshot> etfSnapshot = null;

        public bool? DialogResult
        {
            get { return GetValue<bool?>(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public ObservableCollection<ETFAutoArbitrageCodeInfo> ETFCodeInfos
        {
            get { return GetValue<ObservableCollection<ETFAutoArbitrageCodeInfo>>(() => ETFCodeInfos); }
            set { SetValue(() => ETFCodeInfos, value); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue<bool>(() => IsSelectedAll); }
            // The callback copies the current IsSelectedAll into every row's IsChecked.
            set { SetValue(() => IsSelectedAll, value, () =>
            {
                foreach (var ETFInfo in ETFCodeInfos)
                {
                    ETFInfo.IsChecked = IsSelectedAll;
                }
            }); }
        }

        public ETFAutoArbitrageAddCodeViewModel(Dictionary<string, ETFCodeQryResponse> eftCodeDictionary, Dictionary<string, double> etfKLineDictionary, List<ETFMonitorInfo> etfMonitorInfos)
        {
            // Must run before the loop, because each row's LastPrice is looked up in the snapshots
            // this stores.
            LoadETFQuote(eftCodeDictionary);

            List<ETFAutoArbitrageCodeInfo> etfInfos = new List<ETFAutoArbitrageCodeInfo>();

            foreach (var etfCode in eftCodeDictionary)
            {
                // Codes missing from etfKLineDictionary get a LastBalance of 0.
                var etf = new ETFAutoArbitrageCodeInfo()
                {
                    IsChecked = false,
                    FundCode = etfCode.Value.FundCode,
                    StockCode = etfCode.Value.StockCode,
                    ExchangeType = etfCode.Value.ExchangeType,
                    LastPrice = LastETFPrice(etfCode.Value),
                    ReportUnit = etfCode.Value.ReportUnit,
                    LastBalance = etfKLineDictionary.ContainsKey(etfCode.Value.FundCode) ? etfKLineDictionary[etfCode.Value.FundCode] : 0,

                    ETFCodeType = etfCode.Value.ETFCodeType,

                };

                // Example: a last price of 1.25 and a report unit of 1,000,000 give 1,250,000; a
                // missing price gives 0.
                etf.EstimateBalance = etf.LastPrice * etf.ReportUnit;

                // Pre-checks codes that are already in the monitor list.
                if (etfMonitorInfos.Any(e => e.ETFCode == etf.FundCode))
                {
                    etf.IsChecked = true;
                }

                etfInfos.Add(etf);
            }

            ETFCodeInfos = new ObservableCollection<ETFAutoArbitrageCodeInfo>(etfInfos);

        }

        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(() => { DialogResult = true; });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() => { DialogResult = false; });
            }
        }

        /// <summary>
        /// ETF行情订阅
        /// </summary>
        /// <param name="etfCodeDictionary"></param>
        private void LoadETFQuote(Dictionary<string, ETFCodeQryResponse> etfCodeDictionary)
        {
            // Cleared first so that no earlier snapshot is used if the callback does not fill it.
            etfSnapshot = null;
            List<QuoteCode> etfQuoteCodes = new List<QuoteCode>();
            // Each fund code is paired with the first market code mapped from its exchange type,
            // or the default value when the mapping yields none.
            etfCodeDictionary.Values.ToList().ForEach(e => etfQuoteCodes.Add(new QuoteCode() { ProdCode = e.FundCode, MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(e.ExchangeType).FirstOrDefault() }));

            QuoteHelper.GetSnapshotList(etfQuoteCodes, (snapshotList) =>
            {
                etfSnapshot = new List<QuoteSnapshot>(snapshotList);
            }, null);

          
        }

        /// <summary>
        /// 获取ETF最新价
        /// </summary>
        /// <param name="etfCodeInfo"></param>
        /// <returns></returns>
        private double LastETFPrice(ETFCodeQryResponse etfCodeInfo)
        {
            if (etfSnapshot == null) return 0;
            // Matches on fund code only, and the first matching snapshot wins.
            var codeInfo = etfSnapshot.FirstOrDefault(s => s.ProdCode == etfCodeInfo.FundCode);

            if (codeInfo == null) return 0;

            return (double)codeInfo.LastPrice;
        }
    }
}
