/*
 * Int-backed access modes; the value 2 has no member and casts to an unnamed value.
 */
namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public enum InternetOpenType : int
    {
        PreConfig = 0,
        Direct = 1,
        Proxy = 3,
        PreConfigWithNoAutoProxy = 4
    }
}
