/*
 * Carries replies from the quantized trading interface in three shapes: an error number with a
 * message, a string status with a message for strategy failure checks, and a generic form that
 * adds a typed Result. The three classes share no base type, so code written for one cannot take
 * another. All are marked Serializable and expose plain settable auto-properties.
 */
using System;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// 量化交易接口返回结果(key,value格式的普通接口结果也用该类型)
    /// </summary>
    [Serializable]
    public class QuantizationApiResult
    {
        /// <summary>
        /// 初始化QuantizationApiResult
        /// </summary>
        public QuantizationApiResult()
        { }

        /// <summary>
        /// 初始化QuantizationApiResult
        /// </summary>
        public QuantizationApiResult(int errorNo, string errorInfo)
        {
            // The two-argument constructor sets only the error pair. The parameterless one leaves
            // ErrorNo at 0 and ErrorInfo at null.
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }

        #region public properties

        /// <summary>
        /// 错误号
        /// </summary>
        public int ErrorNo
        {
            get;
            set;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo
        {
            get;
            set;
        }

        #endregion public properties
    }

    /// <summary>
    /// 量化交易接口返回结果(扩充Status，该结果是判断策略异常条件)
    /// </summary>
    [Serializable]
    public class QuantizationApiResultEx
    {
        /// <summary>
        /// 初始化QuantizationApiResult
        /// </summary>
        public QuantizationApiResultEx()
        { }

        /// <summary>
        /// 初始化QuantizationApiResult
        /// </summary>
        public QuantizationApiResultEx(string status, string message)
        {
            this.Status = status;
            this.Message = message;
        }

        #region public properties

        /// <summary>
        /// 回调状态
        /// </summary>
        public string Status
        {
            // Status is text, unlike the integer ErrorNo of the other result types, so checks on
            // it must compare strings.
            get;
            set;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message
        {
            get;
            set;
        }

        #endregion public properties
    }

    /// <summary>
    /// 量化交易接口返回结果
    /// </summary>
    [Serializable]
    public class QuantizationApiResult<T>
    {
        /// <summary>
        /// 初始化QuantizationApiResult
        /// </summary>
        public QuantizationApiResult()
        { }

        /// <summary>
        /// 初始化QuantizationApiResult
        /// </summary>
        public QuantizationApiResult(int errorNo, string errorInfo)
        {
            // This constructor leaves Result at default(T), which is null for reference types, so
            // a reply built here carries no payload until Result is set.
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }

        #region public properties

        /// <summary>
        /// 错误号
        /// </summary>
        public int ErrorNo
        {
            get;
            set;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo
        {
            get;
            set;
        }
        /// <summary>
        /// 结果集
        /// </summary>
        public T Result
        {
            // Result is independent of ErrorNo; nothing here clears or checks it when an error
            // number is set.
            get;
            set;
        }
        #endregion public properties
    }
}
