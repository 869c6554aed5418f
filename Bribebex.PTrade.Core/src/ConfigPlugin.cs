/*
 * Base for configuration plugins: opening the plugin loads its settings through ReadConfig.
 * ReadConfig and SaveConfig do nothing and Validate accepts, so subclasses supply the real
 * behaviour.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public abstract class ConfigPlugin : Plugin, IConfigPlugin
    {
        public override void OnOpened()
        {
            ReadConfig();
        }

        public virtual void ReadConfig()
        {
        }

        public virtual bool Validate()
        {
            return true;
        }

        public virtual void SaveConfig()
        {
        }
    }
}
