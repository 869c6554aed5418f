/*
 * A tool plugin with a settable ToolMenuId and an UpdateToolMenuId hook that takes a type string.
 */
namespace Bribebex.PTrade.Core
{
    public interface IToolPlugin
    {
        int ToolMenuId { get; set; }
        void UpdateToolMenuId(string type);
    }
}
