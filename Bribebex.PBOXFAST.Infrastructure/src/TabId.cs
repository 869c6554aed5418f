namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Link group of 074's bond consult screen (an inert value, implicit 0: no file gives its number, and the screen
    /// sets it only past a licence check that the licence stand-in never passes).
    /// </summary>
    public enum TabId
    {
        证券
    }
}
