namespace Bribebex.Core
{
    /// <summary>
    /// Setting keys of the broker connection that the option trade data reads.
    /// </summary>
    internal static class BaseSettings
    {
        public const string IS_T2_BROKER = "SystemSetting/IsT2Broker";
        public const string LOGOUT_PUSH_RECV_TOPIC_NAME = "SystemSetting/Topic/LogoutPush";
    }
}
