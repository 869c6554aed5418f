/*
 * One label/value row that ColumnMyAxisYConverter builds for the chart tracker; both strings are
 * stored through the base class's GetValue and SetValue, keyed by a property expression.
 */
using TORREBEX.WPF.Core;
using System;

namespace QUABERIX.Component.Alpha.Common.Converter
{
   public class TrackerModel:ViewModelBase
    {
        /// <summary>
        /// 提示框名称
        /// </summary>
        public string Name
        {
            get
            {
                return GetValue(() => Name);
            }
            set
            {
                SetValue(() => Name, value);
            }
        }
        /// <summary>
        /// 提示框值
        /// </summary>
        public string Value
        {
            get
            {
                return GetValue(() => Value);
            }
            set
            {
                SetValue(() => Value, value);
            }
        }
    }
}
