namespace Bribebex.WPF.Core
{
    /// <summary>
    /// 提示文字资源
    /// </summary>
    internal static class Resource
    {
        /// <summary>
        /// Parameter name given when a command is built without an execute delegate.
        /// </summary>
        internal static string ExecuteNullExection => "execute";
        internal static string ParameterCanTBeNull => "参数不能为空";
        internal static string PropertyNameError => "属性表达式必须是属性访问，例如 () => Name";
        internal static string IOCInvalid => "IoC容器尚未初始化，请先创建Bootstrapper";
        internal static string ExceptionOnUIThread => "在UI线程上执行时出错";
        internal static string SomethingWrong => "程序出错了";
    }
}
