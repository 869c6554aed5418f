/*
 * Sizes the spot stock amounts and futures hedge lots for importing a monitored portfolio's
 * positions. SetImportPortfolio must run first. It finds the portfolio, builds spot rows from the
 * portfolio's details and spot holdings, builds futures rows from the contract list and futures
 * holdings, and makes a first split of the hedge across those rows. RefreshCommand rescales every
 * spot row from a target value and recomputes the hedge, and the two change commands react when a
 * user edits one spot row or one futures row. _allPrice, HedgingAmount and _selectStockAmoutDic
 * are shared by these steps, so a spot edit adjusts the running total instead of rebuilding it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using SELLAFEN.AlgoTrade;
using Newtonsoft.Json;
using Timer = System.Timers.Timer;
using Timeout = System.Threading.Timeout;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// The commands dereference _monitorPortfolio and treat Container as AlphaTrade, so they depend
    /// on SetImportPortfolio having filled this editor.
    /// </summary>
    public class ATPortfolioPositionEditor : Editor
    {
        /// <summary>
        /// Found by the monitor item's Id; its Details, Index and HedgingSetting feed every
        /// calculation below.
        /// </summary>
        private ATPortfolio _monitorPortfolio = null;
        /// <summary>
        /// Running notional of the spot selection. FillRecord sums it, RefreshCommand resets and
        /// rescales it, and each spot edit shifts it. It is divided by contract multiplier times
        /// index base price to give HedgingAmount.
        /// </summary>
        private double _allPrice = 0;
        /// <summary>
        /// Last applied amount per stock code. SpotAmountChangedCommand subtracts this old notional
        /// before it adds the new one.
        /// </summary>
        private Dictionary<string, int> _selectStockAmoutDic;
        public ATPortfolioPositionEditor()
        {
            _selectStockAmoutDic = new Dictionary<string, int>();
            ImportPostions = new ObservableCollection<ATPortfolioPositionImportItem>();
            HedgingImportPositions = new ObservableCollection<FutureATPortfolioPositionImportItem>();
            // In relative targeting the value is a multiple of the current market value, so 1
            // starts the target at the portfolio's own size.
            TargetValue = 1;
        }
        public ATPortfolioMonitorItem MonitorItem
        {
            get { return GetValue(() => MonitorItem); }
            set { SetValue(() => MonitorItem, value); }
        }

        /// <summary>
        /// Relative multiplies the details' market value by TargetValue; any other value treats
        /// TargetValue as an amount that is multiplied by 10000.
        /// </summary>
        public TargetType TargetType
        {
            get { return GetValue(() => TargetType); }
            set { SetValue(() => TargetType, value); }
        }

        /// <summary>
        /// 相对排名时为倍数，绝对指数是为金额
        /// </summary>
        public double TargetValue
        {
            get { return GetValue(() => TargetValue); }
            set { SetValue(() => TargetValue, value); }
        }

        /// <summary>
        /// Copied from _allPrice only after a refresh passes its range check; Validate compares it
        /// with the Int32 range.
        /// </summary>
        public double InputTotalAmount
        {
            get { return GetValue(() => InputTotalAmount); }
            set { SetValue(() => InputTotalAmount, value); }
        }


        /// <summary>
        /// Spot rows, one per distinct stock code; RefreshCommand builds a dictionary keyed by
        /// Code, so codes must stay unique.
        /// </summary>
        public ObservableCollection<ATPortfolioPositionImportItem> ImportPostions
        {
            get { return GetValue(() => ImportPostions); }
            set { SetValue(() => ImportPostions, value); }
        }

        /// <summary>
        /// Futures rows, one per listed contract of the index's contract type, sorted by code. Buy
        /// holdings are stored as positive numbers and sell holdings as negative ones, and
        /// ImportAmount follows the same sign.
        /// </summary>
        public ObservableCollection<FutureATPortfolioPositionImportItem> HedgingImportPositions
        {
            get { return GetValue(() => HedgingImportPositions); }
            set { SetValue(() => HedgingImportPositions, value); }
        }

        /// <summary>
        /// Absolute reads ExposueValue as a target lot count; otherwise it is a percentage of
        /// HedgingAmount.
        /// </summary>
        public ExposureType ExposureType
        {
            get { return GetValue(() => ExposureType); }
            set { SetValue(() => ExposureType, value); }
        }

        public double ExposueValue
        {
            get { return GetValue(() => ExposueValue); }
            set { SetValue(() => ExposueValue, value); }
        }

        /// <summary>
        /// Full-hedge lot count: spot notional over one contract's notional, rounded with
        /// Math.Round's default to-even rule. For example, 12,000,000 / (200 × 6000) gives 10.
        /// </summary>
        public int HedgingAmount
        {
            get { return GetValue(() => HedgingAmount); }
            set { SetValue(() => HedgingAmount, value); }
        }

        /// <summary>
        /// Expression-bodied, so every read of the property builds a new RelayCommand.
        /// </summary>
        [JsonIgnore]
        public ICommand RefreshCommand => new RelayCommand(() =>
        {
            if (MonitorItem == null) return;
            var existDic = ImportPostions.ToDictionary(key => key.Code, value => value);
            _allPrice = 0;
            // Relative: the sum of every detail's MarketValue times the multiple, e.g. 5,000,000 ×
            // 1.5 = 7,500,000.
            if (TargetType == TargetType.Relative) 
            {
                foreach (var item in _monitorPortfolio.Details)
                {
                    _allPrice += item.MarketValue;
                }
                _allPrice = _allPrice * TargetValue;
            }
            else
            {
                //亿转万
                _allPrice = TargetValue * 10000;
            }
            // An out-of-range total only shows a warning; the rows, HedgingAmount and
            // InputTotalAmount stay as they were.
            if (_allPrice > 4000000000.0 || _allPrice < 0)
            {
                ((AlphaTrade)Container).MessageBox.Show( LocalizationManager.Instance.LoadStringResource( "IC_INPUT_RANGE_WARN"),
                    LocalizationManager.Instance.LoadStringResource("IC_TIP"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                var haveNoEnoughStockStr = "";
                foreach (var item in _monitorPortfolio.Details)
                {
                    if (existDic.ContainsKey(item.StockCode))
                    {
                        // Each stock gets its weight's share of the total; details without a spot
                        // row are skipped.
                        double targetAmount = _allPrice * item.Weight;
                        //必须按照100股取整
                        existDic[item.StockCode].ImportAmount = Utility.Round(targetAmount,item.BasePrice,item.RoundType,100);
                        // Stores the applied amount as the baseline for later spot edits.
                        _selectStockAmoutDic[item.StockCode] = existDic[item.StockCode].ImportAmount;
                        // Codes that need more than is held are gathered into one comma-joined
                        // warning; the refresh still completes.
                        if (existDic[item.StockCode].ImportAmount > existDic[item.StockCode].HoldAmount)
                        {
                            haveNoEnoughStockStr += item.StockCode + ",";
                        }
                    }
                }

                if (haveNoEnoughStockStr != "")
                {
                    haveNoEnoughStockStr += LocalizationManager.Instance.LoadStringResource("POSITION_NOT_ENOUGH_STR");
                    ((AlphaTrade)Container).MessageBox.Show(haveNoEnoughStockStr,
                        LocalizationManager.Instance.LoadStringResource("WARN"), MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }
                // Hedge lots follow the new total. CalculateHedging then fills only the configured
                // sell-direction contracts, not every row.
                var targetPositionAmount = Math.Round(_allPrice / (_monitorPortfolio.Index.Multiplier *_monitorPortfolio.IndexBasePrice));
                HedgingAmount = (int) targetPositionAmount;
                CalculateHedging();
                InputTotalAmount = _allPrice;
            }
        });

        /// <summary>
        /// Runs after a user edits futures row o. It rebalances the other rows so that all rows
        /// together equal the target change in lots, and o keeps its new value.
        /// </summary>
        [JsonIgnore]
        public ICommand FutureSelectedChangedCommand => new RelayCommand<FutureATPortfolioPositionImportItem>((o) =>
        {
            int index = HedgingImportPositions.IndexOf(o);
            
            var count = 0;
            // Target change is target lots minus HedgingAmount, worked out as in
            // AverageCalculateHedging; a negative value means short lots.
            if (ExposureType == ExposureType.Absolute)
            {
                // In absolute mode the exposure value is used directly as a lot count, rounded
                // away from zero as in the other calculations.
                count = (int) Math.Round(ExposueValue, MidpointRounding.AwayFromZero) - HedgingAmount;

            }
            else
            {
                count =
                    (int) Math.Round((HedgingAmount * ExposueValue) / 100, MidpointRounding.AwayFromZero) - HedgingAmount;
            }

            // Surplus of the current total over the target: rows -5, -3, 0 with a target of -6
            // give -2.
            var difference = GetOtherImportAmount(index) + HedgingImportPositions[index].ImportAmount - count;
            // Visits each other row once, wrapping past the end after the edited row; for index 1
            // of 3 the order is 2, then 0.
            for (int i = index + 1; i < HedgingImportPositions.Count + index; i++)
            {
                var item = HedgingImportPositions[i % HedgingImportPositions.Count];
                // Shifts the row to absorb the surplus, then clamps it to the buy holding when
                // positive or the negative sell holding when negative. Tracing the example, -3
                // with surplus -2 becomes -1, which fits a sell holding of -10.
                var targetAmount = item.ImportAmount - difference;
                var oldAmount = item.ImportAmount;
                if (targetAmount > 0)
                {
                    item.ImportAmount = item.BuyHoldAmount > targetAmount ? targetAmount : item.BuyHoldAmount;
                }
                else if (targetAmount < 0)
                {
                    item.ImportAmount = item.SellHoldAmount < targetAmount ? targetAmount : item.SellHoldAmount;
                }
                else
                {
                    item.ImportAmount = 0;
                }
                // Only the change actually applied is taken off the surplus: -3 to -1 removes 2,
                // leaving 0, so the next row's target is 0 and it is set to 0.
                difference -= oldAmount - item.ImportAmount;
            }

            // Any surplus still left after every row is clamped is pushed onto the first row, or
            // onto the second when the first is the one being edited; with only one row, the
            // edited row keeps its value.
            if (difference != 0)
            {
                if (index != 0)
                {
                    HedgingImportPositions[0].ImportAmount -= difference;
                }
                else if (HedgingImportPositions.Count > 1)
                {
                    HedgingImportPositions[1].ImportAmount -= difference;
                }
            }
        });

        /// <summary>
        /// Runs after a user edits one spot row. It shifts the notional by that row's change,
        /// recomputes hedge lots and spreads the hedge over the futures rows again.
        /// </summary>
        [JsonIgnore]
        public ICommand SpotAmountChangedCommand => new RelayCommand<ATPortfolioPositionImportItem>((o) =>
        {
            ATPortfolioPositionImportItem selectedItem = o;
            if (selectedItem == null) return;
            // First throws if no detail has the row's code; FillRecord builds every row from a
            // detail.
            var detail = _monitorPortfolio.Details.First(d => d.StockCode == selectedItem.Code);
            // Swaps the old amount's notional for the new one: raising 1000 shares to 1200 at base
            // price 10 adds 2000.
            _allPrice = (_allPrice + selectedItem.ImportAmount * detail.BasePrice) - (_selectStockAmoutDic[selectedItem.Code] * detail.BasePrice);
            // Uses Index.Multiplier, as the refresh command does.
            var targetPositionAmount = Math.Round(_allPrice / (_monitorPortfolio.Index.Multiplier * _monitorPortfolio.IndexBasePrice));
            HedgingAmount = (int)targetPositionAmount;
            #region 
            // Unlike a refresh, this spreads the hedge over every futures row in list order.
            AverageCalculateHedging();
            #endregion
            // Updated only after the delta is applied, so the next edit subtracts this amount.
            _selectStockAmoutDic[selectedItem.Code] = selectedItem.ImportAmount;
        });

        /// <summary>
        /// Sum of every futures row's ImportAmount except the row at index; an index that matches
        /// no row sums them all.
        /// </summary>
        private int GetOtherImportAmount(int index)
        {
            var sum = 0;
            for (int i = 0; i < HedgingImportPositions.Count; i++)
            {
                if (i != index)
                {
                    sum += HedgingImportPositions[i].ImportAmount;
                }
            }
            return sum;
        }

        #region 
        /// <summary>
        /// Fills futures rows in order, giving each at most its holding in the needed direction,
        /// until the target change is used up.
        /// </summary>
        private void AverageCalculateHedging()
        {
            var count = 0;
            if (ExposureType == ExposureType.Absolute)
            {
                count =(int) Math.Round(ExposueValue, MidpointRounding.AwayFromZero) - HedgingAmount;

            }
            else
            {
                // Relative example: HedgingAmount 10 and ExposueValue 20 give round(2) - 10 = -8
                // lots.
                count =
                    (int)Math.Round((HedgingAmount * ExposueValue)/100, MidpointRounding.AwayFromZero) - HedgingAmount;
            }

            for (int i = 0; i < HedgingImportPositions.Count; i++)
            {
                // A positive change draws on buy holdings; zero or negative draws on the negative
                // sell holdings.
                var value = count > 0 ? HedgingImportPositions[i].BuyHoldAmount : HedgingImportPositions[i].SellHoldAmount;
                // A row takes the whole remainder when its holding covers it, or else its full
                // holding: -8 against sell holdings -5 and -10 gives -5, then -3.
                HedgingImportPositions[i].ImportAmount = Math.Abs(value) > Math.Abs(count) ? count : value;
                count = count - HedgingImportPositions[i].ImportAmount;
            }
            if (count != 0)
            {
                // Whatever the holdings cannot cover goes onto the first row, so the rows always
                // add up to the target change.
                HedgingImportPositions[0].ImportAmount += count;
            }
        }


        /// <summary>
        /// Works like AverageCalculateHedging, but only on rows whose code is the hedging setting's
        /// buy or sell contract with direction Sell. Afterwards it warns about any row that exceeds
        /// its holding.
        /// </summary>
        private void CalculateHedging()
        {
            var count = 0;
            if (ExposureType == ExposureType.Absolute)
            {
                count = (int)Math.Round(ExposueValue, MidpointRounding.AwayFromZero) - HedgingAmount;
              
            }
            else
            {
                count =
                    (int)Math.Round((HedgingAmount * ExposueValue) / 100, MidpointRounding.AwayFromZero) - HedgingAmount;
            }

            for (int i = 0; i < HedgingImportPositions.Count; i++)
            {
                // Rows that do not match keep their current ImportAmount.
                if ((_monitorPortfolio.HedgingSetting.BuyDirection == FuturesDirection.Sell &&
                    HedgingImportPositions[i].Code == _monitorPortfolio.HedgingSetting.BuyContractCode) ||
                    (_monitorPortfolio.HedgingSetting.SellDirection == FuturesDirection.Sell &&
                    HedgingImportPositions[i].Code == _monitorPortfolio.HedgingSetting.SellContractCode))
                {
                    var value = count > 0 ? HedgingImportPositions[i].BuyHoldAmount : HedgingImportPositions[i].SellHoldAmount;
                    HedgingImportPositions[i].ImportAmount = Math.Abs(value) > Math.Abs(count) ? count : value;
                    count = count - HedgingImportPositions[i].ImportAmount;
                    // The first matching row takes any remainder beyond its holding and count
                    // drops to 0, so any later matching row is set to 0.
                    if (count != 0)
                    {
                        HedgingImportPositions[i].ImportAmount += count;
                        count = 0;
                    }
                }
            }

            var haveNoEnoughStockStr = "";
            foreach (var item in HedgingImportPositions)
            {
                // Amount by which the row goes past its holding in its own direction; a row
                // exactly equal to its holding gives 0.
                double delta = 0; //对冲大于持仓的量
                double buyValue = item.BuyHoldAmount;
                double sellVaule = item.SellHoldAmount;
                double importValue = item.ImportAmount;
                if (importValue > 0)
                {
                    // Buy holding 5 with import 6 gives 1.
                    delta = buyValue - importValue >= 0.00000001 ? 0 : importValue - buyValue;
                }
                else if (importValue <0)
                {
                    // Import -6 against sell holding -5 gives 1.
                    delta = importValue - sellVaule >= 0.00000001 ? 0 : sellVaule - importValue;
                }
                else
                {
                    delta = 0;
                }
                if (delta != 0)
                {
                    haveNoEnoughStockStr += item.Code + ",";
                }

            }

            if (haveNoEnoughStockStr != "")
            {
                haveNoEnoughStockStr += LocalizationManager.Instance.LoadStringResource("POSITION_NOT_ENOUGH_STR2");
                ((AlphaTrade)Container).MessageBox.Show(haveNoEnoughStockStr,
                    LocalizationManager.Instance.LoadStringResource("WARN"), MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Builds the spot rows, taking each detail's Amount as the starting import amount, and
        /// sets the starting notional and hedge lots.
        /// </summary>
        private void FillRecord()
        {
            var allPrice = (double)0;
            Dictionary<string, ATPortfolioPositionImportItem> myPositions = new Dictionary<string, ATPortfolioPositionImportItem>();
            foreach (var item in _monitorPortfolio.Details)
            {
                // Only the first detail for a code creates a row; Dictionary.Add on
                // _selectStockAmoutDic throws for a key that is already present.
                if (!myPositions.ContainsKey(item.StockCode))
                {
                    var importItem = new ATPortfolioPositionImportItem();
                    importItem.Code = item.StockCode;
                    importItem.ImportAmount = item.Amount;
                    importItem.Name = item.StockName;
                    myPositions.Add(importItem.Code, importItem);
                    _selectStockAmoutDic.Add(importItem.Code, importItem.ImportAmount);
                }
                // Adds to _allPrice without resetting it, using the row's amount times this
                // detail's base price.
                _allPrice += myPositions[item.StockCode].ImportAmount * item.BasePrice;
                allPrice += item.BasePrice * item.Amount;
            }
            var targetPositionAmount = Math.Round(_allPrice / (_monitorPortfolio.Index.Multiplier * _monitorPortfolio.IndexBasePrice));
            HedgingAmount = (int)targetPositionAmount;
            // Spot holdings fill HoldAmount and EnableAmount only for codes that have a row; other
            // rows keep their defaults.
            var holdInfo = SELLAFENContext.EntrustData.GetStockHoldInfos(((QCControl)Container).GetAccount(OptionGroupAccountType.Spot), null);
            foreach (var item in holdInfo)
            {
                if (myPositions.ContainsKey(item.StockCode))
                {
                    myPositions[item.StockCode].HoldAmount = item.CurrentAmount;
                    myPositions[item.StockCode].EnableAmount = item.EnableAmount;
                }
            }
            // Assigned as a new collection instead of being refilled in place.
            ImportPostions = new ObservableCollection<ATPortfolioPositionImportItem>(myPositions.Values.ToList());
        }

        /// <summary>
        /// Builds one futures row per contract of the index's contract type, then records the
        /// futures account's holdings on those rows.
        /// </summary>
        private void FillFutureRecord()
        {
            HedgingImportPositions = new ObservableCollection<FutureATPortfolioPositionImportItem>();
            var ctype = MonitorItem.Index.ContractType;
            List<ContractCodeQueryResponse> resList = ((AlphaTrade)Container).ContractCodes;
            List<FullCode> responses = new List<FullCode>();
            foreach (var item in resList)
            {
                if (item.ContractType == ctype)
                {
                    FullCode fullCode = new FullCode();
                    fullCode.ProdCode = item.ContractCode;
                    // Every code is given the market CFFEX.
                    fullCode.Market = "CFFEX";
                    responses.Add(fullCode);
                }
            }

            // Sorted by ProdCode; both allocation methods fill earlier rows first, so this order
            // decides which contracts take lots.
            responses = responses.OrderBy(q => q.ProdCode).Select(q => new FullCode() { ProdCode = q.ProdCode, Market = "CFFEX" }).ToList();
            foreach (var item in responses)
            {
                FutureATPortfolioPositionImportItem temp = new FutureATPortfolioPositionImportItem();
                temp.Code = item.ProdCode;
                HedgingImportPositions.Add(temp);
            }

            List<FutureHoldInfoQueryResponse> holdInfo = SELLAFENContext.EntrustData.GetFutuHoldInfos(((QCControl)Container).GetAccount(OptionGroupAccountType.Futures), null);
            foreach (var hold in holdInfo)
            {
                // A holding is kept when its code contains the contract type, and it goes to the
                // first row whose code contains the holding's contract code.
                if (hold.ContractCode.Contains(_monitorPortfolio.Index.ContractType))
                {
                    // First throws when no row matches; the empty catch drops that holding.
                    try
                    {
                        var p1 = HedgingImportPositions.First(p => p.Code.Contains(hold.ContractCode));
                        // Buy holdings are stored positive and the rest as negative sell holdings,
                        // the sign every allocation relies on.
                        if (hold.EntrustBS == EntrustBS.Buy)
                        {
                            p1.BuyHoldAmount = hold.HoldAmount;
                        }
                        else
                        {
                            p1.SellHoldAmount = -hold.HoldAmount;
                        }
                    }
                    catch
                    {
                        //ignore
                    }
                    

                }
            }
        }

        /// <summary>
        /// Must run before any command. It resets targeting to Relative and copies the exposure
        /// settings. FillRecord sets HedgingAmount and FillFutureRecord builds the rows, and
        /// AverageCalculateHedging needs both before it can split the hedge.
        /// </summary>
        public void SetImportPortfolio(ATPortfolioMonitorItem monitorItem)
        {
            TargetType = TargetType.Relative;
            MonitorItem = monitorItem;
            ExposureType = monitorItem.ExposureType;
            ExposueValue = monitorItem.StandardExposure;
            // Matched by Id against the container's portfolio manager.
            _monitorPortfolio = ((AlphaTrade)Container).PortfolioManager.Portfolios.FirstOrDefault(a => a.Id == MonitorItem.Id);
            FillRecord();
            FillFutureRecord();
            AverageCalculateHedging();
        }

        public override bool Validate()
        {
            // 2147483647 is Int32.MaxValue; a larger total shows a warning and fails validation.
            if(InputTotalAmount > 2147483647.0)
            {
                ((AlphaTrade)Container).MessageBox.Show(LocalizationManager.Instance.LoadStringResource("IC_INPUT_RANGE_WARN"),
                    LocalizationManager.Instance.LoadStringResource("IC_TIP"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// One spot row: code, name, current and available holding, and the share amount to import.
    /// </summary>
    public class ATPortfolioPositionImportItem : ViewModelBase
    {
        public string Code
        {
            get { return GetValue(() => Code); }
            set { SetValue(() => Code, value); }
        }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        /// <summary>
        /// Current spot holding; RefreshCommand warns when ImportAmount is above it.
        /// </summary>
        public int HoldAmount
        {
            get { return GetValue(() => HoldAmount); }
            set { SetValue(() => HoldAmount, value); }
        }

        /// <summary>
        /// 现货可用持仓数量
        /// </summary>
        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// Shares to import; RefreshCommand sets it in steps of 100, and SpotAmountChangedCommand
        /// reads it after an edit.
        /// </summary>
        public int ImportAmount
        {
            get { return GetValue(() => ImportAmount); }
            set { SetValue(() => ImportAmount, value); }
        }

    }

}
