/*
 * Plain settable record pairing an integer selection id and parameter name with visibility and
 * editability flags.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 算法参数逻辑
    /// </summary>
    public class AlgoParamLogic
    {
        public int SelectId { get; set; }
        public string ParamName { get; set; }
        public bool VisibleFlag { get; set; }
        public bool EditorFlag { get; set; }
    }
}
