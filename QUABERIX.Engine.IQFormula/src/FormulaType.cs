/*
 * Defines two formula kinds; TREND is implicitly 0, KLINE 1.
 */
namespace QUABERIX.Engine.IQFormula
{
	public enum FormulaType
	{
		TREND,
		KLINE
	}
}
