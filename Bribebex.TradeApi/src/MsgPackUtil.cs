namespace Bribebex.TradeApi
{
    /// <summary>
    /// Separators that a packed remark text carries between its fields and its packets.
    /// </summary>
    public static class MsgPackUtil
    {
        public const char StringFieldSplit = '\u001f';

        public const char PackIndexSplit = '\u001e';
    }

    /// <summary>
    /// How the trade API shows the packet separator of a packed remark text.
    /// </summary>
    public static class Configs
    {
        public const string PacketSplit = ";";
    }
}
