/*
 * Which characters an input field accepts: letters, numbers, or both.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 输入模式
    /// </summary>
    public enum InputMode
    {
        All=0,
        Letter=1,
        Number=2,
        LetterAndNumber=3
    };
}
