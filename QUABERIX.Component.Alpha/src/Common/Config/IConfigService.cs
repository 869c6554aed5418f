/*
 * Contract for fetching the Alpha configuration; ConfigService implements it by opening a fixed
 * path.
 */
namespace QUABERIX.Component.Alpha.Common.Config
{
    public interface IConfigService
    {
        AlphaConfig GetAlphaConfig();
    }
}
