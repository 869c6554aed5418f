namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// Setting keys of the shell.
    /// </summary>
    internal static class AppConstants
    {
        /// <summary>
        /// Address of the auxiliary training platform (AI personal centre).
        /// </summary>
        public const string AUXILIARYTRAININGPLATFORM = "AuxiliaryTrainingPlatform";
    }
}
