using System.Timers;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Token bucket that throttles queries. Each query costs 10 tokens, and the timer refills the
    /// bucket. QueryData fires once the bucket is full again, but only if a query was refused in
    /// the meantime.
    /// </summary>
    public class QueryTokenHelper
    {
        private bool needQuery;
        private volatile int queryToken;
        private System.Timers.Timer timer = new System.Timers.Timer();

        public event NeedQueryEventHandle QueryData;

        public int MaxTokenNum { get; private set; }

        public QueryTokenHelper()
        {
            // With the defaults (300 tokens, 100 ms tick), a full bucket allows 30 queries in a
            // burst. Refilling from empty takes about 4 s: 10 ticks of +1, then 29 ticks of +10.
            this.MaxTokenNum = 300;
            this.queryToken = this.MaxTokenNum;
            this.timer.Elapsed += new ElapsedEventHandler(this.dispatcherTimer_Tick);
            this.timer.Interval = 100.0;
            this.timer.Start();
        }

        /// <summary>
        /// token is the starting balance and may differ from maxtoken. The refill below only starts
        /// from 0 or more.
        /// </summary>
        public QueryTokenHelper(int interval, int maxtoken, int token)
        {
            this.MaxTokenNum = maxtoken;
            this.queryToken = token;
            this.timer.Elapsed += new ElapsedEventHandler(this.dispatcherTimer_Tick);
            this.timer.Interval = interval;
            this.timer.Start();
        }

        public QueryTokenHelper(int maxTokenNum)
        {
            this.MaxTokenNum = maxTokenNum;
            this.queryToken = this.MaxTokenNum;
            this.timer.Elapsed += new ElapsedEventHandler(this.dispatcherTimer_Tick);
            this.timer.Interval = 100.0;
            this.timer.Start();
        }

        /// <summary>
        /// Runs on a timer thread-pool thread, not the UI thread. QueryData handlers must marshal
        /// to the UI themselves.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, ElapsedEventArgs e)
        {
            if (this.queryToken >= this.MaxTokenNum)
            {
                if (this.needQuery)
                {
                    this.needQuery = false;
                    NeedQueryEventHandle queryData = this.QueryData;
                    if (queryData != null)
                    {
                        queryData();
                    }
                }
            }
            else
            {
                // Below 10 tokens the refill is +1 per tick, so a query is possible 10 ticks after
                // running dry. From 10 upward it is +10 per tick. The total can pass MaxTokenNum
                // by up to 9, e.g. 295 goes to 305.
                if (this.queryToken >= 10)
                {
                    this.queryToken += 10;
                    return;
                }
                if ((this.queryToken >= 0) && (this.queryToken < 10))
                {
                    this.queryToken++;
                }
            }
        }

        public bool TakeTokenOnce()
        {
            if (this.queryToken >= 10)
            {
                this.queryToken -= 10;
                return true;
            }
            // Marks a missed query, so one QueryData is raised once the bucket is refilled.
            this.needQuery = true;
            return false;
        }

        public delegate void NeedQueryEventHandle();
    }
}
