/*
 * Declares an internal keyboard key model with a byte key code and normal and shifted texts. It
 * also declares an icon TextBlock whose static constructor points its default style key at its own
 * type, so its theme style applies.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


#region "... 类    型 ..."

namespace KeyboardModels
{
    internal class KeyboardKey
    {
        public byte GetKeyCode()
        {
            return keyCode;
        }

        public void SetKeyCode(byte value)
        {
            keyCode = value;
        }

        public string Text { get; set; }

        public string ShiftText { get; set; }

        private byte keyCode;
    }
}
#endregion

namespace Bribebex.WPF.Controls
{
    /// <summary>
    /// ==========================================
    /// CIcon class
    /// 图标类
    /// </summary>
    public class CIcon : TextBlock
    {
        static CIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CIcon), new FrameworkPropertyMetadata(typeof(CIcon)));
        }
    }
}
