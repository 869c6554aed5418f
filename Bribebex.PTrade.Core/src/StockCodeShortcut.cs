/*
 * A shortcut bound to a security. Besides the key and value, it carries a quote code, a handicap
 * type and an optional fixed amount, and it round-trips them through a ConfigItem's code, market,
 * handicap and amount attributes. Two instances count as the same when Id and Type match; Key is
 * not compared. Copy builds a new instance field by field.
 */
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System;

namespace Bribebex.PTrade.Core
{
    public class StockCodeShortcut : Shortcut
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue<QuoteCode>(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        public string StockCode
        {
            get { return GetValue<string>(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 盘口类型
        /// </summary>
        public Handicap Handicap
        {
            get { return GetValue<Handicap>(() => Handicap); }
            set { SetValue(() => Handicap, value); }
        }

        /// <summary>
        /// 固定数量
        /// </summary>
        public int? Amount
        {
            get { return GetValue<int?>(() => Amount); }
            set { SetValue(() => Amount, value); }
        }

        /// <summary>
        /// 是否选中,维护界面用
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue<bool>(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        public StockCodeShortcut() { }
        /// <summary>
        /// Type is fixed to "StockCodeShortcuts". StockCode is not read from the config item and
        /// stays null.
        /// </summary>
        public StockCodeShortcut(ConfigItem configItem, int id)
        {
            Id = id;
            Type = "StockCodeShortcuts";
            Key = configItem.Key;
            // This is the first Value assignment on a new instance, so needCheck is still false.
            // The base setter's callback therefore skips ShortcutService.ShortcutCheck and then
            // sets needCheck to true.
            Value = configItem.Value;
            QuoteCode = new QuoteCode();
            QuoteCode.ProdCode = configItem.GetAttribute("code");
            QuoteCode.MarketCode = configItem.GetAttribute("market");
            // Handicap.FixedPrice is passed as the fallback for the handicap attribute.
            Handicap = ObjectHelper.CastTo(configItem.GetAttribute("handicap"), Handicap.FixedPrice);
            string amount = configItem.GetAttribute("amount");
            // A missing or empty amount attribute leaves Amount null, meaning no fixed amount.
            if (!string.IsNullOrEmpty(amount))
            {
                Amount = ObjectHelper.CastTo(amount, 0);
            }
        }

        public override bool IsSameTo(IShortcut shortcut)
        {
            return Id == shortcut.Id && Type == shortcut.Type;
        }

        public override ConfigItem ChangeToConfigItem()
        {
            var configItem = new ConfigItem();
            // Key and StockCode are not written here. A null QuoteCode writes null code and market
            // attributes.
            configItem.SetAttribute("code", QuoteCode?.ProdCode);
            configItem.SetAttribute("market", QuoteCode?.MarketCode);
            // Stored as the enum name, which the constructor reads back through CastTo.
            configItem.SetAttribute("handicap", Handicap.ToString());
            configItem.SetAttribute("amount", Amount?.ToString());
            configItem.Value = Value;
            return configItem;
        }

        public override IShortcut Copy()
        {
            // QuoteCode is a reference type, so the copy shares the same QuoteCode object with
            // this instance. The copy's first Value assignment skips the conflict check, as in the
            // constructor.
            return new StockCodeShortcut
            {
                Id = Id,
                Type = Type,
                Key = Key,
                Value = Value,
                QuoteCode = QuoteCode,
                StockCode = StockCode,
                Handicap = Handicap,
                Amount = Amount
            };
        }
    }
}
