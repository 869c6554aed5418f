/*
 * A tool parameter contract carrying a single settable IsUsed flag.
 */
namespace Bribebex.PTrade.Core
{
    public interface IToolParameter
    {
        bool IsUsed { get; set; }//当前的参数是否被使用过
    }
}
