// Plain stand-in for another trading program's window class: a WPF window with the one flag
// that 018's handicap-spread settings control sets.
namespace Yunna
{
    public class Window : System.Windows.Window
    {
        /// <summary>Whether the window holds child panels.</summary>
        public bool HasChildren { get; set; }
    }
}
