using System.Collections.Generic;
using QUABERIX.Common.Models;

namespace QUABERIX.Adapter.Quote
{
    /// <summary>Level-2 登出的原因。</summary>
    public enum L2LoginOutType
    {
        /// <summary>服务器强制登出</summary>
        Server = 0,
        /// <summary>连接异常</summary>
        Exception = 1
    }

    /// <summary>按代码与市场订阅。</summary>
    public class Subscription
    {
        public string Code { get; set; }
        public string ExchangeType { get; set; }
    }

    /// <summary>代码的交易属性。</summary>
    public class CodeProperty
    {
        public string ProdCode { get; set; }
        public string MarketCode { get; set; }
        /// <summary>最小变动价位，以 PriceScaleUnit 为单位</summary>
        public double MinMove { get; set; }
        public string PriceScaleUnit { get; set; }
        public int SharesPerHand { get; set; }
        public int ExpireDate { get; set; }
    }

    /// <summary>期权品种。</summary>
    public class OptionContractVariety
    {
        public string OptionMarketCode { get; set; }
        public string Name { get; set; }
    }

    /// <summary>标的及其衍生品代码。</summary>
    public class UnderlyingCodeGroup
    {
        public QuoteCode Underlying { get; set; }
        public List<QuoteCode> Codes { get; set; }
        public string ProdCode { get; set; }
        public List<UnderlyingCodeInfo> UnderlyingCodeArray { get; set; }
    }

    /// <summary>代码的一个标的。</summary>
    public class UnderlyingCodeInfo
    {
        public string Underlying { get; set; }
        public string UnderlyingType { get; set; }
        public string HqTypeCode { get; set; }
    }
}
