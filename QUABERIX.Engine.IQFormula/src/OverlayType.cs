/*
 * Defines four overlay kinds, numbered 0 to 3 in declared order.
 */
namespace QUABERIX.Engine.IQFormula
{
	public enum OverlayType
	{
		MAIN_PANEL,
		VOLUME_PANEL,
		FORMULA_PANEL,
		NEW_PANEL
	}
}
