using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Account.ViewModels
{
    /// <summary>
    /// 转托管: the bank transfer screen's custody-transfer page (BankTransferViewModel asks for it as
    /// BankTransfer2), a Shanghai or Shenzhen A-share custody transfer of the securities account
    /// through 064's one 转托管 request (AHFundTransRequest: exchange, code, transfer code, amount),
    /// sent as the fund panel sends its transfers (074 FundSplitMergePanelViewModel).
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("BankTransfer2", typeof(IPlugin))]
    public class CustodyTransferViewModel : Plugin
    {
        /// <summary>沪A ("1") or 深A ("2").</summary>
        public string[] ExchangeTypes { get; } = { "1", "2" };

        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value); }

        public string StockCode { get => GetValue(() => StockCode); set => SetValue(() => StockCode, value); }

        /// <summary>转托管代码</summary>
        public string TransCode { get => GetValue(() => TransCode); set => SetValue(() => TransCode, value); }

        public int? EntrustAmount { get => GetValue(() => EntrustAmount); set => SetValue(() => EntrustAmount, value); }

        public CustodyTransferViewModel()
        {
            ExchangeType = ExchangeTypes[0];
        }

        public ICommand TransferCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    var reply = await Transfer();
                    if (reply.HasError)
                        MessageBox.Error(reply.ErrorInfo, "操作提示");
                    else
                        MessageBox.Success("成功发送转托管请求!", "成功");
                });
            }
        }

        /// <summary>
        /// 转托管
        /// </summary>
        public async Task<Reply<EntrustResponse>> Transfer()
        {
            var request = new AHFundTransRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                TransCode = TransCode,
                EntrustAmount = EntrustAmount ?? 0,
                PtEntrustSrc = TradeMenuId
            };
            return await SecuUser.Api.AHFundTrans(request);
        }
    }
}
