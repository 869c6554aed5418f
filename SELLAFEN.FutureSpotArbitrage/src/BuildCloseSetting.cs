/*
 * Holds the parameters for opening ("build") and closing one future-spot position pair: the future
 * code, order amounts, handicap choices with offsets, order direction and which leg goes first,
 * each stored through the base Setting's GetValue/SetValue. Spot legs are persisted as template ID
 * strings and resolved into DetailComInfo objects from the owning FutureSpotSetting's portfolio
 * list, while the resolved objects themselves are kept out of JSON. Commands copy build-side
 * choices to the close side. Validate checks the ETF option, the amounts and that the open and
 * close future directions are opposite, reporting the first problem through the top-level
 * FutureSpotArbitrage's MessageBox.
 */
using SELLAFEN.Common;
using Newtonsoft.Json;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// Container is expected to be a FutureSpotSetting, since Validate and GetDetailComInfo cast it
    /// to that type.
    /// </summary>
    public class BuildCloseSetting : Setting
    {
        public FullCode BuildFutureCode
        {
            get { return GetValue<FullCode>(() => BuildFutureCode); }
            set { SetValue(() => BuildFutureCode, value); }
        }

        public int BuildFutureAmount
        {
            get { return GetValue<int>(() => BuildFutureAmount); }
            set { SetValue(() => BuildFutureAmount, value); }
        }

        public int BuildSpotAmount
        {
            get { return GetValue<int>(() => BuildSpotAmount); }
            set { SetValue(() => BuildSpotAmount, value); }
        }

        /// <summary>
        /// Not serialized, so after loading it stays null until the BuildSpotTemplateID setter runs
        /// while Container is set.
        /// </summary>
        [JsonIgnore]
        public DetailComInfo BuildSpotCode
        {
            get { return GetValue<DetailComInfo>(() => BuildSpotCode); }
            set { SetValue(() => BuildSpotCode, value); }
        }

        public FutureHandicap BuildFutureHandicap
        {
            get { return GetValue<FutureHandicap>(() => BuildFutureHandicap); }
            set { SetValue(() => BuildFutureHandicap, value); }
        }

        public int BuildFutureHandicapOffset
        {
            get { return GetValue<int>(() => BuildFutureHandicapOffset); }
            set { SetValue(() => BuildFutureHandicapOffset, value); }
        }

        public FutureDirections BuildFutureDirection
        {
            get { return GetValue<FutureDirections>(() => BuildFutureDirection); }
            set { SetValue(() => BuildFutureDirection, value); }
        }

        public Handicap BuildSpotHandicap
        {
            get { return GetValue<Handicap>(() => BuildSpotHandicap); }
            set { SetValue(() => BuildSpotHandicap, value); }
        }

        public int BuildSpotHandicapOffset
        {
            get { return GetValue<int>(() => BuildSpotHandicapOffset); }
            set { SetValue(() => BuildSpotHandicapOffset, value); }
        }

        public bool BuildIsFutureFirst
        {
            get { return GetValue<bool>(() => BuildIsFutureFirst); }
            set { SetValue(() => BuildIsFutureFirst, value); }
        }

        public string BuildSpotTemplateID
        {
            get { return GetValue<string>(() => BuildSpotTemplateID); }
            set
            {
                SetValue(() => BuildSpotTemplateID, value);
                // Repeats the portfolio lookup each time the ID is assigned; an ID with no match,
                // or a null Container, stores null here.
                BuildSpotCode = GetDetailComInfo(value);
            }
        }

        
        public string CloseSpotTemplateID
        {
            get { return GetValue<string>(() => CloseSpotTemplateID); }
            set
            {
                SetValue(() => CloseSpotTemplateID, value);
                // Same lookup as on the build side, so CloseSpot follows CloseSpotTemplateID.
                CloseSpot = GetDetailComInfo(value);
            }
        }


        /// <summary>
        /// Persisted ETF template ID; within this class only the EtfTemplate setter writes it, and
        /// nothing here turns it back into an EtfTemplate object.
        /// </summary>
        public string EtfTemplateID
        {
            get { return GetValue<string>(() => EtfTemplateID); }
            set
            {
                SetValue(() => EtfTemplateID, value);
            }
        }

        public FullCode CloseFutureCode
        {
            get { return GetValue<FullCode>(() => CloseFutureCode); }
            set { SetValue(() => CloseFutureCode, value); }
        }

        public int CloseFutureAmount
        {
            get { return GetValue<int>(() => CloseFutureAmount); }
            set { SetValue(() => CloseFutureAmount, value); }
        }
        /// <summary>
        /// Not serialized; filled from CloseSpotTemplateID, or copied from BuildSpotCode by
        /// BuildSpotSelectedCommand.
        /// </summary>
        [JsonIgnore]
        public DetailComInfo CloseSpot
        {
            get { return GetValue<DetailComInfo>(() => CloseSpot); }
            set { SetValue(() => CloseSpot, value); }
        }

        public int CloseSpotAmount
        {
            get { return GetValue<int>(() => CloseSpotAmount); }
            set { SetValue(() => CloseSpotAmount, value); }
        }

        public FutureHandicap CloseFutureHandicap
        {
            get { return GetValue<FutureHandicap>(() => CloseFutureHandicap); }
            set { SetValue(() => CloseFutureHandicap, value); }
        }

        public int CloseFutureHandicapOffset
        {
            get { return GetValue<int>(() => CloseFutureHandicapOffset); }
            set { SetValue(() => CloseFutureHandicapOffset, value); }
        }

        public FutureDirections CloseFutureEntrustDirection
        {
            get { return GetValue<FutureDirections>(() => CloseFutureEntrustDirection); }
            set { SetValue(() => CloseFutureEntrustDirection, value); }
        }

        public Handicap CloseSpotHandicap
        {
            get { return GetValue<Handicap>(() => CloseSpotHandicap); }
            set { SetValue(() => CloseSpotHandicap, value); }
        }

        public int CloseSpotHandicapOffset
        {
            get { return GetValue<int>(() => CloseSpotHandicapOffset); }
            set { SetValue(() => CloseSpotHandicapOffset, value); }
        }

        public bool CloseIsFutureFirst
        {
            get { return GetValue<bool>(() => CloseIsFutureFirst); }
            set { SetValue(() => CloseIsFutureFirst, value); }
        }

        public bool IsOpenEtfBuyReedem
        {
            get { return GetValue<bool>(() => IsOpenEtfBuyReedem); }
            set { SetValue(() => IsOpenEtfBuyReedem, value); }
        }

        [JsonIgnore]
        public EtfDetailTemplateSetting EtfTemplate
        {
            get { return GetValue<EtfDetailTemplateSetting>(() => EtfTemplate);}
            set 
            { 
                SetValue(() => EtfTemplate, value);
                // Assigning null clears the object but leaves EtfTemplateID as it was.
                if (EtfTemplate != null)
                {
                    EtfTemplateID = value.TemplateID;
                }          
            }
        }


        /// <summary>
        /// The defaults form a pair that passes Validate's direction check: open by selling the
        /// future with ActiveBuy and close with CoverBuy at PassiveBuy, while the spot uses Buy1 on
        /// open and Sell1 on close.
        /// </summary>
        public BuildCloseSetting()
        {
            BuildFutureDirection = FutureDirections.Sell;
            BuildFutureHandicap = FutureHandicap.ActiveBuy;
            BuildSpotHandicap = Handicap.Buy1;
            CloseFutureEntrustDirection = FutureDirections.CoverBuy;
            CloseFutureHandicap = FutureHandicap.PassiveBuy;
            CloseSpotHandicap = Handicap.Sell1;
        }
        /// <summary>
        /// Each read builds a new RelayCommand, whose action copies the build future code to the
        /// close side so both legs start on the same code.
        /// </summary>
        [JsonIgnore]
        public ICommand BuildFutureSelectedCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand(() =>
                {
                    CloseFutureCode = BuildFutureCode;
                });
            }
        }
        /// <summary>
        /// Copies whatever BuildSpotCode currently holds, including null, into CloseSpot.
        /// </summary>
        [JsonIgnore]
        public ICommand BuildSpotSelectedCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand(() =>
                {
                    CloseSpot = BuildSpotCode;
                });
            }
        }
        /// <summary>
        /// Sets the close direction to the counterpart of the build direction, which gives a pair
        /// that passes the direction check in Validate.
        /// </summary>
        [JsonIgnore]
        public ICommand BuildFutureDirectionCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand(() =>
                {
                    // Example: Sell gives CoverBuy and Buy gives CoverSell; any value outside the
                    // four cases leaves CloseFutureEntrustDirection unchanged.
                    switch (BuildFutureDirection)
                    {
                        case FutureDirections.CoverBuy:
                            CloseFutureEntrustDirection = FutureDirections.Sell;
                            break;
                        case FutureDirections.Buy:
                            CloseFutureEntrustDirection = FutureDirections.CoverSell;
                            break;
                        case FutureDirections.CoverSell:
                            CloseFutureEntrustDirection = FutureDirections.Buy;
                            break;
                        case FutureDirections.Sell:
                            CloseFutureEntrustDirection = FutureDirections.CoverBuy;
                            break;
                        default:
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Not serialized; Validate matches it against the container's templates to get the Name
        /// shown in error messages.
        /// </summary>
        [JsonIgnore]
        public string TemplateID
        {
            get { return GetValue<string>(() => TemplateID); }
            set { SetValue(() => TemplateID, value); }
        }

        /// <summary>
        /// Returns true with no checks when TemplateID matches no template. Otherwise it runs the
        /// checks in order, and the first failure shows one error dialog and returns false.
        /// </summary>
        public override bool Validate()
        {
            // Starts from null, so the null check below returns early when no template matches.
            DetailTemplateSetting selectedTempalte = null;
            // Linear search that stops at the first equal ID, so duplicate template IDs resolve to
            // the earliest entry.
            foreach (var item in ((FutureSpotSetting)Container).TemplateSet.TemplateList)
            {
                if (item.TemplateID == TemplateID)
                {
                    selectedTempalte = item;
                    break;
                }
            }
            if (selectedTempalte == null)
                return true;

            // The ETF check runs only when this option is on, and it fails for a null template or
            // one whose TemplateID is empty.
            if (IsOpenEtfBuyReedem)
            {
                if (EtfTemplate == null||EtfTemplate.TemplateID=="")
                {
                    ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show
                        (string.Format("策略【{0}】中开久ETF申赎设置错误。", selectedTempalte.Name),
                        "设置错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }

            // Each amount must be non-zero, and negative values pass these checks. The order is
            // open future, open spot, close future, then close spot, and each message names the
            // strategy, the phase and the leg.
            if (BuildFutureAmount == 0)
            {
                ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show
                    (string.Format("策略 【{0}】开仓时，期货下单数量不可为零。", selectedTempalte.Name),
                    "设置错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            else if (BuildSpotAmount == 0)
            {
                ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show
                    (string.Format("策略 【{0}】开仓时，现货下单数量不可为零。", selectedTempalte.Name),
                    "设置错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            else if (CloseFutureAmount == 0)
            {
                ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show
                    (string.Format("策略 【{0}】平仓时，期货下单数量不可为零。", selectedTempalte.Name),
                    "设置错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            else if (CloseSpotAmount == 0)
            {
                ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show
                    (string.Format("策略 【{0}】平仓时，现货下单数量不可为零。", selectedTempalte.Name),
                    "设置错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            else if (BuildFutureDirection.ToString().Contains("Buy")
                && CloseFutureEntrustDirection.ToString().Contains("Buy"))
            {
                ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show
                    (string.Format("策略 【{0}】开仓时期货买入，平仓时期货也为买入方向，不可行。请修改待开仓平仓的委托方向！", selectedTempalte.Name),
                    "设置错误", MessageBoxButton.OK, MessageBoxImage.Error);
                // Reached when both enum names contain "Buy", which covers Buy and CoverBuy. For
                // example, Buy with CoverBuy is rejected, while Sell with CoverBuy passes both
                // name checks.
                return false;
            }
            else if (BuildFutureDirection.ToString().Contains("Sell")
                && CloseFutureEntrustDirection.ToString().Contains("Sell"))
            {
                ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show
                    (string.Format("策略 【{0}】开仓时期货卖出，平仓时期货也为卖出方向，不可行。请修改待开仓平仓的委托方向！", selectedTempalte.Name),
                    "设置错误", MessageBoxButton.OK, MessageBoxImage.Error);
                // Same test on "Sell": for example, Sell with CoverSell is rejected.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first entry in the container's PortfiloList whose TemplateID equals the
        /// argument, or null when none matches or Container is null.
        /// </summary>
        private DetailComInfo GetDetailComInfo(string portfolioID)
        {
            return ((FutureSpotSetting)Container)?.PortfolioSetting.PortfiloList.FirstOrDefault(e => e.TemplateID == portfolioID);
        }

        /// <summary>
        /// Reassigns the code and template-ID properties to their current values so that their
        /// setters run again.
        /// </summary>
        public void RaisePropertyChanged()
        {
            var tempBuildFutureCode = BuildFutureCode;
            var tempBuildSpotTemplateID = BuildSpotTemplateID;
            // Going through null first gives SetValue two differing values rather than one
            // assignment of the same object.
            BuildFutureCode = null;
            BuildFutureCode = tempBuildFutureCode;
            // Reassigning the ID reruns its setter, which resolves BuildSpotCode again against the
            // current Container; the saved ID is kept even if that lookup returns null.
            BuildSpotTemplateID = tempBuildSpotTemplateID;
            var tempCloseFutureCode = CloseFutureCode;
            var tempCloseSpotTemplateID = CloseSpotTemplateID;
            CloseFutureCode = null;
            CloseFutureCode = tempCloseFutureCode;
            CloseSpotTemplateID = tempCloseSpotTemplateID;
        }
    }
}
