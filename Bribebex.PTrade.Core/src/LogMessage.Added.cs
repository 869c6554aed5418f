namespace Bribebex.PTrade.Core
{
    public partial class LogMessage
    {
        /// <summary>
        /// The log category under which 018's enhanced web page logs its token steps (own name).
        /// </summary>
        public const string MethodNameBeforeBrackets = "MethodNameBeforeBrackets";
    }
}
