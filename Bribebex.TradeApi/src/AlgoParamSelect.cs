/*
 * Plain settable record for one parameter option: an integer id with label and value strings.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 算法参数选项
    /// </summary>
    public class AlgoParamSelect
    {
        public int SelectId { get; set; }
        public string SelectLabel { get; set; }
        public string SelectValue { get; set; }
    }
}
