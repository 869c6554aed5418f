/*
 * A MEF-exported, non-shared IPlugin view model for a repo entrust panel, built on
 * StockEntrustPanel by overriding its hooks. When a code is confirmed, InitialStockCodeInfo fills
 * name, type, amount unit and interval, default price, entrust properties, enable amount and
 * default amount, in that order. Input checks add a rate and trader-id check to the base checks.
 * The order goes out as a SecuBprEntrustRequest that carries the counterparty fields held here,
 * and afterwards an AHStockRefreshMessage is published for the panel's group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;

namespace Bribebex.PTrade.Stock.ViewModels
{
    // 国债逆回购
    [Export("BondRepoSHEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondRepoSHEntrustPanelViewModel : StockEntrustPanel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BondRepoSHEntrustPanelViewModel()
        {
            // Date-only value: today at midnight, so the time part does not affect the yyyyMMdd
            // number built in Entrust.
            this.RepurchaseDate = DateTime.Now.Date;
        }

        /// <summary>
        /// Each bindable field is stored through the base class's GetValue/SetValue, keyed by the
        /// property expression.
        /// </summary>
        public string TraderId
        {
            get { return GetValue(() => TraderId); }
            set { SetValue(() => TraderId, value); }
        }
        public string AgencyNo
        {
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }
        public string OppoTraderId
        {
            get { return GetValue(() => OppoTraderId); }
            set { SetValue(() => OppoTraderId, value); }
        }
        public string OppoAgencyNo
        {
            get { return GetValue(() => OppoAgencyNo); }
            set { SetValue(() => OppoAgencyNo, value); }
        }
        public string CbpConferId
        {
            get { return GetValue(() => CbpConferId); }
            set { SetValue(() => CbpConferId, value); }
        }
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }
        public decimal ExpireYearRate
        {
            get { return GetValue(() => ExpireYearRate); }
            set { SetValue(() => ExpireYearRate, value); }
        }
        public DateTime RepurchaseDate
        {
            get { return GetValue(() => RepurchaseDate); }
            set { SetValue(() => RepurchaseDate, value); }
        }
        public string OppoAgencyName
        {
            get { return GetValue(() => OppoAgencyName); }
            set { SetValue(() => OppoAgencyName, value); }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Type)
            {
                case "StockCode":
                    {
                        // The shortcut body runs on a separate task that is not awaited, so true
                        // is returned before the code and amount are applied.
                        if (shortcut is StockCodeShortcut scs)
                        {
                            Task.Run(() =>
                            {
                                this.FocusedElement = FocusedElement.EntrustAmount;
                                this.UpdateQuoteCode(scs.QuoteCode);
                                // A null Amount compares false here, so only a positive amount is
                                // used; it is rounded to EntrustAmountInterval, e.g. 1234 with
                                // interval 100 gives 1200.
                                if (scs.Amount > 0)
                                {
                                    this.EntrustAmount = Utility.Round(scs.Amount.Value, this.EntrustAmountInterval, RoundType.Round);
                                }
                            });
                            return true;
                        }
                        return false;
                    }
                case "FastEntrust":
                    {
                        if (shortcut is FastEntrustShortcut fes)
                        {
                            // True is returned even when the code is invalid, so an invalid code
                            // still consumes the shortcut without changing anything.
                            if (this.IsValidCode())
                            {
                                this.EntrustBS = fes.EntrustBS;
                                if (fes.PositionRate > 0 && this.EntrustAmountInterval > 0)
                                {
                                    // Share of the enable amount, truncated by the int cast and
                                    // then rounded to the interval, e.g. 1000 × 0.35 = 350, which
                                    // rounds to 400 with interval 100 (or 300 if ties go down).
                                    // The interval check above stops a zero interval from reaching
                                    // Round.
                                    var amount = (this.EnableAmount * fes.PositionRate).CastTo<int>();
                                    this.EntrustAmount = Utility.Round(amount, this.EntrustAmountInterval, RoundType.Round);
                                }
                            }
                            return true;
                        }
                        return false;
                    }
            }
            return await base.HandleShortcut(shortcut);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            this.InputConfirmResult = inputConfirm;
            this.StockName = inputConfirm.StockName;
            this.StockType = inputConfirm.StockType;
            // Unit and interval are set before the price and amount so that the defaults below use
            // them.
            this.UpdateEntrustAmountUnit();
            this.UpdateEntrustAmountInterval();
            this.SetDefaultEntrustPrice();
            // Entrust properties back UI-bound collections, so they are built on the dispatcher
            // thread; Invoke blocks until both calls finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.InitialEntrustProps();
                this.SetEntrustProp();
            });
            // Awaited first because SetDefaultEntrustAmount reads EnableAmount.
            await this.UpdateEnableAmount();
            this.SetDefaultEntrustAmount();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialEntrustProps()
        {
            var entrustProps = this.Global.SystemConfig["GlobalConfig"]["EntrustProp"].Items;
            var items = new List<ConfigItem>();
            IEnumerable<ConfigItem> filter;
            // One client type is offered only the "0a" entry; others get both "0" and "0a", in
            // config order.
            if (this.IsVALNORAClient)
            {
                filter = entrustProps.Where(i => i.Key == "0a").Select(c => new ConfigItem() { Key = c.Key, Name = c.Name });
            }
            else
            {
                filter = entrustProps.Where(i => i.Key == "0" || i.Key == "0a").Select(c => new ConfigItem() { Key = c.Key, Name = c.Name });
            }
            foreach (var child in filter)
            {
                items.Add(child);
            }
            this.EntrustProps = items.GoObservableCollection();
            // Requires at least one matching config entry; with none, indexing [0] throws.
            // SetEntrustProp may then replace this first pick.
            this.EntrustProp = this.EntrustProps[0].Key;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetEntrustProp()
        {
            if (this.IsVALNORAClient)
            {
                this.EntrustProp = "0a";
            }
            else
            {
                this.EntrustProp = "0";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetDefaultEntrustAmount()
        {
            var defaultAmount = 10;
            // Caps the default at 10. Traces: EnableAmount 25 gives 10, 4 gives 4, -3 gives 0, and
            // null gives 0, because both comparisons with null are false and the ?? applies.
            this.EntrustAmount = this.EnableAmount < 0 ? 0 : defaultAmount < this.EnableAmount ? defaultAmount : this.EnableAmount ?? 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckInput()
        {
            // Short-circuits left to right, so the repo checks and their messages only run once
            // code, price and amount pass.
            if (!CheckStockCode() || !CheckEntrustPrice() || !CheckEntrustAmount() || !CheckBondRepo())
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckBondRepo()
        {
            // The rate must be above zero and at most 1.
            if (this.ExpireYearRate <= 0 || this.ExpireYearRate > 1)
            {
                // A bad rate (e.g. 2.5 rather than 0.025) shows a message but leaves focus where
                // it is, unlike the trader-id checks below.
                Bribebex.WPF.Core.MessageBox.Info("无效的期限利率!", "逆回购委托");
                return false;
            }
            // Only the two trader ids are required; AgencyNo, OppoAgencyNo, CbpConferId and Remark
            // may stay empty.
            if (string.IsNullOrEmpty(this.TraderId))
            {
                Bribebex.WPF.Core.MessageBox.Info("请先填写交易员代码!", "逆回购委托");
                this.FocusedElement = FocusedElement.TraderId;
                return false;
            }
            if (string.IsNullOrEmpty(this.OppoTraderId))
            {
                Bribebex.WPF.Core.MessageBox.Info("请先填写对手方交易员代码!", "逆回购委托");
                this.FocusedElement = FocusedElement.OppoTraderId;
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ConfirmEntrust()
        {
            var confirmForm = new StockEntrustConfirmViewModel()
            {
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                StockName = this.StockName,
                EntrustBS = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                EntrustPrice = this.EntrustPrice ?? this.DefaultEntrustPrice,
                EntrustAmount = this.EntrustAmount ?? 0,
                StockType = this.StockType,
                IsStarMarketBond = this.IsStarMarketBond,
            };
            var result = this.WindowManager.ShowDialog(confirmForm);
            // ShowDialog returns bool?, so a closed or cancelled dialog (null or false) counts as
            // not confirmed.
            return result == true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply> Entrust()
        {
            var request = new SecuBprEntrustRequest(this.SecuUser)
            {
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                EntrustAmount = this.EntrustAmount ?? 0,
                EntrustBalance = this.EntrustBalance ?? 0,
                EntrustBs = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                ExpireYearRate = this.ExpireYearRate,
                RepurchaseDate = Int32.Parse(this.RepurchaseDate.ToString("yyyyMMdd")),
                CbpconferId = this.CbpConferId,
                OppoAgency = this.OppoAgencyNo,
                OppoTraderId = this.OppoTraderId,
                OppoAgencyName = this.OppoAgencyName,
                TraderId = this.TraderId,
                AgencyNo = this.AgencyNo,
                Remark = this.Remark,
                PtEntrustSrc = this.TradeMenuId,
            };
            // Logs OpStation and its length, as filled in on the request, under the "confer_id"
            // label.
            LogHelper.LogInfo($"confer_id:{request.OpStation}_{request.OpStation.Length}", "逆回购");
            // The cast throws InvalidCastException if SecuUser.Api is not a PTradeApi; the reply
            // is returned unchanged to the caller.
            var result = await ((PTradeApi)this.SecuUser.Api).SecuBprBpnEntrust(request);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UpdateEntrustQueryInfo()
        {
            // GroupId scopes the refresh, so subscribers can ignore messages from panels in other
            // groups; Source identifies this panel as the sender.
            var eventArgs = new AHStockRefreshMessage
            {
                GroupId = this.GroupId,
                Source = this
            };
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(eventArgs);
        }
    }
}
