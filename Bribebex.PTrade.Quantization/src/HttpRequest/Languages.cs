using System.Resources;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// The request messages of the quant client, read from Languages.resx.
    /// </summary>
    internal static class Languages
    {
        internal static readonly ResourceManager ResManager = new ResourceManager(typeof(Languages).FullName, typeof(Languages).Assembly);
    }
}
