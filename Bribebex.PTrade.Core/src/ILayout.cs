/*
 * Lets a plugin export its LayoutInfo and later restore from one.
 */
namespace Bribebex.PTrade.Core
{
    public interface ILayout
    {
        LayoutInfo GetLayoutInfo();
        void RestoreLayout(LayoutInfo layoutInfo);
    }
}
