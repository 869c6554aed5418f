/*
 * Plain holder pairing a VIP flag with a server address that starts empty.
 */
namespace Bribebex.PTrade.Core
{
    public class QuantServerInfo
    {
        public bool IsVip;
        public string ServerAddress = string.Empty;
    }
}
