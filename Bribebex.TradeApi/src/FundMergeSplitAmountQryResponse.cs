/*
 * Holds three integer amounts from a fund merge/split amount query. Each amount sits in a plain
 * private field behind a pass-through property.
 */
namespace Bribebex.TradeApi
{
    public class FundMergeSplitAmountQryResponse : IResponse
    {
        /// <summary>
        /// The setters only assign and do no checks. An amount that is never set reads as 0, the
        /// default for int.
        /// </summary>
        private int mergeAmount;
        private int splitAmount;
        private int enableAmount;

        // Properties
        public int MergeAmount
        {
            get { return this.mergeAmount; }
            set { this.mergeAmount = value; }
        }

        public int SplitAmount
        {
            get { return this.splitAmount; }
            set { this.splitAmount = value; }
        }

        public int EnableAmount
        {
            get { return this.enableAmount; }
            set { this.enableAmount = value; }
        }
    }
}
