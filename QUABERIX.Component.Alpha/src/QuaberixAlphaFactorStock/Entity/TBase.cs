/*
 * Defines the integer ID that IDataService's generic constraints require.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public interface TBase
    {
        /// <summary>
        /// 主键
        /// </summary>
        int ID { get; set; }
    }
}
