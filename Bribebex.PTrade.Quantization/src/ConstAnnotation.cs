namespace Bribebex.PTrade.Quantization
{
    /// <summary>
    /// 日志的位置名：量化研究文件的定时上传。
    /// </summary>
    public static class ConstAnnotation
    {
        public const string QuantizationDataConvert = "量化研究";
        public const string ResearchDataConvert = "量化研究定时上传";
    }
}
