using System;

namespace QUABERIX.Core.Common
{
    /// <summary>
    /// 组件弹出提示所用的消息框，由宿主程序给出。
    /// </summary>
    public interface IQuaberixMessageBox
    {
        void Show(string info);
        void Show(string message, Exception exception);
    }
}
