/*
 * Message carrying a comprehensive rank code and its market type name, both strings.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ComprehensiveRankMessage : MessageBase
    {
        public string ComprehensiveRankCode { get; set; }

        public string ComprehensiveRankMarketTypeName { get; set; }
    }
}
