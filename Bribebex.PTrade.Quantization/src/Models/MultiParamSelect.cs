/*
 * Holds one selected value as a plain string, and setting it raises no change notification.
 */
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class MultiParamSelect: ViewModelBase
    {
        public string SelectValue { get; set; }
    }
}
