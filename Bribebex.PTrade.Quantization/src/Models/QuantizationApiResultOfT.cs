/*
 * Generic form of the error-number-and-text result that also carries a payload of type T; the
 * two-argument constructor leaves Result at T's default value.
 */
using System;



namespace Bribebex.PTrade.Quantization.Models
{
    [Serializable]
    public class QuantizationApiResult<T>
    {
        public QuantizationApiResult() { }

        public QuantizationApiResult(int errorNo, string errorInfo)
        { 
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }

        public int ErrorNo { get; set; }

        public string ErrorInfo { get; set; }

        public T Result { get; set; }
    }
}
