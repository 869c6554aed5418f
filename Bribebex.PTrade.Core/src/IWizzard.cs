/*
 * A wizard host with a title and data context, to which IStep pages are added, optionally under a
 * name.
 */
namespace Bribebex.PTrade.Core
{
    public interface IWizzard
    {
        string Title { get; set; }
        object DataContext { get; set;}
        void AddStep(IStep step);
        void AddStep(string name, IStep step);
    }
}
