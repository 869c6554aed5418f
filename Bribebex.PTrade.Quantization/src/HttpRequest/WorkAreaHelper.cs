namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// Restores the quant session that the request clients start from.
    /// </summary>
    public static class WorkAreaHelper
    {
        public static void RestoreFromPersistdata()
        {
            QuantizationStatic.CheckQuantizationVisionValid();
        }
    }
}
