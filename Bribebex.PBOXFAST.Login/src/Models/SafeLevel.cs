namespace Bribebex.PBOXFAST.Login.Models
{
    /// <summary>
    /// 安全级别
    /// </summary>
    public class SafeLevel
    {
        public string Level { get; set; }

        public string Description { get; set; }
    }
}
