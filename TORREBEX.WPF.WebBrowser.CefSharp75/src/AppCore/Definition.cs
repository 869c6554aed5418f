namespace AppCore
{
    /// <summary>
    /// Fixed values the browser's dialogs use.
    /// </summary>
    internal static class Definition
    {
        /// <summary>The file type filter offered when the registry names none for an extension.</summary>
        internal const string _progIdDefaultExtension = "All suported Websites|*.htm*;*.xml;*.gif|";
    }
}
