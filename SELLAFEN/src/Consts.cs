namespace SELLAFEN
{
    /// <summary>Fixed values of the trading modules: the Shanghai market code and the client id that marks the modules' orders.</summary>
    public static class Consts
    {
        public const string SH = "SH";

        public const string ClientID = "SELLAFEN";
    }
}
