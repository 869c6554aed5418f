namespace EiuahPciMpXesN1IY2
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; aX7VyJWgQi gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class nbYuh82S9yqgZngcP9
    {
        internal static string aX7VyJWgQi(int key)
        {
            return "{nbYuh82S9yqgZngcP9:" + key + "}";
        }
    }
}
