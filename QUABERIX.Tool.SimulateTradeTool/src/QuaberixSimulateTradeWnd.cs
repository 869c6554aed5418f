using System.Windows;

namespace QUABERIX.Tool.SimulateTradeTool
{
    /// <summary>
    /// 模拟交易窗口。调用方（壳的隐藏快捷键）只打开与关闭它；窗口内容未随程序提供，此处为空窗口。
    /// </summary>
    public class QuaberixSimulateTradeWnd : Window
    {
        public QuaberixSimulateTradeWnd()
        {
            Title = "模拟交易";
            Width = 800;
            Height = 600;
        }
    }
}
