using System.Windows;

namespace QUABERIX.Core
{
    /// <summary>
    /// 组件上附加的操作记录信息：所属模块名，记录用户操作时一并写入。
    /// </summary>
    public class BehaviorInfo
    {
        public string MoudleName { get; set; }
    }

    /// <summary>
    /// 附加属性 BehaviorInfo：设置了它的组件才记录用户操作。
    /// </summary>
    public static class BehaviorProperties
    {
        public static readonly DependencyProperty BehaviorInfoProperty =
            DependencyProperty.RegisterAttached("BehaviorInfo", typeof(BehaviorInfo), typeof(BehaviorProperties), new PropertyMetadata(null));

        public static BehaviorInfo GetBehaviorInfo(DependencyObject obj)
        {
            return (BehaviorInfo)obj.GetValue(BehaviorInfoProperty);
        }

        public static void SetBehaviorInfo(DependencyObject obj, BehaviorInfo value)
        {
            obj.SetValue(BehaviorInfoProperty, value);
        }
    }
}
