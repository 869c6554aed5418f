namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Setting keys of the application's own behaviour.
    /// </summary>
    internal static class AppaConfigSettings
    {
        public const string SKIP_LOGOUT = "DefaultConfig/SkipLogout";
    }
}
