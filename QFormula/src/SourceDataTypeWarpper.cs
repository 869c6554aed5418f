/*
 * Declares an enum whose three members are numbered 1 to 3, so its default value 0 matches none of
 * them.
 */
namespace QFormula
{
    public enum SourceDataTypeWarpper
    {
        SOURCEDATATYPE_FINANCE = 1,
        SOURCEDATATYPE_REAL = 2,
        SOURCEDATATYPE_INFORMATION = 3,
    }
}
