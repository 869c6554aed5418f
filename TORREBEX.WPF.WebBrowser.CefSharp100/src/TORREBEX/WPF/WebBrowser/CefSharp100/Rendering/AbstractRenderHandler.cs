using System.Windows.Media;

namespace TORREBEX.WPF.WebBrowser.CefSharp100.Rendering
{
    /// <summary>
    /// The pixel layout of the frames the engine paints: 32-bit premultiplied BGRA.
    /// </summary>
    public abstract class AbstractRenderHandler
    {
        public const int BytesPerPixel = 4;

        public static readonly PixelFormat PixelFormat = PixelFormats.Pbgra32;
    }
}
