/*
 * Maps an EntrustBsEnum value to a UserType by reading the EnumAssetPropAttribute on its enum
 * field, falling back to Secu.
 */
using System;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    public static class EntrustBsEnumExtentions
    {
        public static UserType GetUserType(this EntrustBsEnum t)
        {
            string str = Enum.GetName(typeof(EntrustBsEnum), t);
            // Uses the first attribute of exactly this type, ignoring subclasses.
            EnumAssetPropAttribute desc = typeof(EntrustBsEnum).GetField(str).GetCustomAttributes(false).FirstOrDefault(p => p.GetType().Equals(typeof(EnumAssetPropAttribute))) as EnumAssetPropAttribute;
            if (desc != null)
            {
                return desc.EnumUsertype;
            }
            // Members with no such attribute default to Secu.
            return UserType.Secu;
        }
    }
}
