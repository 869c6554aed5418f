/*
 * Holds two settable flags, IsLogining and HasLogin, for plugins that need a login.
 */
namespace Bribebex.PTrade.Core
{
    public interface INeedLoginPlugin
    {
        bool IsLogining { get; set; }
        bool HasLogin { get; set; }
    }
}
