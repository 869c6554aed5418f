namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// The shape of a curve.
    /// </summary>
    public enum UnevenType
    {
        /// <summary>
        /// 凸型
        /// </summary>
        Convex,
        /// <summary>
        /// 凹型
        /// </summary>
        Concave
    }
}
