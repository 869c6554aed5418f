/*
 * Registers system-wide hotkeys against one WPF window and turns their WM_HOTKEY messages into
 * OnHotKey events, each carrying the name given when the key was registered. BindWindow must run
 * first, because it stores the window handle in static state, hooks the window's messages, and
 * registration uses that handle. Key strings such as "Ctrl+Alt+F3" are parsed into a modifier sum
 * and a Keys value, which are combined into an id. KeyDic maps each registered id to its name, so
 * the hook and the Dispose overloads can find it. All state is static, so each process has one
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Forms;
using Bribebex.PBOXFAST.Infrastructure;
using Keys = System.Windows.Forms.Keys;

namespace Bribebex.PTrade.Core.Helper
{
    /// <summary>
    /// 热键辅助类
    /// </summary>
    public static class HotKeyHelper
    {
        static nint Handle;

        static Window window;

        #region API

        //如果函数执行成功，返回值不为0。
        //如果函数执行失败，返回值为0。
        [DllImport("user32")]
        private static extern bool RegisterHotKey(
            IntPtr hWnd,                //要定义热键的窗口的句柄
            int id,                     //定义热键ID（不能与其它ID重复）          
            uint fsModifiers,           //标识热键是否在按Alt、Ctrl、Shift等键时才会生效
            uint vk                     //定义热键的内容
            );

        [DllImport("user32")]
        private static extern bool UnregisterHotKey(
            IntPtr hWnd,                //要取消热键的窗口的句柄
            int id                      //要取消热键的ID
            );
        #endregion

        const int WM_HOTKEY = 0x0312;   //窗口消息-热键

        /// <summary>
        /// 绑定Window，开始接收热键消息
        /// </summary>
        /// <param name="win"></param>
        public static bool BindWindow(Window win)
        {
            // Only the first window binds; later calls return false and keep the existing handle
            // and hook.
            if (window != null)
            {
                return false;
            }
            else
            {
                // EnsureHandle creates the native handle if the window has no source yet.
                Handle = new WindowInteropHelper(win).EnsureHandle();
                window = win;

                if (!InstallHotKeyHook(window, Handle))
                {
                    throw new Exception("消息挂钩连接失败!");
                }
                return true;
            }
        }
        /// <summary>
        /// Maps each hotkey id to the name passed at registration; an id is added only after its
        /// Win32 registration succeeded.
        /// </summary>
        static Dictionary<int, string> KeyDic = new Dictionary<int, string> { };

        #region 对外方法

        public delegate void OnHotkeyEventHandeler(string keyName);
        /// <summary>
        /// 热键响应事件处理程序
        /// </summary>
        public static event OnHotkeyEventHandeler OnHotKey = null;

        /// <summary>
        /// 释放
        /// </summary>
        public static void Dispose()
        {
            // Unregisters every id and empties KeyDic, so the same key can be registered again.
            foreach (var k in KeyDic.Keys)
            {
                UnregisterHotKey(Handle, k);
            }
            KeyDic.Clear();
        }

        /// <summary>
        /// 根据热键名称释放
        /// </summary>
        public static void Dispose(string keyName)
        {
            // ToList copies the matches first, so removing from KeyDic inside ForEach does not
            // disturb the enumeration. An entry stays if its unregister call fails.
            KeyDic.Where(e => e.Value == keyName).ToList().ForEach(e =>
            {
                if (UnregisterHotKey(Handle, e.Key))
                {
                    KeyDic.Remove(e.Key);
                }
            });
        }

        /// <summary>
        /// 通过热键字符串注册热键
        /// </summary>
        /// <param name="keyStr">热键字符串</param>
        /// <param name="keyName">热键名称</param>
        /// <returns></returns>
        public static bool ReqisterHotKeyByKeyStr(string keyStr, string keyName)
        {
            // An empty string returns false without logging. Other malformed text goes on to the
            // parser, where an unknown key name makes Enum.Parse throw.
            if (keyStr == "") return false;

            //解析热键快捷键字符串
            string errInfo;
            uint controlKey;
            Keys key = StringKey2IntKey(keyStr, out controlKey);

            //注册热键
            if (!RegisterHotKey(controlKey, key, keyName, out errInfo))
            {
                LogHelper.LogError(string.Format("全局热键{0}注册失败，错误原因{1}!", keyStr, errInfo));
                return false;
            }
            return true;
        }


        public static int GetKeyIdByKeyStr(string keyStr)
        {
            uint controlKey;
            int key = (int)StringKey2IntKey(keyStr, out controlKey);

            // Uses the same formula as the private RegisterHotKey, so the result equals the id
            // stored in KeyDic for that string. For example, "Ctrl+F3" gives 2 + 114 × 10 = 1142.
            return (int)controlKey+ key * 10;
        }
        /// <summary>
        /// 注册热键
        /// </summary>
        /// <param name="controlKey">控制键</param>
        /// <param name="key">按键</param>
        /// <param name="name">热键名称</param>
        /// <param name="errInfo">返回错误信息</param>
        private static bool RegisterHotKey(uint controlKey, Keys key, string name, out string errInfo)
        {
            errInfo = "";
            uint k = (uint)key;
            // Modifier sums stay below 10 (Alt 1 + Ctrl 2 + Shift 4 = 7), so multiplying the key
            // code by 10 gives each combination its own id. ModifierKeys values match the Win32
            // MOD_ flags, so controlKey goes straight to the API.
            int id = (int)controlKey + (int)k * 10;
            // A second registration of the same combination is refused here, before Windows is
            // asked.
            if (KeyDic.ContainsKey(id))
            {
                errInfo = "热键已经被注册!";
                return false;
            }

            // Windows refuses a combination that is already registered, including one held by
            // another program; the entry joins KeyDic only on success.
            if (!RegisterHotKey(Handle, id, controlKey, k))
            {
                errInfo = "热键已经被占用!";
                return false;
            }
            else
            {
                KeyDic.Add(id, name);
            }
            return true;
        }
        #endregion

        #region 消息挂钩


        /// <summary>
        /// 挂钩
        /// </summary>
        /// <param name="window">要挂钩热键的窗口</param>
        private static bool InstallHotKeyHook(Window window, IntPtr handle)
        {
            if (window == null || handle == IntPtr.Zero)
            {
                return false;
            }
            // The hook attaches to the bound window's HwndSource, so only messages sent to that
            // window reach HotKeyHook.
            HwndSource hWndSource = HwndSource.FromHwnd(handle);
            if (hWndSource == null)
            {
                return false;
            }
            hWndSource.AddHook(HotKeyHook);
            return true;
        }

        /// <summary>
        /// 热键处理过程
        /// </summary>
        private static IntPtr HotKeyHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //窗口消息-热键
            if (msg == WM_HOTKEY)
            {
                //注册快捷键的ID
                int id = (int)wParam;
                // wParam carries the id given to RegisterHotKey, and ids not in KeyDic are
                // ignored. handled is left false, so other hooks still see the message.
                if (KeyDic.ContainsKey(id))
                {
                    var name = KeyDic[id];
                    OnHotKey?.Invoke(name);
                }
            }
            return IntPtr.Zero;
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 按键字符串转启动键+按键
        /// </summary>
        /// <param name="strKey">启动键+按键（例如alt+F3对应startInt+KeyInt）</param>
        /// <param name="controKey">启动键（最多有三个启动键：alt、ctrl、shift）</param>
        /// <returns>按键KeyInt</returns>
        private static Keys StringKey2IntKey(string strKey, out uint controKey)
        {
            controKey = 0;
            // Spaces are removed first, so "Ctrl + Alt + 5" becomes "Ctrl+Alt+5".
            string[] keyStr = strKey.Split(' ');
            var s = string.Join("", keyStr);
            string[] keys = s.Split('+');
            if (keys.Length > 0)
            {
                for (int i = 0; i < keys.Length - 1; i++)
                {
                    // Every part before the last is a modifier, and unknown names add 0; for
                    // "Ctrl+Alt+5" this sums 2 + 1 = 3.
                    controKey += GetKeyNums(keys[i]);
                }
                var key = keys.Last();
                if (!string.IsNullOrEmpty(key))
                {
                    // Keys names the digit keys D0 to D9, so "5" becomes "D5" (Keys.D5).
                    if("0123456789".Contains(key))
                    {
                        key = "D" + key;
                    }
                    return (Keys)Enum.Parse(typeof(Keys), key);
                }
                else
                {
                    // A trailing "+" leaves an empty last part, which yields Keys.None.
                    return Keys.None;
                }               
            }
            return Keys.None;
        }
        private static uint GetKeyNums(string key)
        {
            switch (key)
            {
                case "Alt":
                    return (uint)ModifierKeys.Alt;
                case "Ctrl":
                    return (uint)ModifierKeys.Control;
                case "Shift":
                    return (uint)ModifierKeys.Shift;
            }
            // Only the exact names "Alt", "Ctrl" and "Shift" are recognised, with case mattering.
            return 0;
        }
        #endregion
    }

}
