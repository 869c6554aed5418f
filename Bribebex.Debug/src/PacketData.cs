/*
 * Queue entry holding a raw body and, for ESB messages only, a prebuilt header packet.
 */
using System;

namespace Bribebex.Debug
{
    public class PacketData
    {
        public DateTime Time { get; set; }
        public long SerialNumber { get; set; }
        public int FunctionNo { get; set; }
        public Packet Packet { get; set; }
        public byte[] Data { get; set; }
    }
}
