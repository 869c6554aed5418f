using System;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    public partial class OTCEntrustPanelViewModel
    {
        // Control string and product type of the source fund and of the switch target, kept by
        // QueryProdCodeAsync / QuerySwitchProdCodeAsync for CheckIsCanTrade.
        private string prodcodeCtrlstr = string.Empty;

        private char prodType;

        private string switchProdcodeCtrlstr = string.Empty;

        private char switchProdType;

        private bool _IsNewClient;

        // Document links of the agreement page (CheckRiskAuth); no file of the tree sets them.
        private string _OfWadUrl = string.Empty;

        private string _OfQdUrlurl = string.Empty;

        private string _OfCjUrl = string.Empty;

        private string _OfLcUrl = string.Empty;

        /// <summary>
        /// The last step of CheckIsCanTrade: the product must still be found by the counter.
        /// </summary>
        private async Task<bool> QueryCanTrane(string prodtaNo, string prodCode)
        {
            var reply = await QuerySecumProCode(prodtaNo, prodCode);
            if (reply.HasError)
            {
                MessageBox.Error(string.Format("查询基金信息出错：[{0}]", reply.ErrorInfo), "错误");
                return false;
            }
            if (reply.Result.Count <= 0)
            {
                MessageBox.Error(@"没有查询到相关的基金", @"信息");
                return false;
            }
            return true;
        }

        /// <summary>
        /// After an accepted order: clearing the code makes OnProdCodeChanged drop the fund, the
        /// amounts and the switch target.
        /// </summary>
        private void ResetPanel()
        {
            ProdCode = string.Empty;
        }
    }
}
