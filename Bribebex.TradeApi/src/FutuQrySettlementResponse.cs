using System;
using System.Collections.Generic;
using System.Text;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Settlement statement arrives in several pieces; callers must feed them in order through
    /// AddContent.
    /// </summary>
    public class FutuQrySettlementResponse : Response
    {
        // 结算单是分成多段返回的，需要手动拼接起来
        /// <summary>
        /// 结算单
        /// </summary>
        public string Content { get; set; }


        /// <summary>
        /// Appends one returned piece of the settlement statement to Content; a null Content counts
        /// as empty, so the first call just stores the segment.
        /// </summary>
        public void AddContent(string segment)
        {
            // Content is joined as strings, so the result does not depend on the machine's
            // ANSI code page and no characters are substituted.
            this.Content = (this.Content == null ? "" : this.Content) + segment;
        }
    }
}
