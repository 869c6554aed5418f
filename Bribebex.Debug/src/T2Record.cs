/*
 * Record holding one T2 message's serial number, function number and parsed packet.
 */
namespace Bribebex.Debug
{
    [System.Serializable]
    public class T2Record : Record
    {
        public long SerialNumber { get; set; }
        public int FunctionNo { get; set; }
        public Packet Packet { get; set; }
    }
}
