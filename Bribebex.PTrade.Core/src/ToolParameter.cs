using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 工具参数模板
    /// </summary>
    public abstract class ToolParameter : BindableBase, IToolParameter
    {
        /// <summary>
        /// This becomes true after the first-use parameter prompt, and that stops the prompt from
        /// showing again.
        /// </summary>
        public bool IsUsed { get; set; }
    }
}
