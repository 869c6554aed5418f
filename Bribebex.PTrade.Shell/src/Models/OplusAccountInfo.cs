/*
 * Pairs a 64-bit window handle value with a fund account list held as one string.
 */
using System;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models
{
    public class OplusAccountInfo
    {
        public Int64 Hwnd { get; set; }
        public string Fund_Account_List { get; set; }
    }
}
