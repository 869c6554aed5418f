/*
 * Adds nothing to InputConfirmResponse; it inherits every member unchanged.
 */
namespace Bribebex.TradeApi
{
    public class SecuCodeEnterResponse : InputConfirmResponse
    {
    }
}
