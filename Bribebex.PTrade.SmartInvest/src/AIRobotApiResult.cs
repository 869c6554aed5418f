/*
 * Holds the outcome of a call as an error number plus error text. A generic variant also carries a
 * typed Result. Both classes can be built empty and filled through their setters, or built with
 * the error pair in one step. Neither constructor checks its arguments, so any number and any
 * text, null included, are stored as given.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// AI调仓接口返回结果
    /// </summary>
    [Serializable()]
    public class AIRobotApiResult
    {
        /// <summary>
        /// 错误编号
        /// </summary>
        public int ErrorNo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult(int errorNo, string errorInfo)
        {
            // An object built this way has ErrorNo and ErrorInfo set at once. One built with the
            // parameterless constructor keeps ErrorNo at 0 and ErrorInfo at null until the setters
            // are used.
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }
    }

    /// <summary>
    /// AI调仓接口返回结果
    /// </summary>
    [Serializable()]
    public class AIRobotApiResult<T>
    {
        /// <summary>
        /// 错误编号
        /// </summary>
        public int ErrorNo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 返回结果
        /// </summary>
        public T Result { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult(int errorNo, string errorInfo)
        {
            // Result is not assigned here, so it stays default(T) until the Result setter is
            // called. That is null for reference types and 0 for numeric types, so callers cannot
            // rely on a result being present after this constructor.
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }
    }
}
