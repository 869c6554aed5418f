/*
 * Adds no members, so it carries exactly what EntrustResponse defines.
 */
namespace Bribebex.TradeApi
{
    public class IncomeEntrustResponse : EntrustResponse
    {
    }
}
