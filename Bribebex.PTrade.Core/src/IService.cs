/*
 * A single-method service contract whose OnExecute takes no arguments and returns nothing.
 */
namespace Bribebex.PTrade.Core
{
    public interface IService
    {
        void OnExecute();
    }
}
