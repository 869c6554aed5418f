/*
 * Login request carrying client details as settable properties: application info, MAC address,
 * internet IP and port, internal IP, CPU, disk and volume identifiers, a name, and a token.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapLoginRequest : Request
    {
        /// <summary>
        /// Unlike the other requests here, it takes no user and passes null to the base
        /// constructor.
        /// </summary>
        public SwapLoginRequest() : base(null)
        {
        }

        public string AppInfo { get; set; }

        public string MacAddress { get; set; }

        public string InternetIP { get; set; }

        public int InternetPort { get; set; }

        public string InternalIP { get; set; }

        public string CPUID { get; set; }

        public string DiskId { get; set; }

        public string DiskPart { get; set; }

        public string VolInfo { get; set; }

        public string CpqName { get; set; }

        public string Token { get; set; }
    }
}
