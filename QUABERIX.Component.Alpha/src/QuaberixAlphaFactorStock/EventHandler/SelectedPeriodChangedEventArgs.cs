/*
 * Routed event arguments carrying the selected integer period, set through the constructor. The
 * parameterless base constructor leaves RoutedEvent unset.
 */
using System.Windows;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler
{
    /// <summary>
    /// 文件说明：事件参数类型使用规范
    /// 建议直接继承于RoutedEventArgs类型
    /// </summary>
    public class SelectedPeriodChangedEventArgs : RoutedEventArgs
    {
        public int Period { get; set; }
        public SelectedPeriodChangedEventArgs(int period)
            : base()
        {
            Period = period;
        }
    }

}
