using System.Windows;

namespace Bribebex.WPF.Controls
{
    /// <summary>
    /// 拖出按钮事件委托
    /// </summary>
    /// <param name="sender">事件发送者</param>
    /// <param name="e">事件参数</param>
    public delegate void DragOutEventHandler(object sender, DragOutEventArgs e);
}
