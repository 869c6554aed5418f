/*
 * Splits a list of quote codes, in order, into batches of at most splitNum, keyed by batch number
 * from 1.
 */
using System.Collections.Generic;
using Alnonex.H5.SDK;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// 数据辅助类
    /// </summary>
    public static class DataHelper
    {
        /// <summary>
        /// 将传进来的codes分割为splitNum为一组的多个组
        /// </summary>
        /// <param name="listCodes"></param>
        /// <param name="splitNum"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<int,List<H5SdkQuoteCode>> GetCodesSplitDic(List<H5SdkQuoteCode> listCodes, int splitNum)
        {
            // An empty list gives an empty dictionary; splitNum must be positive, since zero
            // throws DivideByZeroException on the first code.
            int totalCount = listCodes.Count;

            Dictionary<int, List<H5SdkQuoteCode>> dicCodes = new Dictionary<int, List<H5SdkQuoteCode>>();
            List<H5SdkQuoteCode> list_Code = new List<H5SdkQuoteCode>();

            for (int i = 0; i < totalCount; i++)
            {
                list_Code.Add(listCodes[i]);
                // A batch closes when full or at the last code, so 7 codes with splitNum 3 give
                // 1:[0-2], 2:[3-5], 3:[6].
                if ((i + 1) % splitNum == 0 || (i + 1) == totalCount)
                {
                    dicCodes.Add(dicCodes.Count + 1, list_Code);
                    // A fresh list is needed because the finished one is now held by the
                    // dictionary.
                    list_Code = new List<H5SdkQuoteCode>();     //每满足splitNum进入一次
                }
            }

            return dicCodes;
        }
    }
}
