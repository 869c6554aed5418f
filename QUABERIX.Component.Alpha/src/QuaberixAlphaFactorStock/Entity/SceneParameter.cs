namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    /// <summary>
    /// Parameters for scene analysis. Both values default as shown when no other value is set.
    /// </summary>
    public class SceneParameter
    {
        /// <summary>
        /// 波段类型
        /// </summary>
        public int Inflexion { get; set; }
        /// <summary>
        /// 前后的放大倍数
        /// </summary>
        public int Scale { get; set; } = 100;
    }
}
