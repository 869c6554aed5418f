/*
 * Multi-binding converter that narrows a DetailComInfo list to entries whose index contract type
 * is a prefix of the bound code's ProdCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Runtime.CompilerServices;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 套利组合转换
    /// </summary>
    public class PortfolioConverter: IMultiValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Uses a soft cast, so a wrong type or a null yields null rather than an exception.
            var infos = values[0] as IEnumerable<DetailComInfo>;
            if (infos == null)
            {
                return null;
            }

            var code = values[1] as FullCode;
            if (code == null)
            {
                return null;
            }

            // Prefix match: ProdCode "IF2406" keeps entries whose ContractType is "IF". The result
            // is a new list.
            var infolist= infos.Where(d => code.ProdCode.StartsWith(d.Index.ContractType)).ToList();
            return infolist;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; binding back is rejected.
            throw new NotSupportedException();
        }
    }
}
