/*
 * Declares the callback type that takes a single ConvertibleInfo argument.
 */
namespace Bribebex.PTrade.Core
{
    public delegate void ConvertibleInfoEventHandler(ConvertibleInfo convertibleInfo);
}
