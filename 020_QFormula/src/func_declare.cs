namespace QFormula
{
}
