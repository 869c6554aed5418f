namespace SELLAFEN
{
    /// <summary>Captions of the modules' message boxes.</summary>
    public static class MsgInfo
    {
        public const string ErrorTitle = "错误";
    }
}
