namespace QUABERIX.Common.Models
{
    public enum BondTypeEnum
    {
    }
}
