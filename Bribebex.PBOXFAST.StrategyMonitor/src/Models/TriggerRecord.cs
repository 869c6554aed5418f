using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    /// <summary>
    /// ´¥·¢¼ÇÂ¼
    /// </summary>
    public class TriggerRecord : BindableBase
    {
        /// <summary>
        /// ´¥·¢ÐòºÅ
        /// </summary>
        public int TriggerId { get; set; }

        /// <summary>
        /// ´¥·¢Ê±¼ä
        /// </summary>
        public DateTime TriggerTime { get; set; }

        /// <summary>
        /// ¹ÉÆ±´úÂë
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// ¹ÉÆ±Ãû³Æ
        /// </summary>
        public string StockName { get; set; }

        /// <summary>
        /// Âò/Âô
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// Ö¸¶¨ÊýÁ¿/Ö¸¶¨½ð¶î±êÖ¾
        /// </summary>
        public EntrustAmountType EntrustAmountType { get; set; }

        /// <summary>
        /// Ö¸¶¨ÊýÁ¿
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// Ö¸¶¨¼Û¸ñ/¶Ô·½Ò»¼Ûµ½µÛ±êÖ¾
        /// </summary>
        public EntrustPriceType EntrustPriceType { get; set; }

        /// <summary>
        /// Ö¸¶¨¼Û¸ñ
        /// </summary>
        public double EntrustPrice { get; set; }

        /// <summary>
        /// Ìý¼Ûµ¥×¼Ôò
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// ½»Ò×ÉêÇë´ú±í
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// ±¸×¢
        /// </summary>
        public string Remark
        {
            // Remark is the only property here that raises change notification through
            // GetValue/SetValue, so edits to it refresh bound views while the other fields do not.
            get { return GetValue(() => Remark); }
            // SetValue is keyed by the property expression, so the lambda must name Remark itself
            // or the stored value and the notification go to another key.
            set { SetValue(() => Remark, value); }
        }
    }
}
