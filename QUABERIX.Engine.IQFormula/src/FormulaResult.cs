using System.Collections.Generic;
using Newtonsoft.Json;

namespace QUABERIX.Engine.IQFormula
{
    /// <summary>公式的计算结果（Python 模块返回的 JSON）：各输出序列。</summary>
    public class FormulaResult
    {
        [JsonProperty("series")]
        public List<Series> Series { get; set; }
    }
}
