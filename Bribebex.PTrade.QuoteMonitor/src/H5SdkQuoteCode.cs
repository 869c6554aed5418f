/*
 * Pairs a quote code with its type as two public, mutable fields.
 */
namespace Bribebex.PTrade.QuoteMonitor
{
	public class H5SdkQuoteCode
	{
		public H5SdkQuoteCode(string code, string type)
		{
			this.quoteCode = code;
			this.quoteType = type;
		}

		public string quoteCode;

		public string quoteType;
	}
}
