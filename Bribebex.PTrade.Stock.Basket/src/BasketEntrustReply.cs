/*
 * Collects the outcome of submitting a basket's orders as counts of successes and failures plus
 * accumulated failure text; both counts start at zero.
 */
using Bribebex.Core;
using System.Text;
using System.Xml.Serialization;

namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// 组合委托回报
    /// </summary>
    public class BasketEntrustReply
    {
        public BasketEntrustReply()
        {
            // FailInfo is created up front so callers can append messages at once, though its
            // public setter can still replace it.
            FailInfo = new StringBuilder();
        }

        public int SuccessNum
        {
            get;
            set;
        }

        public int FailNum
        {
            get;
            set;
        }
        public StringBuilder FailInfo
        {
            get;
            set;
        }
    }
}
