/*
 * Query plugin whose constructor points its OTCSwapService property at the shared
 * OTCSwapService.Instance.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Controls;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCSwap
{
    public class OTCSwapPlugin : QueryPlugin
    {
        /// <summary>
        /// Read and written through the base class's GetValue and SetValue, each given a lambda
        /// naming this property.
        /// </summary>
        public OTCSwapService OTCSwapService
        {
            get
            {
                return GetValue(() => OTCSwapService);
            }
            private set
            {
                SetValue(() => OTCSwapService, value);
            }
        }

        public OTCSwapPlugin()
        {
            this.OTCSwapService = OTCSwapService.Instance;

        }
    }
}
