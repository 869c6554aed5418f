namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 成分数据：板块信息。
    /// </summary>
    public class ComponentBlockInfo
    {
    }
}
