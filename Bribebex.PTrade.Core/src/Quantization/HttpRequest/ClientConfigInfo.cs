/*
 * Holds client settings as plain settable properties with no logic: boolean switches, integer
 * options, and text values paired by name with a _comment string.
 */
namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class ClientConfigInfo
    {
        public bool DisableBackTest { set; get; }
        public string DisableBackTest_comment { set; get; }
        public string UploadFileForm { set; get; }
        public string UploadFileForm_comment { set; get; }
        public bool EnableTradeRebuild { set; get; }

        public int SpawnerHttpTimeout { set; get; }
        public int login_type { set; get; }
        /// <summary>
        /// Typed int, not bool like the other switches, so it can hold values other than 0 and 1.
        /// </summary>
        public int EnableExStrategy { set; get; }
    }
}
