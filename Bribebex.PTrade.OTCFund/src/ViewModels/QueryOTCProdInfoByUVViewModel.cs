namespace Bribebex.PTrade.OTCFund.ViewModels
{
    using System.ComponentModel.Composition;

    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;

    /// <summary>
    /// OTCFundDirectViewModel's product information tab: the special product information (特殊产品资料,
    /// QueryExtProdProdArg: each fund company's kind, status and date) that the screen reads into the
    /// service as it opens (OTCFundViewModel.InitAsync), listed from there.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryOTCProdInfoByUVViewModel", typeof(IPlugin))]
    public class QueryOTCProdInfoByUVViewModel : QueryPlugin
    {
        public QueryOTCProdInfoByUVViewModel()
        {
            Service = OTCFundService.Instance;
        }

        public OTCFundService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }
    }
}
