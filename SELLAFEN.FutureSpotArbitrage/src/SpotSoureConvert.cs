/*
 * Multi-binding converter that resolves the contract type for a bound FullCode and keeps only the
 * DetailComInfo entries whose IndexCode equals it.
 */
using SELLAFEN.Common;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 主连转换
    /// </summary>
    public class SpotSoureConvert: IMultiValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Without a code nothing can be resolved, so the target receives null.
            if (values[1] == null)
            {
                return null;
            }
            // A null lookup result means the code has no known contract type, and null is returned
            // below.
            var contractType = FutureIndexTypeConvert.GetContractTypeQueryResponse(((FullCode)values[1]).ProdCode);//根据套利对获取主力与连续;
            if (contractType != null)
            {
                // Matches go into a new collection, so the bound source collection is left
                // unchanged.
                ObservableCollection<DetailComInfo> data = new ObservableCollection<DetailComInfo>();
                // Hard cast: values[0] must be an ObservableCollection<DetailComInfo>, or this
                // throws.
                var datas = (ObservableCollection<DetailComInfo>)values[0];
                foreach (var info in datas)
                {
                    if (info.Index.IndexCode == contractType.ContractType)//判断是主力还是连续。
                    {
                        data.Add(info);
                    }
                }
                return data;
            }
            return null;
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; binding back is rejected.
            throw new NotSupportedException();
        }
    }
}
