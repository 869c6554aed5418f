using QUABERIX.Adapter.Quote;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    /// <summary>策略脚本所用的行情：包着程序的行情适配器。</summary>
    public class QuoteWrapper
    {
        public QuoteWrapper(IQuoteBase quoteAdapter)
        {
            QuoteAdapter = quoteAdapter;
        }

        public IQuoteBase QuoteAdapter { get; private set; }
    }

    /// <summary>回测结果中的运行区间（JSON 的 Period）。</summary>
    public class RunPeriod
    {
    }
}
