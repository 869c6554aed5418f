using System;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 枚举成员的显示名称。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumHeaderAttribute : Attribute
    {
        public string Header { get; set; }
    }
}
