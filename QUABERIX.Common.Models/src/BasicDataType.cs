namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 键盘精灵等基础数据的类型。
    /// </summary>
    public enum BasicDataType
    {
    }
}
