/*
 * Defines AlgoPortfolio as a public subclass of Setting that adds no members of its own.
 */
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Core.Common;
using Newtonsoft.Json;
using Thread = System.Threading.Thread;

namespace SELLAFEN.AlgoTrade
{
    public class AlgoPortfolio : Setting
    {
    }
}
