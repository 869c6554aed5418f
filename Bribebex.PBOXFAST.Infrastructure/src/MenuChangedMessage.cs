/*
 * Message that names a menu by its string identifier.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 菜单更改状态
    /// </summary>
    public class MenuChangedMessage : MessageBase
    {
        public string MenuId { get; set; }
    }
}
