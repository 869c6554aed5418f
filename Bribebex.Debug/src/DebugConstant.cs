/*
 * T2 tag numbers for route, sender path, sender id and internal route, plus request/response
 * packet codes.
 */
namespace Bribebex.Debug
{
    public class DebugConstant
    {
        public const int TAG_ROUTE_INFO = 9;
        public const int TAG_SENDER_PATH = 10;
        public const int TAG_SENDERID = 12;
        public const int TAG_INTERNAL_ROUTE = 100;
        public const int PACKET_REQUEST = 0;
        public const int PACKET_RESPONSE = 1;
    }
}
