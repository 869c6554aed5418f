using System.Collections.Generic;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// Order statuses the file import groups: 5 part-cancelled, 6 cancelled, 8 filled, 9 rejected
    /// (the "5689" the trade data treats as final).
    /// </summary>
    public static partial class EntrustStatus
    {
        /// <summary>
        /// An order in one of these statuses takes no further update.
        /// </summary>
        public static readonly List<char> FinalEntrustStatus = new List<char> { '5', '6', '8', '9' };

        /// <summary>
        /// An order in one of these statuses has no quantity left on the book.
        /// </summary>
        public static readonly List<char> NoEntrustStatus = new List<char> { '5', '6', '8', '9' };
    }
}
