namespace Bribebex.PTrade.SystemSetting.Models
{
    /// <summary>
    ///     窗口缩放选项
    /// </summary>
    public class WindowScaleOption
    {
        /// <summary>
        ///     缩放的比例
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        ///     描述
        /// </summary>
        public string Description { get; set; }
    }
}
