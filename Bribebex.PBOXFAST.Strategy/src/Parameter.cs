namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    ///     参数类
    /// </summary>
    public class Parameter
    {
        /// <summary>
        ///     参数名称
        /// </summary>
        public string Name { get; set; }
    }
}
