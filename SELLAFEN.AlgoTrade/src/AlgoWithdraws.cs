/*
 * Declares an empty public class with no members, fields or behavior.
 */
using System.Windows;

namespace SELLAFEN.AlgoTrade
{
    public class AlgoWithdraws { }
}
