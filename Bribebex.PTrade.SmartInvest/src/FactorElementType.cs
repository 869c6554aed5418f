/*
 * Sorts factor elements into model, strategy, risk, entrust and custom kinds.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public enum FactorElementType
    {
    TypeModel,
    TypeStrategy,
    TypeRisk,
    TypeEntrust,
    TypeCustom}
}
