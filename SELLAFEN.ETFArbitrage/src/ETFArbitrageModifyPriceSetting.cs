/*
 * Builds an editable price table for the component stocks of one or more ETFs, and keeps the
 * settings that go with it. SetContainer loads the ETF list from the container's DataApi.
 * CodeSelectionedChanged builds the table for one chosen ETF, RunCommand rebuilds it from every
 * code in SelectedCodes, and DeleteCommand empties both the table and the selection. Each row is
 * an ETFArbitrageModifyPriceDetail whose three prices all start at the component's last quote, and
 * components whose snapshot state is nonzero get no row. Members marked JsonIgnore are skipped by
 * Newtonsoft.Json, so among the properties declared here only SelectedCodes, the detail table and
 * MonitorItem are serialized.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFArbitrageModifyPriceSetting : Region
    {
        /// <summary>
        /// This is filled in SetContainer, so it stays null until a container is set; it is
        /// reloaded from the data API rather than serialized.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<ETFCodeQueryResponse> ETFList
        {
            get { return GetValue(() => ETFList); }
            set { SetValue(() => ETFList, value); }
        }


        public ObservableCollection<ETFCodeQueryResponse> SelectedCodes
        {
            get { return GetValue(() => SelectedCodes); }
            set { SetValue(() => SelectedCodes, value); }
        }

        [JsonIgnore]
        public ETFCodeQueryResponse SelectedCode
        {
            get { return GetValue(() => SelectedCode); }
            set { SetValue(() => SelectedCode, value); }
        }

        public ObservableCollection<ETFArbitrageModifyPriceDetail> ETFArbitrageModifyPriceDetails
        {
            get { return GetValue(() => ETFArbitrageModifyPriceDetails); }
            set { SetValue(() => ETFArbitrageModifyPriceDetails, value); }
        }

        public ETFArbitrageModifyPriceDetail MonitorItem
        {
            get { return GetValue(() => MonitorItem); }
            set { SetValue(() => MonitorItem, value); }
        }

        /// <summary>
        /// Creating the collections here means RunCommand's loop over SelectedCodes and
        /// DeleteCommand's Clear calls never meet null on a freshly constructed instance.
        /// </summary>
        public ETFArbitrageModifyPriceSetting()
        {
            ETFArbitrageModifyPriceDetails  = new ObservableCollection<ETFArbitrageModifyPriceDetail>();
            SelectedCodes = new ObservableCollection<ETFCodeQueryResponse>();
            MonitorItem = new ETFArbitrageModifyPriceDetail();
        }   

        [JsonIgnore]
        public ICommand CodeSelectionedChanged
        {
            // Each read of the property builds a new RelayCommand, and a null parameter is
            // ignored. Container must be a QCControl or the cast throws. Only the first element of
            // the detail response is used, so the query must return at least one.
            get { return new RelayCommand<ETFCodeQueryResponse>(e => {
                if (e == null) return;
                var response = ((QCControl)Container).DataApi.QueryEtfDetail(new ETFDetailInfoRequest()
                {
                    StockCode = e.FundCode,
                });

                var detail = response[0];


                // The table is replaced rather than merged, so choosing another ETF discards the
                // previous rows. Unlike RunCommand, this path does not check for duplicate stock
                // codes.
                ETFArbitrageModifyPriceDetails = new ObservableCollection<ETFArbitrageModifyPriceDetail>();

                foreach (var item in detail.Complist)
                {
                    var snapshot = QuoteHelper.GetSnapshot(item.ComponentCode, item.ComponentMarket);

                    // Components whose snapshot state is anything but 0 are left out of the table.
                    if (ArbitrageHelper.SnapshotState(snapshot) != 0)
                    {
                        continue;
                    }


                    var model = new ETFArbitrageModifyPriceDetail();

                    model.StockCode = item.ComponentCode;
                    model.MarketCode = item.ComponentMarket;
                    model.StockName = item.ComponentName;
                    // All three editable prices start from the same last price, fetched once for
                    // each field.
                    model.SuspensionPrice = QuoteHelper.GetLastPrice(item.ComponentCode, item.ComponentMarket);
                    model.PremiumAdjustedPrice = QuoteHelper.GetLastPrice(item.ComponentCode, item.ComponentMarket);
                    model.DiscountPrice = QuoteHelper.GetLastPrice(item.ComponentCode, item.ComponentMarket);

                    ETFArbitrageModifyPriceDetails.Add(model);
                }

            }); }

        }



        [JsonIgnore]
        public ICommand RunCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {


                        // Starts from an empty table and walks SelectedCodes in order, querying
                        // each ETF's composition in turn; the cast and the first-element rule of
                        // CodeSelectionedChanged apply to every code.
                        ETFArbitrageModifyPriceDetails  = new ObservableCollection<ETFArbitrageModifyPriceDetail>();

                        foreach (var eff in SelectedCodes)
                        {

                            var response = ((QCControl)Container).DataApi.QueryEtfDetail(new ETFDetailInfoRequest()
                            {
                                StockCode = eff.FundCode,
                            });

                            var detail = response[0];
                            foreach (var item in detail.Complist)
                            {
                                var snapshot = QuoteHelper.GetSnapshot(item.ComponentCode, item.ComponentMarket);

                                if (ArbitrageHelper.SnapshotState(snapshot) != 0)
                                {
                                    continue;
                                }

                                // Rows are keyed by StockCode alone. If two selected ETFs both
                                // hold a component, the row comes from whichever ETF appears first
                                // in SelectedCodes, and the same code under a different MarketCode
                                // is skipped too.
                                var temp = ETFArbitrageModifyPriceDetails.Where(e => e.StockCode == item.ComponentCode).FirstOrDefault();
                                if( temp!= null)
                                {
                                    continue;
                                }

                                var model = new ETFArbitrageModifyPriceDetail();

                                model.StockCode = item.ComponentCode;
                                model.MarketCode = item.ComponentMarket;
                                model.StockName = item.ComponentName;
                                model.SuspensionPrice = QuoteHelper.GetLastPrice(item.ComponentCode, item.ComponentMarket);
                                model.PremiumAdjustedPrice = QuoteHelper.GetLastPrice(item.ComponentCode, item.ComponentMarket);
                                model.DiscountPrice = QuoteHelper.GetLastPrice(item.ComponentCode, item.ComponentMarket);

                                ETFArbitrageModifyPriceDetails.Add(model);
                            }
                        } 

                    });
            }
        }

        [JsonIgnore]
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Both collections are cleared in place rather than replaced, so existing
                    // references to them stay valid, while ETFList and MonitorItem are left
                    // untouched.
                    ETFArbitrageModifyPriceDetails.Clear();
                    SelectedCodes.Clear();
                });
            }
        }

        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // ETFList is filled from the container's QueryETFCode result after the base handling;
            // the cast means the container must be a QCControl.
            ETFList = new ObservableCollection<ETFCodeQueryResponse>(((QCControl)container).DataApi.QueryETFCode());
        }
    }

    /// <summary>
    /// One row of the price table: a component's code, market and name, plus three prices that both
    /// table-building commands seed with its last price.
    /// </summary>
    public class ETFArbitrageModifyPriceDetail : Region
    {
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public double SuspensionPrice
        {
            get { return GetValue(() => SuspensionPrice); }
            set { SetValue(() => SuspensionPrice, value); }
        }

        public double PremiumAdjustedPrice
        {
            get { return GetValue(() => PremiumAdjustedPrice); }
            set { SetValue(() => PremiumAdjustedPrice, value); }
        }

        public double DiscountPrice
        {
            get { return GetValue(() => DiscountPrice); }
            set { SetValue(() => DiscountPrice, value); }
        }
    }
}
