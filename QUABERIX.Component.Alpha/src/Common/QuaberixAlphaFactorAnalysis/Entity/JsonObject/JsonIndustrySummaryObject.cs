/*
 * Declares an empty public class with no fields, properties or methods.
 */
namespace QUABERIX.Component.Alpha.Common.QuaberixAlphaFactorAnalysis.Entity.JsonObject
{
    public class JsonIndustrySummaryObject
    {
    }
}
