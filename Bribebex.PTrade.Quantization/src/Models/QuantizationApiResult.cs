/*
 * Carries a serializable error number and error text; the parameterless constructor leaves ErrorNo
 * at 0 and ErrorInfo null.
 */
using System;



namespace Bribebex.PTrade.Quantization.Models
{
    [Serializable]
    public class QuantizationApiResult
    {
        public QuantizationApiResult() { }

        public QuantizationApiResult(int errorNo, string errorInfo)
        { 
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }

        public int ErrorNo { get; set; }

        public string ErrorInfo { get; set; }
    }
}
