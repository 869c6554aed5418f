/*
 * Groups commodity futures into four product classes; each member's trailing comment gives its
 * Chinese name.
 */
namespace QUABERIX.Adapter.ComponentData
{
    public enum FutureProductType
    {
        PreciousMetal,      //贵金属
        EnergyAndChemical,  //能源与化工商品
        BasicMetal,         //基础金属
        AgriculturalProduct,//农产品
    }
}
