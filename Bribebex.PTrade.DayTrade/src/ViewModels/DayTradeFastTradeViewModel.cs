/*
 * Keyboard-driven fast-trade entry panel that exports itself as a plugin. It tells its entrust
 * base class to work in keyboard mode, to move focus to the price box once the code is valid, and
 * to use the default amount when a price is left-clicked. Filling trade info also shows the trade
 * area. Each change of last price refreshes the buyable amount.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.Models;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [Export("DayTradeFastTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeFastTradeViewModel : DayTradeEntrustPlugin
    {
        protected override bool IsKeyBoard
        {
            get { return true; }
        }

        protected override FocusedElement CodeValidFocusedElement
        {
            get { return FocusedElement.EntrustPrice; }
        }

        /// <summary>
        /// A left-click on a price fills in the configured default amount rather than a quantity
        /// taken from the clicked level.
        /// </summary>
        protected override int? PriceLeftClickAmount
        {
            get { return DefaultAmount; }
        }

        public bool IsShowTrade
        {
            get => GetValue(() => IsShowTrade);
            set => SetValue(() => IsShowTrade, value);
        }

        /// <summary>
        /// A new list is built on each read, so bindings get fresh objects. Code "1" is buy and "2"
        /// is sell, matching the entrust direction characters.
        /// </summary>
        public List<object> EntrustBSData
        {
            get
            {
                return new List<object>
                {
                    new { Code = "1",  Name = "买入"},
                    new { Code = "2",  Name = "卖出"}
                };
            }

        }


        protected override void FillTradeInfo(char? entrustBS, double? entrustPrice, int? entrustAmount)
        {
            // Set before the base call so the trade area is visible while the fields are being
            // filled.
            IsShowTrade = true;
            base.FillTradeInfo(entrustBS, entrustPrice, entrustAmount);
        }

        /// <summary>
        /// Runs as async void, so a failure inside UpdateEnableBuyAmount is not seen by the caller.
        /// The base handling finishes before the amount query starts.
        /// </summary>
        protected async override void OnLastPriceChanged()
        {
            base.OnLastPriceChanged();
            await UpdateEnableBuyAmount();
        }
    }
}
