namespace TORREBEX.Common
{
    public static class HSConstants
    {
        /// <summary>Date and time to the second, as used in names.</summary>
        public const string FullDateFormat = "yyyyMMddHHmmss";
    }
}
