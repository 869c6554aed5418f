/*
 * Maps a split type enum to its display label: four members get fixed labels written here, so
 * their Description is not consulted, and the rest go through EnumHelper.
 */
using System;
using System.Windows.Data;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class SplitTypeConverter : InstanceMarkupExtension<SplitTypeConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must unbox to SplitTypeEnum; a null makes the cast throw.
            switch ((SplitTypeEnum)value)
            {
                case SplitTypeEnum.NoSplit:
                    return "不拆分";
                case SplitTypeEnum.AmountDecSplit:
                    return "委托拆分";
                case SplitTypeEnum.RandomSplit:
                    return "随机拆单";
                case SplitTypeEnum.FixedAmountSplit:
                    return "固定数量拆单";
                default:
                    // Other values return their own Description label.
                    return Bribebex.Core.EnumHelper.GetDescription((SplitTypeEnum)value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
