namespace TORREBEX.WPF.Core
{
    /// <summary>
    /// A subscriber of the message aggregator that handles messages of type T.
    /// </summary>
    public interface IHandle<T>
    {
        void MsgHandle(T value, string srcHandleID = null);
    }
}
