/*
 * Declares a Plugin subclass whose only member is an empty public constructor.
 */
using System.Runtime.CompilerServices;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class TimeMomentumSelectParamViewModel : Plugin
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this constructor into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TimeMomentumSelectParamViewModel()
        {
        }
    }
}
