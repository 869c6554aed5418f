namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Alignment names that StringToHorizontalAlignmentConverter understands.
    /// </summary>
    internal static class OrderDirectionConst
    {
        public const string LEFT = "Left";
        public const string CENTER = "Center";
        public const string RIGHT = "Right";
    }
}
