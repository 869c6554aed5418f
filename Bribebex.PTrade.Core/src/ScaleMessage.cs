using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Broadcasts a new UI scale factor to listeners.
    /// </summary>
    public class ScaleMessage : MessageBase
    {
        public double Scale { get; set; }
    }
}
