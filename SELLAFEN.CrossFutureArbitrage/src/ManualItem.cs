/*
 * Manages one manual-order panel for cross-future arbitrage. The user picks a strategy, an order
 * quantity, and a handicap with an offset for each of legs A and B. The commands then either send
 * a one-shot entrust through the container's CFAMonitorRegion, or withdraw and resubmit the
 * selected port codes through CF_ArbitrageInfoRegion. Changing the selection checks both ports,
 * keeps SelectedStrategyID in step, and refreshes the monitor item, the chart and the portfolio
 * detail. Update later re-resolves SelectedStrategy from Strategies by that ID. The handlers
 * assume Container is a CrossFutureArbitrage, and a QCControl for message boxes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using TORREBEX.WPF.Core;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class ManualItem : Region
    {

        /// <summary>
        /// Kept out of JSON. OnSelectedStrategyChanged writes it to match SelectedStrategy, or sets
        /// it to null, and Update reads it back to find the strategy again.
        /// </summary>
        [JsonIgnore]
        public string SelectedStrategyID { get { return GetValue(() => SelectedStrategyID); } set { SetValue(() => SelectedStrategyID, value); } }

        /// <summary>
        /// 策略列表
        /// </summary>
        public ObservableCollection<Strategy> Strategies { get { return GetValue(() => Strategies); } set { SetValue(() => Strategies, value); } }

        public string ManualItemID { get { return GetValue(() => ManualItemID); } set { SetValue(() => ManualItemID, value); } }
        /// <summary>
        /// Quantity passed to every ManualItemEntrust call; Initialize starts it at 1.
        /// </summary>
        public int ManualOrderNum { get { return GetValue(() => ManualOrderNum); } set { SetValue(() => ManualOrderNum, value); } }
        /// <summary>
        /// Each leg's handicap and offset are passed unchanged, as pairs (HandicapA,
        /// HandicapOffsetA, HandicapB, HandicapOffsetB), to ManualItemEntrust.
        /// </summary>
        public FutureHandicap HandicapA { get { return GetValue(() => HandicapA); } set { SetValue(() => HandicapA, value); } }
        public int HandicapOffsetA { get { return GetValue(() => HandicapOffsetA); } set { SetValue(() => HandicapOffsetA, value); } }
        public FutureHandicap HandicapB { get { return GetValue(() => HandicapB); } set { SetValue(() => HandicapB, value); } }
        public int HandicapOffsetB { get { return GetValue(() => HandicapOffsetB); } set { SetValue(() => HandicapOffsetB, value); } }

        /// <summary>
        /// 当前组合
        /// </summary>
        public Strategy SelectedStrategy { get { return GetValue(() => SelectedStrategy); } set { SetValue(() => SelectedStrategy, value); } }

        /// <summary>
        /// The four basis values are only reset to 0 here, at construction and on every strategy
        /// change; nothing in this class reads them.
        /// </summary>
        public double ReverseOpenBasis { get { return GetValue(() => ReverseOpenBasis); }set {  SetValue(() => ReverseOpenBasis, value); } }
        public double ReverseCloseBasis { get { return GetValue(() => ReverseCloseBasis); } set { SetValue(() => ReverseCloseBasis, value); } }
        public double NomalOpenBasis { get { return GetValue(() => NomalOpenBasis); } set { SetValue(() => NomalOpenBasis, value); } }
        public double NomalCloseBasis { get { return GetValue(() => NomalCloseBasis); } set { SetValue(() => NomalCloseBasis, value); } }


        /// <summary>
        /// 投资组合选择变更命令
        /// </summary>
        public ICommand SelectedStrategyChangedCommand
        {
            // Each read of a command property builds a fresh RelayCommand bound to the matching
            // handler.
            get { return new RelayCommand(OnSelectedStrategyChanged); }
        }

        public ICommand LoadedCommand
        {
            get { return new RelayCommand(OnLoaded); }
        }

        /// <summary>
        /// 正向开仓一键委托命令
        /// </summary>
        public ICommand NomalOpenCommand
        {
            get { return new RelayCommand(NomalOpen); }
        }

        /// <summary>
        /// 撤单并重发命令
        /// </summary>
        public ICommand ResubmitCommand
        {
            get { return new RelayCommand(Resubmit); }
        }

        /// <summary>
        /// 正向平仓一键委托命令
        /// </summary>
        public ICommand NomalCloseCommand
        {
            get { return new RelayCommand(NomalClose); }
        }

        /// <summary>
        /// 反向开仓一键委托命令
        /// </summary>
        public ICommand ReverseOpenCommand
        {
            get { return new RelayCommand(ReverseOpen); }
        }

        /// <summary>
        /// 反向撤单重发命令
        /// </summary>
        public ICommand ReverseResubmitCommand
        {
            get { return new RelayCommand(ReverseResubmit); }
        }

        /// <summary>
        /// 反向平仓一键委托命令
        /// </summary>
        public ICommand ReverseCloseCommand
        {
            get { return new RelayCommand(ReverseClose); }
        }
        /// <summary>
        /// 投资组合选择-变更命令
        /// </summary>
        void OnSelectedStrategyChanged()
        {
            if (SelectedStrategy != null)
            {
                // A strategy whose A or B port is not OK cannot stay selected: both the object and
                // its ID are cleared and a warning is shown.
                if (!SelectedStrategy.PortA.IsOk || !SelectedStrategy.PortB.IsOk)
                {
                    SelectedStrategyID = null;
                    SelectedStrategy = null;
                    ((QCControl)Container).MessageBox.Show(SELLAFEN.Assets.Resources.Prompt_Common, SELLAFEN.Assets.Resources.Text_StrategyInitRed, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    SelectedStrategyID = SelectedStrategy.StrategyID;
                }
            }
            else
            {
                SelectedStrategyID = null;
            }
            // This runs for a null selection too, so the monitor, chart and detail regions are
            // refreshed with null or an empty ID rather than left showing the old strategy.
            var container = Container as CrossFutureArbitrage;
            container.CFAMonitorRegion.AddCFAMonitorItem(SelectedStrategy, this);
            container.CFAMonitorRegion.ResetChart(SelectedStrategy);
            if (SelectedStrategy != null)
            {             
                container.CF_TradeMonitorRegion.PortfolioDetailRegion.ResetDetail(SelectedStrategy.StrategyID);
            }
            else
            {                
                // An empty ID is what the detail region receives when nothing is selected.
                container.CF_TradeMonitorRegion.PortfolioDetailRegion.ResetDetail(string.Empty);
            }
            // Basis values start over for each newly chosen strategy, or for none.
            ReverseOpenBasis = 0;
            NomalOpenBasis = 0;
            ReverseCloseBasis = 0;
            NomalCloseBasis = 0;
        }

        /// <summary>
        /// 正向开仓一键委托命令
        /// </summary>
        void NomalOpen()
        {
            if (SelectedStrategy != null)
            {
                // The normal command follows the strategy's configured direction: a BuildSetting
                // of Nomal gives ArbitrageDirections.Nomal, and anything else falls back to
                // OpenShelf. The reverse commands always send OpenShelf.
                ArbitrageDirections direction = ArbitrageDirections.OpenShelf;
                if (SelectedStrategy.BuildSetting.OrderDirection == GroupOrderDirection.Nomal)
                {
                    direction = ArbitrageDirections.Nomal;
                }
                var container = Container as CrossFutureArbitrage;
                // Open and close share this call and differ only in the resource text:
                // Entrust_OrderNomal here, Entrust_Close in the close commands.
                container.CFAMonitorRegion.ManualItemEntrust(SelectedStrategy.StrategyID, SELLAFEN.Assets.Resources.Entrust_OrderNomal, direction, ManualOrderNum, HandicapA, HandicapOffsetA, HandicapB, HandicapOffsetB);
            }
        }

        /// <summary>
        /// 撤单并重发命令
        /// </summary>
        void Resubmit()
        {
            if (SelectedStrategy == null)
                return;

            try
            {
                var container = Container as CrossFutureArbitrage;
                PortfolioDetail portfolioDetail = container.CF_TradeMonitorRegion.PortfolioDetailRegion;
                // Gathers the codes of the rows ticked in the A-port detail list; the HashSet
                // keeps one entry per code even if two rows share it.
                HashSet<string> lstrPortA = new HashSet<string>();
                lstrPortA.Clear();
                foreach (PortInfo item in portfolioDetail.APortDetail)
                {
                    if (item.IsSelected)
                    {
                        lstrPortA.Add(item.Code);
                    }
                }

                // The same collection for the B-port list. Either set may be empty if no rows are
                // ticked, and it is passed on as is.
                HashSet<string> lstrPortB = new HashSet<string>();
                lstrPortB.Clear();
                foreach (PortInfo item in portfolioDetail.BPortDetail)
                {
                    if (item.IsSelected)
                    {
                        lstrPortB.Add(item.Code);
                    }
                }

                // Same direction rule as NomalOpen, so resubmission follows the strategy's
                // configured direction.
                ArbitrageDirections direction = ArbitrageDirections.OpenShelf;
                if (SelectedStrategy.BuildSetting.OrderDirection == GroupOrderDirection.Nomal)
                {
                    direction = ArbitrageDirections.Nomal;
                }

                // Any exception from collecting selections or from the withdraw-and-resubmit call
                // is shown to the user as a warning.
                container.CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.ManualItemWithdrawRedeem(
                    lstrPortA, lstrPortB, SelectedStrategy.StrategyID, direction);

            }
            catch (Exception ex)
            {
                ((QCControl)Container).MessageBox.Show(SELLAFEN.Assets.Resources.Prompt_Common, ex.Message, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 正向平仓一键委托命令
        /// </summary>
        void NomalClose()
        {
            // Mirrors NomalOpen, but labels the entrust as a close.
            if (SelectedStrategy != null)
            {
                ArbitrageDirections direction = ArbitrageDirections.OpenShelf;
                if (SelectedStrategy.BuildSetting.OrderDirection == GroupOrderDirection.Nomal)
                {
                    direction = ArbitrageDirections.Nomal;
                }
                var container = Container as CrossFutureArbitrage;
                container.CFAMonitorRegion.ManualItemEntrust(SelectedStrategy.StrategyID, SELLAFEN.Assets.Resources.Entrust_Close, direction, ManualOrderNum, HandicapA, HandicapOffsetA, HandicapB, HandicapOffsetB);
            }
        }

        /// <summary>
        /// 反向开仓一键委托命令
        /// </summary>
        void ReverseOpen()
        {
            // Reverse open skips the BuildSetting check and always entrusts with OpenShelf, using
            // the same quantity and handicap settings.
            if (SelectedStrategy != null)
            {
                var container = Container as CrossFutureArbitrage;
                container.CFAMonitorRegion.ManualItemEntrust(SelectedStrategy.StrategyID, SELLAFEN.Assets.Resources.Entrust_OrderNomal, ArbitrageDirections.OpenShelf, ManualOrderNum, HandicapA, HandicapOffsetA, HandicapB, HandicapOffsetB);
            }
        }

        /// <summary>
        /// 反向撤单重发命令
        /// </summary>
        void ReverseResubmit()
        {
            // Same selection gathering as Resubmit, but with a fixed OpenShelf direction and no
            // try/catch, so an exception here is not turned into a warning dialog.
            if (SelectedStrategy == null)
                return;

            var container = Container as CrossFutureArbitrage;
            PortfolioDetail portfolioDetail = container.CF_TradeMonitorRegion.PortfolioDetailRegion;
            HashSet<string> lstrPortA = new HashSet<string>();
            lstrPortA.Clear();
            foreach (PortInfo item in portfolioDetail.APortDetail)
            {
                if (item.IsSelected)
                {
                    lstrPortA.Add(item.Code);
                }
            }

            HashSet<string> lstrPortB = new HashSet<string>();
            lstrPortB.Clear();
            foreach (PortInfo item in portfolioDetail.BPortDetail)
            {
                if (item.IsSelected)
                {
                    lstrPortB.Add(item.Code);
                }
            }

            // Passes the selected A and B codes with the strategy ID so the arbitrage info region
            // can withdraw and re-place those orders.
            container.CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.ManualItemWithdrawRedeem(lstrPortA, lstrPortB, SelectedStrategy.StrategyID, ArbitrageDirections.OpenShelf);

        }

        /// <summary>
        /// 反向平仓一键委托命令
        /// </summary>
        void ReverseClose()
        {
            // Reverse close: the Entrust_Close label with a fixed OpenShelf direction.
            if (SelectedStrategy != null)
            {
                var container = Container as CrossFutureArbitrage;
                container.CFAMonitorRegion.ManualItemEntrust(SelectedStrategy.StrategyID, SELLAFEN.Assets.Resources.Entrust_Close, ArbitrageDirections.OpenShelf, ManualOrderNum, HandicapA, HandicapOffsetA, HandicapB, HandicapOffsetB);
            }
        }

        /// <summary>
        /// The handler behind LoadedCommand has no body, so that command does nothing when
        /// executed.
        /// </summary>
        void OnLoaded()
        {
        }

        /// <summary>
        /// The ID is stored before Initialize applies the default quantity, handicaps, offsets and
        /// basis values.
        /// </summary>
        public ManualItem(string ID)
        {
            ManualItemID = ID;
            Initialize();
        }

        public void Update()
        {
            // Looks up the strategy whose StrategyID equals SelectedStrategyID; if none matches,
            // SelectedStrategy becomes null. Strategies must be set before calling, or
            // FirstOrDefault throws on a null source.
            SelectedStrategy = Strategies.FirstOrDefault(a => a.StrategyID == SelectedStrategyID);
        }

        private void Initialize()
        {
            // Defaults: one lot, SingFivePlus on both legs with zero offset, and every basis at 0.
            ManualOrderNum = 1;
            ReverseOpenBasis = 0;
            NomalOpenBasis = 0;
            ReverseCloseBasis = 0;
            NomalCloseBasis = 0;
            HandicapA = FutureHandicap.SingFivePlus;
            HandicapB = FutureHandicap.SingFivePlus;
            HandicapOffsetA = 0;
            HandicapOffsetB = 0;
        }

        /// <summary>
        /// Only hands the container to the base class; the command handlers later read it through
        /// Container and cast it.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
        }
    }
}
