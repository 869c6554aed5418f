namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// Shallow copies of entities through their public read-write properties.
    /// </summary>
    public static class ObjectHelper
    {
        /// <summary>A new T holding the same property values as source; null for null.</summary>
        public static T ClonePropertyInfo<T>(this T source) where T : class, new()
        {
            if (source == null)
                return null;
            var copy = new T();
            foreach (var property in typeof(T).GetProperties())
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    property.SetValue(copy, property.GetValue(source));
            }
            return copy;
        }
    }
}
