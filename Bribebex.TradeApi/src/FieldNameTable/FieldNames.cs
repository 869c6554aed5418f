namespace FieldNameTable
{
    /// <summary>
    /// The trade API's hidden field-name table. Nothing here decodes it: each lookup gives an
    /// opaque token made from the number asked for, the same one each time. The callers ask under
    /// several spellings, each kept as a name of the one lookup.
    /// </summary>
    public static class FieldNames
    {
        public static string Get(int id) => "#" + id.ToString("X4");

        public static string Get(long id) => "#" + id.ToString("X4");

        public static string GetName(int id) => Get(id);

        public static string GetString(int id) => Get(id);

        public static string Lookup(int id) => Get(id);

        public static string yqHGJ2SXdjj(int id) => Get(id);
    }
}
