namespace TORREBEX.WPF.Core
{
    /// <summary>
    /// Event emitter that a web page's script subscribes to through the browser SDK.
    /// </summary>
    public interface IEventEmitter
    {
        void On(string eventName, object listener);
        void Once(string eventName, object listener);
        void Off(string eventName, object listener);
        void Emit(string eventName, params object[] parms);
        void RemoveAllListeners();
    }

    /// <summary>
    /// The SDK context that a browser hands to its page.
    /// </summary>
    public interface IUSdkContext
    {
        int Identifier { get; }
        IEventEmitter Emitter { get; }
    }

    /// <summary>
    /// Helpers that a browser offers to its page.
    /// </summary>
    public interface IUSdkUtils
    {
        void CollectGarbage();
    }
}
