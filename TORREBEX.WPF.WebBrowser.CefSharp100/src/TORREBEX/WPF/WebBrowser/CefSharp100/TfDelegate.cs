/*
 * Callback type that takes one TransferInfo and returns nothing.
 */
namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public delegate void TfDelegate(TransferInfo test);
}
