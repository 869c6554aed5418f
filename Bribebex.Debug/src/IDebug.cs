namespace Bribebex.Debug
{
    public interface IDebug
    {
        void Connect();
        /// <summary>
        /// Takes one Record; the interface does not require Connect to be called first.
        /// </summary>
        void WriteRecord(Record record);
    }
}
