/*
 * Pairs a key and a name with a checked flag, each stored through BindableBase's GetValue/SetValue
 * so a view can bind to them.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class WQuantKvnData:BindableBase
    {
        /// <summary>
        /// All three values go through the property setters, so initial values are stored the same
        /// way as later edits.
        /// </summary>
        public WQuantKvnData(bool isChecked, string key,string name)
        {
            this.IsChecked = isChecked;
            this.WQuantKey = key;
            this.WQuantName = name;
        }
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set
            {
                SetValue(() => IsChecked, value);
            }
        }
        public string WQuantKey
        {
            get { return GetValue(() => WQuantKey); }
            set
            {
                SetValue(() => WQuantKey, value);
            }
        }

        public string WQuantName
        {
            get { return GetValue(() => WQuantName); }
            set
            {
                SetValue(() => WQuantName, value);
            }
        }
    }
}
