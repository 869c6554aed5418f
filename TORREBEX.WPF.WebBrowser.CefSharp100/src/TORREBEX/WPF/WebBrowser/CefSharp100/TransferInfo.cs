namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// Asks the subscribers of the input method sink whether the composition is theirs to take.
    /// </summary>
    public class TransferInfo
    {
        public bool Flag { get; set; }
    }
}
