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
            // The round trip through Encoding.Default bytes makes the result depend on the
            // machine's ANSI code page; characters it cannot encode come back substituted.
            byte[] bytes1 = Encoding.Default.GetBytes(this.Content == null ? "" : this.Content);
            byte[] bytes2 = Encoding.Default.GetBytes(segment);
            // Length is the sum of both byte arrays, so the second copy starts exactly where the
            // first ends.
            byte[] destinationArray = new byte[bytes1.Length + bytes2.Length];
            bytes1.CopyTo((Array)destinationArray, 0);
            bytes2.CopyTo((Array)destinationArray, bytes1.Length);
            this.Content = Encoding.Default.GetString(destinationArray);
        }
    }
}
