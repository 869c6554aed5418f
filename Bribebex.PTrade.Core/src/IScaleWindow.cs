/*
 * Exposes a settable double Scale for a window.
 */
namespace Bribebex.PTrade.Core
{
    public interface IScaleWindow
    {
        double Scale { get; set; }
    }
}
