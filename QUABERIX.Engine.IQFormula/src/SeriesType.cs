/*
 * Defines three series kinds; reordering members changes their implicit numbers.
 */
namespace QUABERIX.Engine.IQFormula
{
	public enum SeriesType
	{
		LINE,
		DOT,
		VOLUME
	}
}
