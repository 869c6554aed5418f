/*
 * Declares an empty service class and two plain data shapes, a request and a sealed response, each
 * carrying only a basis identifier and a portfolio identifier as strings.
 */
using System.Net.Sockets;
using System.Security.Policy;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;

namespace SELLAFEN.CrossFutureArbitrage
{
    class OrderBasisFilterService
    {
    }

    public class QueryOrderFilterRule
    {
        public string BasisId { get; set; }

        public string PortfolioId { get; set; }
    }

    public sealed class QueryOrderFilterRuleResponse
    {
        public string BasisId { get; set; }

        public string PortfolioId { get; set; }
    }
}
