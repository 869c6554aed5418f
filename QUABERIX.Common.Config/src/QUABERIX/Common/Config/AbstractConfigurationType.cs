/*
 * Holds one static type name shared by all subclasses; constructing a DefaultConfigurationType
 * sets it to "defaultConfig".
 */
namespace QUABERIX.Common.Config
{
    public abstract class AbstractConfigurationType
    {
        public static string ConfigurationType { get; protected set; }
    }
    public class DefaultConfigurationType : AbstractConfigurationType
    {
        public DefaultConfigurationType()
        {
            ConfigurationType = "defaultConfig";
        }
    }
}
