using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Plain key/value shortcut; two are the same when their Key matches.
    /// </summary>
    public class Shortcut : BindableBase, IShortcut
    {
        /// <summary>
        /// Keys of 049's tick order and cancel shortcuts, which its panel passes on to the linked
        /// order panel (compare-only tokens of their own names: no shipped shortcut setting names them).
        /// </summary>
        public const string TickCentA = "TickCentA", TickCentD = "TickCentD", TickCancelA = "TickCancelA", TickCancelD = "TickCancelD";

        /// <summary>
        /// Shortcut of 031's flash-trade window, compared with the pressed gesture's text (a compare-only
        /// token of its own name: no shipped shortcut setting names it).
        /// </summary>
        public static class Keys
        {
            public const string MarketDetailFocusToStockCodeInput = "MarketDetailFocusToStockCodeInput";
            // Keys of 031's market-chart shortcuts in the shortcut settings (own names; no shipped setting holds them).
            public const string ALT_NUM1 = "ALT_NUM1", ALT_NUM2 = "ALT_NUM2";
        }

        public object Source { get; set; }

        /// <summary>
        /// 快捷方式Id
        /// </summary>
        public int Id
        {
            get { return GetValue<int>(() => Id); }
            set { SetValue(() => Id, value); }
        }

        /// <summary>
        /// 快捷方式类型
        /// </summary>
        public string Type
        {
            get { return GetValue<string>(() => Type); }
            set { SetValue(() => Type, value); }
        }

        /// <summary>
        /// 快捷键
        /// </summary>
        public string Key
        {
            get { return GetValue<string>(() => Key); }
            set { SetValue(() => Key, value); }
        }

        /// <summary>
        /// The first assignment to Value only arms the check, so loading a stored value is never
        /// rejected; every later change is checked and cleared to empty if ShortcutCheck reports a
        /// conflict.
        /// </summary>
        protected bool needCheck = false;
        public string Value
        {
            get { return GetValue<string>(() => Value); }
            set
            {
                {
                    SetValue(() => Value, value, () =>
                    {
                        if (needCheck && ShortcutService.ShortcutCheck(this))
                        {
                            // Clearing to empty re-enters this setter and runs the check again on
                            // the empty value.
                            Value = String.Empty;
                        }
                        needCheck = true;
                    });
                }
            }
        }

        public virtual bool IsSameTo(IShortcut shortcut)
        {
            return Key == shortcut.Key;
        }

        public virtual ConfigItem ChangeToConfigItem()
        {
            return new ConfigItem { Key = Key, Value = Value };
        }

        public virtual IShortcut Copy()
        {
            // Copy goes through the Value setter while needCheck is false, so the copied value is
            // not checked.
            return new Shortcut
            {
                Id = Id,
                Type = Type,
                Key = Key,
                Value = Value
            };
        }
    }
}
