using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization
{
    /// <summary>
    /// Python策略变量，静态类
    /// </summary>
    public static class PythonStrategyStatic
    {
        /// <summary>
        /// 当前运行中的策略Id列表
        /// </summary>
        public static string RunningPythonStrategy { get; set; }

        /// <summary>
        /// static构造函数
        /// </summary>
        static PythonStrategyStatic()
        {

            // Starts as an empty string rather than null, so readers can treat it as a string
            // without a null check.
            RunningPythonStrategy = "";
        }
    }
}
