/*
 * Loads the Alpha configuration by opening AlphaStatic.ConfigServicePath anew on every call.
 */
namespace QUABERIX.Component.Alpha.Common.Config
{
    public class ConfigService : IConfigService
    {
        public AlphaConfig GetAlphaConfig()
        {
            return AlphaConfig.Open(AlphaStatic.ConfigServicePath);
        }
    }
}
