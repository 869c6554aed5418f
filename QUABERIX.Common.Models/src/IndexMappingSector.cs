namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 成分数据：指数对应的行业。
    /// </summary>
    public class IndexMappingSector
    {
    }
}
