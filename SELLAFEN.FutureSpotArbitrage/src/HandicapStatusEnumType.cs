/*
 * Six status values, numbered implicitly from zero in declaration order.
 */
namespace SELLAFEN.FutureSpotArbitrage
{
    public enum HandicapStatusEnumType
    {
        等待,
        建仓中,
        建仓完成,
        平仓中,
        平仓完成,
        暂停中
    }
}
