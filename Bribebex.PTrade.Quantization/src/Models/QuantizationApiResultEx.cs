/*
 * Carries a serializable status string and message; STATUS_OK and STATUS_ERROR are the two status
 * constants, but the constructor takes any status text unchecked.
 */
using System;

namespace Bribebex.PTrade.Quantization.Models
{
    [Serializable]
    public class QuantizationApiResultEx
    {
        public const string STATUS_OK = "success";
        public const string STATUS_ERROR = "failed";

        public QuantizationApiResultEx() { }

        public QuantizationApiResultEx(string status, string message)
        { 
            this.Status = status;
            this.Message = message;
        }

        public string Status { get; set; }

        public string Message { get; set; }
    }
}
