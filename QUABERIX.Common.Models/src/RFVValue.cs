namespace QUABERIX.Common
{
    /// <summary>期权的实值、虚值、平值</summary>
    public enum RFVValue
    {
        Real,
        Virtual,
        Flat
    }
}
