/*
 * Shortcut for a quick entrust that holds a buy/sell character, a Handicap value and an optional
 * position rate. It is read from a config item's bs, handicap and rate attributes and written back
 * under the same names. It counts as equal to another shortcut when the id and type alone match.
 */
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class FastEntrustShortcut : Shortcut
    {
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
        public Handicap Handicap
        {
            get { return GetValue(() => Handicap); }
            set { SetValue(() => Handicap, value); }
        }

        public double? PositionRate
        {
            get { return GetValue(() => PositionRate); }
            set { SetValue(() => PositionRate, value); }
        }
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        public FastEntrustShortcut()
        {
        }
        /// <summary>
        /// The id comes from the caller, not from the config item.
        /// </summary>
        public FastEntrustShortcut(ConfigItem configItem, int id)
        {
            Id = id;
            Type = "FastEntrustShortcuts";
            Key = configItem.Key;
            Value = configItem.Value;
            EntrustBS = configItem.GetAttribute("bs").CastTo<char>();
            Handicap = configItem.GetAttribute("handicap").CastTo<Handicap>();
            // When the rate attribute is absent, PositionRate is left null rather than zero.
            PositionRate = configItem.GetAttribute("rate") == null ? default(double?) : configItem.GetAttribute("rate").CastTo<double>();
        }

        public override bool IsSameTo(IShortcut shortcut)
        {
            // Key and value are not compared, so two shortcuts with the same id and type count as
            // the same even if they are bound differently.
            return Id == shortcut.Id && Type == shortcut.Type;
        }

        public override ConfigItem ChangeToConfigItem()
        {
            ConfigItem configItem = new ConfigItem();
            configItem.SetAttribute("bs", EntrustBS.ToString());
            configItem.SetAttribute("handicap", Handicap.ToString());
            configItem.SetAttribute("rate", PositionRate.ToString());
            configItem.Value = Value;
            return configItem;
        }


        /// <summary>
        /// IsChecked is not copied, so the copy starts unchecked.
        /// </summary>
        public override IShortcut Copy()
        {
            return new FastEntrustShortcut()
            {
                Id = Id,
                Type = Type,
                Key = Key,
                Value = Value,
                Handicap = Handicap,
                EntrustBS = EntrustBS,
                PositionRate = PositionRate
            };
        }
    }
}
