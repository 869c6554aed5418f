/*
 * Defines three symbol kinds, implicitly numbered 0 to 2 in order.
 */
namespace QUABERIX.Engine.IQFormula
{
	public enum SymbolType
	{
		BUY,
		SELL,
		SIGNAL
	}
}
