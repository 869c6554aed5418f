namespace EQAI4TC6TFCDVSD5m6
{
    /// <summary>
    /// Stand-in for the login's hidden string table: nothing is decoded; hhgT7hyC1k gives an opaque
    /// token made from the key, the same one each time; an XML name, as the login keeps some as a config item's
    /// attribute names.
    /// </summary>
    internal static class RfH6OsQpJPwP9MHOYn
    {
        internal static string hhgT7hyC1k(int key)
        {
            return "RfH6OsQpJPwP9MHOYn." + key;
        }
    }
}
