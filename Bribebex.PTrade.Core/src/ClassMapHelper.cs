/*
 * String helpers for the CSV class maps.
 */
using System;
using System.Text.RegularExpressions;

namespace Bribebex.PTrade.Core
{
    public static class ClassMapHelper
    {
        public static string GetAccountCode(string accountCode, string assetNo)
        {
            // An empty account code yields an empty string even when assetNo is set.
            if (string.IsNullOrEmpty(accountCode))
            {
                return "";
            }

            if (string.IsNullOrEmpty(assetNo))
            {
                return accountCode;
            }

            return string.Format("{0}_{1}", accountCode, assetNo);
        }

        public static string FilterCancelInfo(string info)
        {
            if (string.IsNullOrEmpty(info))
            {
                return "";
            }
           // Strips carriage returns, line feeds and commas, so "a,b" followed by a newline
           // becomes "ab".
           return Regex.Replace(info, @"[\r\n,]", "");
        }
    }
}
