/*
 * Declares the bank-bond multi-party repo declaration response, which extends EntrustResponse with
 * a string SerialNo kept in a private field and left null until assigned.
 */
using System.Security.Cryptography;
using Newtonsoft.Json;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 银债多方申报回购委托应答数据
    /// </summary>
    public class ExtfinCbsEntrustResponse : EntrustResponse
    {
        private string serialNo;
        public string SerialNo
        {
            get
            {
                return serialNo;
            }

            set
            {
                serialNo = value;
            }
        }

    }
}
