using System.Windows.Controls;

namespace QUABERIX.Core
{
    /// <summary>
    /// 组件的基类：一个可放进视图的 WPF 控件。
    /// </summary>
    public class ComponentBase : Control
    {
    }
}
