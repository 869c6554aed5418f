/*
 * A checkable key/name pair. Its only constructor takes all three values, so every instance is
 * created with them set through their bindable setters.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class WQuantKvnData : BindableBase
    {
        /// <summary>
        /// There are no null checks, so a null key or name is stored as given.
        /// </summary>
        public WQuantKvnData(bool isChecked, string key, string name)
        {
            IsChecked = isChecked;
            WQuantKey = key;
            WQuantName = name;
        }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public string WQuantKey
        {
            get { return GetValue(() => WQuantKey); }
            set { SetValue(() => WQuantKey, value); }
        }
        public string WQuantName
        {
            get { return GetValue(() => WQuantName); }
            set { SetValue(() => WQuantName, value); }
        }
    }
}
