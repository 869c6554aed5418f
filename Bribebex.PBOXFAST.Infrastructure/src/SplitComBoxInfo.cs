/*
 * Pairs a combo box item's key with the name it displays.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class SplitComBoxInfo : WPF.Core.BindableBase
    {
        public string ComBoxItemKey { get; set; }

        public string ComBoxItemName { get; set; }
    }
}
