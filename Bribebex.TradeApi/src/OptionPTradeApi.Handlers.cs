using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi
    {
        /// <summary>Declares the sender field, before the function's own fields (as PTradeApi's HeaderPacker).</summary>
        private static void PackHeader(IT2Packer packer)
        {
            packer.AddField("is_encode", T2PackerFieldType.String, 16000000, 4);
        }

        /// <summary>Adds the sender field's value, before the function's own values (as PTradeApi's RequestPacker).</summary>
        private static void PackRequest(IT2Packer packer, IRequest request)
        {
            packer.AddValue(request.IsEncode);
        }

        /// The option order: what PackEntrust reads, set before it runs.
        private sealed partial class OptionEntrustContext
        {
            public OptionPTradeApi Api;
            public OptionEntrustRequest request;
            public string stockAccount;
        }
    }
}
