/*
 * Declares no members; anything it carries comes from Response.
 */
using Newtonsoft.Json;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StratetgySubscribeResponse : Response
    {
    }
}
