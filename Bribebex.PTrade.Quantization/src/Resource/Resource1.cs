using System.Resources;

namespace Bribebex.PTrade.Quantization.Resource
{
    /// <summary>
    /// The upload-setting window's hints, read from Resource1.resx.
    /// </summary>
    internal static class Resource1
    {
        private static readonly ResourceManager ResManager = new ResourceManager(typeof(Resource1).FullName, typeof(Resource1).Assembly);

        internal static string MsgUploadLimitCount => ResManager.GetString(nameof(MsgUploadLimitCount));

        internal static string TimeRange => ResManager.GetString(nameof(TimeRange));
    }
}
