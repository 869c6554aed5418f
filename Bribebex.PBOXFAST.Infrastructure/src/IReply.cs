namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// This interface exposes only error fields, so a successful reply has to be told apart from a
    /// failed one by ErrorNo and ErrorMessage alone.
    /// </summary>
    public interface IReply
    {
        /// <summary>
        /// 错误序号
        /// </summary>
        /// <value>The error no.</value>
        int ErrorNo { get; }
        /// <summary>
        /// 错误消息
        /// </summary>
        /// <value>The error message.</value>
        string ErrorMessage { get; }

    }
}
