namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class PostInitMessage
    {
        /// <summary>
        /// The start parameters handed to the plug-in that opens after the start (018's AlgoDataCenter gives them to its AlgoPortal).
        /// </summary>
        public object UserParams { get; set; }
    }
}
