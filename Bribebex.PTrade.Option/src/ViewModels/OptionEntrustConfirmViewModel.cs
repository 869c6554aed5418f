using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// The option order confirmation: the order fields the option panels show before sending.
    /// </summary>
    public class OptionEntrustConfirmViewModel : EntrustConfirmPlugin
    {
        /// <summary>
        /// The confirmation type: 0 buy/sell, 1 covered, 2 lock/unlock, 3/4 combine/split, 5 combined exercise.
        /// </summary>
        public char ComfirmType
        {
            get { return GetValue<char>(() => ComfirmType); }
            set { SetValue<char>(() => ComfirmType, value); }
        }

        public string TargetStockCode
        {
            get { return GetValue<string>(() => TargetStockCode); }
            set { SetValue<string>(() => TargetStockCode, value); }
        }

        public char LockDirection
        {
            get { return GetValue<char>(() => LockDirection); }
            set { SetValue<char>(() => LockDirection, value); }
        }

        public string OptionCombCodes
        {
            get { return GetValue<string>(() => OptionCombCodes); }
            set { SetValue<string>(() => OptionCombCodes, value); }
        }

        public string OptionCombCode
        {
            get { return GetValue<string>(() => OptionCombCode); }
            set { SetValue<string>(() => OptionCombCode, value); }
        }

        public string OptionCombId
        {
            get { return GetValue<string>(() => OptionCombId); }
            set { SetValue<string>(() => OptionCombId, value); }
        }

        public bool IsCovered
        {
            get { return GetValue<bool>(() => IsCovered); }
            set { SetValue<bool>(() => IsCovered, value); }
        }

        public char EntrustOC
        {
            get { return GetValue<char>(() => EntrustOC); }
            set { SetValue<char>(() => EntrustOC, value); }
        }

        public bool IsRPA
        {
            get { return GetValue<bool>(() => IsRPA); }
            set { SetValue<bool>(() => IsRPA, value); }
        }
    }
}
