/*
 * Packs the event value and the converter parameter into a two-element object array, in that
 * order.
 */
using TORREBEX.WPF.Core;
using System;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    public class EventArgsConverter : IEventArgsConverter
    {
        public object Convert(object value, object parameter)
        {
            return new object[] { value, parameter };
        }
    }
}
