using Bribebex.Core;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// Missing or unreadable config files fall back to an empty Config, so both properties are
    /// always non-null after construction.
    /// </summary>
    public class AIRobotConfigHelper
    {
        Config _AIRobotConfig;
        Config _AIRobotUserConfig;
        public AIRobotConfigHelper()
        {
            try
            {
                // The system config and the user data file load independently. A failure in one
                // does not reset the other.
                this.AIRobotConfig = Config.Open("AIRobotConfig.config");
            }
            catch
            {
                this.AIRobotConfig = new Config();
            }
            try
            {
                AIRobotUserConfig = Config.Open("AIRobotUserData.config");
            }
            catch
            {
                AIRobotUserConfig = new Config();
            }
        }


        public Config AIRobotConfig
        {
            get { return _AIRobotConfig; }
            set { _AIRobotConfig = value; }
        }

        public Config AIRobotUserConfig
        {
            get { return _AIRobotUserConfig; }
            set { _AIRobotUserConfig = value; }
        }
    }
}
