/*
 * Tracks one stock together with its own ChaseLimitUpParaTemplateInfo. It is built either from a
 * confirm response plus a template or from a saved ConfigItem. Properties go through GetValue and
 * SetValue of BindableBase. The public fields, including the progress flags, are plain and change
 * without notification.
 */
namespace Bribebex.PTrade.Stock.Advance.Models
{
    using System;
    using QUABERIX.Common.Models;
    using Bribebex.WPF.Core;
    using Bribebex.TradeApi;
    using Bribebex.Core;
    using Bribebex.PBOXFAST.Infrastructure;

    public class LimitupEntrustMonitor : BindableBase
    {
        /// <summary>
        /// Public fields rather than properties: writing to them raises no change notification,
        /// unlike the properties below.
        /// </summary>
        public string ExchangeType;
        public string MarketCode;
        public QuoteSnapshot QuoteSnapshot;
        public QuoteCode StockCodeKey;
        public decimal LastPrice;
        public bool IsEntrusting;
        public bool HasEntrusted;
        public bool IsWithDrawing;
        public bool HasWithdrawed;

        /// <summary>
        /// If either argument is null, nothing is set and every property keeps its default. The
        /// template is wrapped in a new ChaseLimitUpParaTemplateInfo rather than stored as passed.
        /// </summary>
        public LimitupEntrustMonitor(InputConfirmResponse response, ChaseLimitUpParaTemplateInfo template)
        {
            if (response != null && template != null)
            {
                StockCode = response.StockCode;
                StockName = response.StockName;
                ExchangeType = response.ExchangeType;
                ParaTemplate = new ChaseLimitUpParaTemplateInfo(template);
            }
        }

        /// <summary>
        /// Restores a monitor from configuration. The item's key is the stock code and named
        /// sub-items hold the rest. PlanAmount is parsed with Convert.ToInt64, so a non-numeric
        /// value throws FormatException and a null string gives 0. Unlike the other constructor,
        /// this one does not check its argument for null.
        /// </summary>
        public LimitupEntrustMonitor(ConfigItem monitorConfig)
        {
            StockCode = monitorConfig.Key;
            StockName = monitorConfig["StockName"].Value;
            ExchangeType = monitorConfig["ExchangeType"].Value;
            PlanAmount = Convert.ToInt64(monitorConfig["PlanAmount"].Value);

            ParaTemplate = new ChaseLimitUpParaTemplateInfo(monitorConfig["ParaTemplate"]);
        }

        public MonitorState State
        {
            get { return this.GetValue(() => this.State); }
            set { this.SetValue(() => this.State, value); }
        }

        public MonitorWorkState WorkState
        {
            get { return this.GetValue(() => this.WorkState); }
            set { this.SetValue(() => this.WorkState, value); }
        }

        public string StockCode
        {
            get { return this.GetValue(() => this.StockCode); }
            set { this.SetValue(() => this.StockCode, value); }
        }

        public string StockName
        {
            get { return this.GetValue(() => this.StockName); }
            set { this.SetValue(() => this.StockName, value); }
        }

        public long PlanAmount
        {
            get { return this.GetValue(() => this.PlanAmount); }
            set { this.SetValue(() => this.PlanAmount, value); }
        }

        public decimal CirculationAmount		
        {
            get { return this.GetValue(() => this.CirculationAmount); }
            set { this.SetValue(() => this.CirculationAmount, value); }
        }

        public long BuyFirstAmount
        {
            get { return this.GetValue(() => this.BuyFirstAmount); }
            set { this.SetValue(() => this.BuyFirstAmount, value); }
        }

        public string Remark
        {
            get { return this.GetValue(() => this.Remark); }
            set { this.SetValue(() => this.Remark, value); }
        }

        public ChaseLimitUpParaTemplateInfo ParaTemplate
        {
            get { return this.GetValue(() => this.ParaTemplate); }
            set { this.SetValue(() => this.ParaTemplate, value); }
        }
    }
}
