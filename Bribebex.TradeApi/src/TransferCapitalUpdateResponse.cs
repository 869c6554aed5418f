/*
 * Implements IResponse with no members, so it holds no data.
 */
using Newtonsoft.Json;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class TransferCapitalUpdateResponse : IResponse
    {
    }
}
