/*
 * Uint message codes for key, character and IME events; the values aren't contiguous, e.g.
 * SYSKEYDOWN is 260 while IME_CHAR is 646.
 */
namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public enum WM : uint
    {
        KEYDOWN = 256u,
        KEYUP = 257u,
        CHAR = 258u,
        SYSKEYDOWN = 260u,
        SYSKEYUP = 261u,
        SYSCHAR = 262u,
        IME_CHAR = 646u,
        IME_STARTCOMPOSITION = 269u,
        IME_ENDCOMPOSITION = 270u,
        IME_COMPOSITION = 271u,
        IME_SETCONTEXT = 641u
    }
}
