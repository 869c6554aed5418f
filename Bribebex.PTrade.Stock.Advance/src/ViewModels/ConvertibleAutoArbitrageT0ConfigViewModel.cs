/*
 * Backs a configuration dialog for convertible bond T+0 auto-arbitrage: it offers price-level and
 * close-type choices, loads a stored parameter and checks the edited values. Rates are held as
 * percentages while editing and as fractions in the parameter, so SetParameterValue scales them up
 * by 100 and IsValid scales them back down.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using System.Collections.Generic;
    using Bribebex.Core;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;

    using Bribebex.WPF.Core;

    public class ConvertibleAutoArbitrageT0ConfigViewModel : ConfigDialog
    {
        public ConvertibleAutoArbitrageT0ConfigViewModel(IToolParameter parameter, bool isReadOnly)
            : base(parameter, isReadOnly)
        {
        }

        /// <summary>
        /// A new list is built on each read, so every binding gets its own instance. The bond and
        /// stock lists share only Handicap.LastPrice.
        /// </summary>
        public List<Handicap> BondHandicaps => new List<Handicap> { Handicap.LastPrice, Handicap.OfferPrice1, Handicap.OfferPrice2, Handicap.OfferPrice3, Handicap.OfferPrice4, Handicap.OfferPrice5, Handicap.UpPrice };

        /// <summary>
        /// Stock choices are the last price, bid levels 1 to 5 and the down price, while bond
        /// choices use offer levels and the up price.
        /// </summary>
        public List<Handicap> StockHandicaps => new List<Handicap> { Handicap.LastPrice, Handicap.BidPrice1, Handicap.BidPrice2, Handicap.BidPrice3, Handicap.BidPrice4, Handicap.BidPrice5, Handicap.DownPrice };

        /// <summary>
        /// Each entry is an anonymous object with Key and Value members. The bond and stock lists
        /// hold the same two entries.
        /// </summary>
        public List<object> BondCloseTypes => new List<object>
                                                    {
                                                      new { Key = "LimitOrder", Value = "无限售盘尾一次性对冲" },
                                                      new { Key = "Custom", Value = "N均分对冲" }
                                                  };

        public List<object> StockCloseTypes => new List<object>
                                                   {
                                                       new { Key = "LimitOrder", Value = "无限售盘尾一次性对冲" },
                                                       new { Key = "Custom", Value = "N均分对冲" }
                                                   };

        /// <summary>
        /// Shown as a percentage while the dialog is open, for example 5 for a stored 0.05.
        /// </summary>
        public double PremiumRate { get => this.GetValue(() => this.PremiumRate); set => this.SetValue(() => this.PremiumRate, value); }

        public double MinPremiumRate { get => this.GetValue(() => this.MinPremiumRate); set => this.SetValue(() => this.MinPremiumRate, value); }

        public int EntrustAmount { get => this.GetValue(() => this.EntrustAmount); set => this.SetValue(() => this.EntrustAmount, value); }

        public Handicap BondHandicap { get => this.GetValue(() => this.BondHandicap); set => this.SetValue(() => this.BondHandicap, value); }

        public Handicap StockHandicap { get => this.GetValue(() => this.StockHandicap); set => this.SetValue(() => this.StockHandicap, value); }

        public int BondCloseType { get => this.GetValue(() => this.BondCloseType); set => this.SetValue(() => this.BondCloseType, value); }

        public int StockCloseType { get => this.GetValue(() => this.StockCloseType); set => this.SetValue(() => this.StockCloseType, value); }

        protected override void SetParameterValue(IToolParameter parameter)
        {
            // Any other parameter type leaves every property unchanged.
            if (parameter is ConvertibleAutoArbitrageT0Parameter value)
            {
                // Both rates are multiplied by 100, so a stored 0.03 is shown as 3.
                this.PremiumRate = value.PremiumRate * 100;
                this.MinPremiumRate = value.MinPremiumRate * 100;
                this.EntrustAmount = value.EntrustAmount;
                this.BondHandicap = value.BondHandicap;
                this.StockHandicap = value.StockHandicap;
                this.BondCloseType = value.BondCloseType;
                this.StockCloseType = value.StockCloseType;
            }
        }

        protected override bool IsValid()
        {
            // Both rates carry the same scale here, so comparing the percentages gives the same
            // result as comparing the fractions. Input is rejected when PremiumRate is equal to or
            // greater than MinPremiumRate.
            if (DoubleHelper.DoubleGreaterThanEquals(this.PremiumRate, this.MinPremiumRate))
            {
                MessageBox.Info("'要买入的可转债的个数'不能大于'买入警戒线'", "提示");
                return false;
            }

            // This runs only after the check passes. It turns the percentages back into fractions,
            // so 3 becomes 0.03, before base validation runs.
            this.PremiumRate /= 100;
            this.MinPremiumRate /= 100;
            return base.IsValid();
        }
    }
}
