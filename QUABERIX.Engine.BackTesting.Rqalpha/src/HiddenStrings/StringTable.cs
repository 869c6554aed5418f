/// <summary>
/// Stand-in for the hidden string tables: nothing is decoded; each index gives an opaque token made
/// from it, the same one each time.
/// </summary>
internal static class StringTable
{
    public static string GetString(int index)
    {
        return "<StringTable:" + index + ">";
    }

    public static string BTk6vZK4cc(int index)
    {
        return GetString(index);
    }
}
