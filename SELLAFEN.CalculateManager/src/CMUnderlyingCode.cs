/*
 * Plain property bag pairing an underlying code and market code with a quote snapshot and last,
 * buy and sell prices; it has no logic of its own.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Runtime.CompilerServices;

using QUABERIX.Common.Models;


namespace SELLAFEN.CalculateManager
{
    public class CMUnderlyingCode
    {
        public string UnderlyingCode { get; set; }
        public QuoteSnapshot SnapShot { get; set; }
        public string MarketCode { get; set; }
        /// <summary>
        /// These doubles default to 0 until set, so a zero price cannot be told apart from one
        /// never assigned.
        /// </summary>
        public double LastPrice { get; set; }
        public double BuyPrice { get; set; }
        public double SellPrice { get; set; }
    }

}
