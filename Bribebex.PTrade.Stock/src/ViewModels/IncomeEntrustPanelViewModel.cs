/*
 * A panel for placing "income" entrust orders, exported through MEF as an IPlugin.
 * InitialEntrustProps fills the entrust-property list from system configuration and then loads the
 * settle ways, so both lists and their defaults are in place before input begins. CheckInput adds
 * counterparty-field checks to the base rules, and Entrust builds an IncomeEntrustRequest from the
 * bound properties and sends it through SecuUser.Api. Buy-amount queries go through
 * QueryMaxEntrustAmount, and UpdateEntrustQueryInfo publishes a refresh message on the event
 * aggregator.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using QUABERIX.Core;
using System.Collections.Generic;
using System.Linq;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so every panel keeps its own
    /// entered values.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("IncomeEntrustPanelViewModel", typeof(IPlugin))]
    public class IncomeEntrustPanelViewModel : Models.StockEntrustPanel
    {
        /// <summary>
        /// CbpconferId, OppoAgency and OppoTraderId must be filled only when EntrustProp is "0B";
        /// CheckOdePropInput enforces this.
        /// </summary>
        public string CbpconferId
        {
            get { return GetValue(() => CbpconferId); }
            set { SetValue(() => CbpconferId, value); }
        }
        public string OppoAgency
        {
            get { return GetValue(() => OppoAgency); }
            set { SetValue(() => OppoAgency, value); }
        }
        public string OppoTraderId
        {
            get { return GetValue(() => OppoTraderId); }
            set { SetValue(() => OppoTraderId, value); }
        }
        /// <summary>
        /// Holds the Key of the chosen SettleWays item. Entrust sends it with the order, except for
        /// an Ashare "3F" order, where it sends an empty string.
        /// </summary>
        public string SettleWay
        {
            get { return GetValue(() => SettleWay); }
            set { SetValue(() => SettleWay, value); }
        }
        public ObservableCollection<ConfigItem> SettleWays
        {
            get { return GetValue(() => SettleWays); }
            set { SetValue(() => SettleWays, value); }
        }
        protected override void InitialEntrustProps()
        {
            // The where clauses filter this sequence, so the list keeps configuration order. For
            // example, if configuration lists "0B", "3F", "4C", a non-VALNORA client sees that
            // same order and defaults to "0B".
            var cs = Global.SystemConfig["Trade"]["EntrustPropIncome"].Items;
            var configItems = new List<ConfigItem>();
            IEnumerable<ConfigItem> items;
            // VALNORA clients are offered only "0B"; others get "4C", "3F" and "0B" where present
            // in configuration.
            if (IsVALNORAClient)
            {
                items = from i in cs
                        where
                            i.Key == "0B"
                        select new ConfigItem
                        {
                            Key = i.Key,
                            Name = i.Name
                        };
            }
            else
            {
                items = from i in cs
                        where
                            i.Key == "4C" ||
                            i.Key == "3F" ||
                            i.Key == "0B"
                        select new ConfigItem
                        {
                            Key = i.Key,
                            Name = i.Name
                        };
            }

            foreach (var item in items)
            {
                configItems.Add(item);
            }
            EntrustProps = configItems.GoObservableCollection();
            // Configuration must contain at least one allowed key; otherwise EntrustProps is empty
            // and indexing it throws.
            EntrustProp = EntrustProps[0].Key;
            // Settle ways load after the entrust properties. The method is virtual, so a subclass
            // can replace this step.
            InitSettleTypes();
        }
        protected virtual void InitSettleTypes()
        {
            var cs = Global.SystemConfig["Trade"]["SettleWay"].Items;
            SettleWays = cs.GoObservableCollection();
            // The "SettleWay" configuration section must have at least one item, or this indexing
            // throws.
            SettleWay = SettleWays[0].Key;
        }

        /// <summary>
        /// Forces a fixed property, "0B" for VALNORA clients and "4C" otherwise, whatever the list
        /// default is.
        /// </summary>
        protected override void SetEntrustProp()
        {
            if (IsVALNORAClient)
            {
                EntrustProp = "0B";
            }
            else
            {
                EntrustProp = "4C";
            }
        }

        protected override bool CheckInput()
        {
            // The && short-circuits, so counterparty fields are checked only after the base checks
            // pass, and at most one message appears.
            return base.CheckInput() && CheckOdePropInput();
        }
        protected override async Task<Reply> Entrust()
        {
            // A blank price falls back to DefaultEntrustPrice, and a blank amount is sent as 0.
            var entrustPrice = EntrustPrice ?? DefaultEntrustPrice;

            var req = new IncomeEntrustRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustPrice = entrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustProp = EntrustProp,
                EntrustBs = EntrustBS,
                OppoAgency = OppoAgency,
                CbpconferId = CbpconferId,
                OppoTraderId = OppoTraderId,
                SettleWay = (ExchangeType == TradeApi.ExchangeType.Ashare && EntrustProp == "3F") ? "" : SettleWay,
            };

            return await SecuUser.Api.IncomeEntrust(req);
        }
        protected override void UpdateEntrustQueryInfo()
        {
            // GroupId and Source let receivers tell which group and which panel raised the
            // refresh.
            var msg = new AHStockRefreshMessage
            {
                GroupId = GroupId,
                Source = this,
                Mode = 1,
            };

            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(msg);
        }
        protected override async Task UpdateEnableAmount()
        {
            // '1' takes the buy path; any other side value uses UpdateEnableSellAmount.
            if (EntrustBS == '1')
            {
                await UpdateEnableBuyAmount();
            }
            else
            {
                await UpdateEnableSellAmount();
            }
        }
        protected override async Task UpdateEnableBuyAmount()
        {
            // Cleared first so the old amount never survives. It stays null for an invalid code, a
            // missing or non-positive price, or a reply with an error.
            EnableAmount = null;

            if (IsValidCode())
            {
                if (EntrustPrice != null && EntrustPrice > 0)
                {
                    var reply = await QueryMaxEntrustAmount(ExchangeType, StockCode, EntrustPrice ?? DefaultEntrustPrice, EntrustProp, '1');

                    if (!reply.HasError)
                    {
                        // The buyable amount is rounded down using EntrustAmountInterval.
                        EnableAmount = Utility.Round(reply.Response.EnableBuyAmount, EntrustAmountInterval, RoundType.Floor);
                    }
                }
            }
        }
        protected override void ClearInput()
        {
            base.ClearInput();
            // Besides the base clearing, the exchange type is reset so the next order starts
            // without one.
            ExchangeType = null;
        }

        /// <summary>
        /// Checks the fields in order and stops at the first empty one with its message. Any
        /// property other than "0B" passes.
        /// </summary>
        bool CheckOdePropInput()
        {
            if (EntrustProp == "0B")
            {
                if (string.IsNullOrEmpty(CbpconferId))
                {
                    MessageBox.Info("请输入约定号", "提示");
                    return false;
                }
                if (string.IsNullOrEmpty(OppoAgency))
                {
                    MessageBox.Info("请输入对手方营业部代码", "提示");
                    return false;
                }
                if (string.IsNullOrEmpty(OppoTraderId))
                {
                    MessageBox.Info("请输入对手方交易员代码", "提示");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Wraps IncomeEnableBuyAsync and returns the reply as is; the caller checks HasError
        /// before reading Response.
        /// </summary>
        async Task<Reply<IncomeEnableBuyResponse>> QueryMaxEntrustAmount(string exchangeType, string stockCode, double price, string entrustProp, char entrustBS)
        {
            var req = new IncomeEnableBuyRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp
            };
            return await SecuUser.Api.IncomeEnableBuyAsync(req);
        }
    }
}
