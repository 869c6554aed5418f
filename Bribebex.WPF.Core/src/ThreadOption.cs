/*
 * Three thread choices: the publisher's thread, the UI thread or a background thread.
 */
namespace Bribebex.WPF.Core {
    public enum ThreadOption {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
