/*
 * Describes one stock as a search entry: code, name, QuoteCode, the Acronymy text and a daily
 * quota. All of these are held through the BindableBase GetValue/SetValue helpers, keyed by each
 * property's own lambda, with no validation or logic linking one property to another.
 */
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class StockSearchInfo : BindableBase
    {
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set
            {
                SetValue(() => StockCode, value);
            }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set
            {
                SetValue(() => StockName, value);
            }
        }

        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set
            {
                SetValue(() => QuoteCode, value);
            }
        }

        public string Acronymy
        {
            // Stored exactly as given, with no casing or trimming applied here.
            get { return GetValue(() => Acronymy); }
            set
            {
                SetValue(() => Acronymy, value);
            }
        }

        /// <summary>
        /// 当日额度
        /// </summary>
        public int HodiernalQuota
        {
            // An int, so a quota above int.MaxValue cannot be held, and no lower bound such as
            // zero is enforced.
            get { return GetValue(() => HodiernalQuota); }
            set
            {
                SetValue(() => HodiernalQuota, value);
            }
        }

    }

}
