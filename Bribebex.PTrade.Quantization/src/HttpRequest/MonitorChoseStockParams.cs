/*
 * Pairs a code string with a name string through two plain properties with no validation; both
 * stay null until set, and every accessor is marked NoInlining.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class MonitorChoseStockParams
    {
        private string _code;
        private string _name;

        #region Properties

        public string code
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _code; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _code = value; }
        }

        public string name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _name; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _name = value; }
        }

        #endregion Properties
    }
}
