/*
 * Holds the settings of one arbitrage strategy between two portfolios: the pair itself, one order
 * setting for building and one for closing, and two timing integers. The portfolio objects are
 * left out of JSON and only their IDs are written, with the setters keeping the IDs in step.
 * Validate checks the pair and then the two directions in order, and shows a warning box through
 * the CrossFutureArbitrage container on the first failure. CF_OrderSetting carries a group
 * direction, an entrust order, and a futures direction, handicap and offset for each of the two
 * portfolios.
 */
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace SELLAFEN.CrossFutureArbitrage
{
    [Serializable]
    public class Strategy : Setting
    {
        public string StrategyID 
        {
            get { return this.GetValue(() => StrategyID); }
            set { this.SetValue(() => StrategyID, value); }
        }

        public string Name
        {
            get { return this.GetValue(() => Name); }
            set { this.SetValue(() => Name, value); }
        }

        /// <summary>
        /// Serialized in place of PortA; it is written by the PortA setter and becomes null when
        /// PortA is set to null.
        /// </summary>
        public string PortAID { get; set; }

        public string PortBiD { get; set; }

        [JsonIgnore]
        public Portfolio PortA 
        {
            get { return this.GetValue(() => PortA); }
            set 
            { 
                this.SetValue(() => PortA, value);
                // This runs after SetValue, so the ID follows every assignment, including null.
                PortAID = value?.PortfolioID;
            }
        }

        [JsonIgnore]
        public Portfolio PortB
        {
            get { return this.GetValue(() => PortB); }
            set
            {
                this.SetValue(() => PortB, value);
                PortBiD = value?.PortfolioID;
            }
        }

        public CF_OrderSetting BuildSetting 
        {
            get { return this.GetValue(() => BuildSetting); }
            set { this.SetValue(() => BuildSetting, value); }
        }

        public CF_OrderSetting CloseSetting
        {
            get { return this.GetValue(() => CloseSetting); }
            set { this.SetValue(() => CloseSetting, value); }
        }

        public int ResubmitTime
        {
            get { return this.GetValue(() => ResubmitTime); }
            set { this.SetValue(() => ResubmitTime, value); }
        }

        public int SubmitIntervalTime
        {
            get { return this.GetValue(() => SubmitIntervalTime); }
            set { this.SetValue(() => SubmitIntervalTime, value); }
        }

        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
        }

        public override bool Validate()
        {
            // This check comes first so that the PortfolioID comparison below never reads a null
            // portfolio.
            if (PortA == null || PortB == null)
            {
                ((CrossFutureArbitrage)this.Container).MessageBox.Show("请选择组合", "参数错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // The portfolios are compared by ID, so two distinct objects with the same ID are
            // rejected.
            if (this.PortA.PortfolioID == this.PortB.PortfolioID)
            {
                ((CrossFutureArbitrage)this.Container).MessageBox.Show("组合A和组合B不能相同", "参数错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Both settings are read without a null check, so BuildSetting and CloseSetting must
            // be assigned before Validate runs.
            if (BuildSetting.OrderDirection == CloseSetting.OrderDirection)
            {
                ((CrossFutureArbitrage)this.Container).MessageBox.Show("建仓与平仓指令方向不能相同", "参数错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Strategy uses one instance for building and one for closing, and Validate requires their
    /// OrderDirection values to differ.
    /// </summary>
    [Serializable]
    public class CF_OrderSetting : ViewModelBase
    {
        public GroupOrderDirection OrderDirection
        {
            get { return this.GetValue(() => OrderDirection); }
            set { this.SetValue(() => OrderDirection, value); }
        }

        public PortfolioEntrustOrder EntrustOrder
        {
            get { return this.GetValue(() => EntrustOrder); }
            set { this.SetValue(() => EntrustOrder, value); }
        }

        public FuturesOrderDirection GroupADirection
        {
            get { return this.GetValue(() => GroupADirection); }
            set { this.SetValue(() => GroupADirection, value); }
        }

        public FuturesOrderDirection GroupBDirection
        {
            get { return this.GetValue(() => GroupBDirection); }
            set { this.SetValue(() => GroupBDirection, value); }
        }

        public FutureHandicap HandicapA 
        {
            get { return this.GetValue(() => HandicapA); }
            set { this.SetValue(() => HandicapA, value); }
        }

        public int HandicapOffsetA
        {
            get { return this.GetValue(() => HandicapOffsetA); }
            set { this.SetValue(() => HandicapOffsetA, value); }
        }

        public FutureHandicap HandicapB
        {
            get { return this.GetValue(() => HandicapB); }
            set { this.SetValue(() => HandicapB, value); }
        }

        public int HandicapOffsetB
        {
            get { return this.GetValue(() => HandicapOffsetB); }
            set { this.SetValue(() => HandicapOffsetB, value); }
        }
    }
}
