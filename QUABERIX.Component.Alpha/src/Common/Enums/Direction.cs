namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// Rise is 0 and Fall is 1.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// 多 0
        /// </summary>
        Rise,
        /// <summary>
        /// 空 1
        /// </summary>
        Fall
    }
}
