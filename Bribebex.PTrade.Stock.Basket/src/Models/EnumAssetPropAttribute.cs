/*
 * Attribute for fields that tags each field with a UserType, set once in the constructor and read
 * through EnumUsertype.
 */
using System;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// 处理枚举的预定义内容
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumAssetPropAttribute : Attribute
    {
        public EnumAssetPropAttribute(UserType userType)
        {
            this.EnumUsertype = userType;
        }

        public UserType EnumUsertype { get; private set; }
    }
}
