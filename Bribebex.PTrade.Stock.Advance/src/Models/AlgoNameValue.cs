namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 算法网页的下拉选项：显示名称与传给网页的取值
    /// </summary>
    public class AlgoNameValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
