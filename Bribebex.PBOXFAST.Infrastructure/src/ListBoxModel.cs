/*
 * Describes one list box menu entry: a plain name property, and a visibility flag stored through
 * the base class's GetValue/SetValue.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ListBoxModel: WPF.Core.BindableBase
    {
        /// <summary>
        /// 菜单项名称
        /// </summary>
        public string MenuItemName { get; set; }

        public bool IsVisible { get => GetValue<bool>(() => IsVisible); set => SetValue(() => IsVisible, value); }
    }
}
