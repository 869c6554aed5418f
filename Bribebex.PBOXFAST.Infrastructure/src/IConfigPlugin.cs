/*
 * Plugin with a view that validates, reads and saves its settings.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public interface IConfigPlugin : IPlugin, Bribebex.WPF.Core.IViewAware
    {
        bool Validate();
        void ReadConfig();
        void SaveConfig();
    }
}
