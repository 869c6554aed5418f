/*
 * Collects the signing steps and the final order submission for the OTC fund entrust panel.
 * UrlLogin and ApplyConvertibleFundProtocol show a URL notice dialog and, once the user accepts
 * it, record a read-confirmation agreement through Service.SignAgreement. ApplyAvi compares the
 * client's risk level with the product's and signs a mismatch or match agreement, passing a
 * confirm dialog as a callback. Each helper returns false when the user declines or a call fails,
 * so a caller can stop there. ApplyEntrust sends the order through one of six service calls chosen
 * by EntrustMode, reports the outcome, and on success publishes an OTCEntrustedMessage and resets
 * the panel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    public partial class OTCEntrustPanelViewModel : Plugin, IEntrustPanel
    {
        /// <summary>
        /// Picks the link and the document name from EntrustMode: SuperTransfer gets funcid=1 and
        /// its own name, and every other mode gets funcid=2 and the second name.
        /// </summary>
        private async Task<bool> UrlLogin()
        {
            var url = EntrustMode == EntrustMode.SuperTransfer ? "https://otc.example/UrlLogin?funcid=1" : "https://otc.example/UrlLogin?funcid=2";
            var urlName = EntrustMode == EntrustMode.SuperTransfer ? "示例申购投资交易确认书" : "示例赎回投资交易确认书";
            var urlInfo = new UrlNoticeInfo()
            {
                Url = url,
                Name = urlName,
                ShowMode = UrlShowMode.超链接,
                EnableCheck = true,
                CheckRemark = "我已阅读并同意上述协议"
            };

            // The notice plugin is resolved by name from IoC, and its parameters are set through
            // UpdateParam before the dialog opens so it shows this notice.
            var plugin = IoC.Get<IPlugin>("UrlNoticeViewModel");

            var param = new UrlNoticeParam()
            {
                Title = "投资交易确认",
                UrlNoticeInfos = new List<UrlNoticeInfo>() { urlInfo },
                PreNotice = "您正在发起 顺时投申购/赎回 交易申报！",
                PostNotice = "关闭此页面后将进行合规性确认及风险提示,\n勾选确认框后才能进行申购/赎回操作！",
                EmbeddedExplorer = true
            };

            plugin.UpdateParam(param);

            var ok = IoC.Get<WindowManager>().ShowDialog(plugin);
            // A null result (window closed without a result) counts the same as false: nothing is
            // signed and no message is shown.
            if (!ok.HasValue || !ok.Value) return false;

            var remark = string.Format("已阅读《{0}》", urlName);
            // The same remark text is sent as both title and content, under agreement type 'w'.
            var reply = await Service.SignAgreement('w', remark, remark);

            if (reply.HasError)
            {
                MessageBox.Error(string.Format("协议签署失败：{0}，请重新申报！", reply.ErrorInfo), "申报失败");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both lookups must succeed before the levels can be compared; if either fails, an error
        /// is shown and false is returned without signing anything.
        /// </summary>
        private async Task<bool> ApplyAvi(string prodtaNo, string prodCode)
        {
            Reply<ClientAllQryResponse> clientReply = await this.QueryClientAll();
            if (clientReply.HasError)
            {
                MessageBox.Error(string.Format("查询投资者风险承受级别失败：{0}", clientReply.ErrorInfo), "申报失败");
                return false;
            }
            Reply<ExtProdEligInfoGetResponse> eligReply = await this.GetExtProdEligInfo(prodtaNo, prodCode);
            if (eligReply.HasError)
            {
                MessageBox.Error(string.Format("查询产品风险等级失败：{0}", eligReply.ErrorInfo), "申报失败");
                return false;
            }
            // A client level below the product level takes the mismatch path (type 'E'). For
            // example, client 3 and product 4 is a mismatch, while 4 and 4, or 5 and 4, take the
            // match path (type 'B').
            if (clientReply.Response.CorpRiskLevel < eligReply.Response.ProdriskLevel)
            {
                var title = string.Format("{0}({1})产品风险匹配意见书", prodtaNo, prodCode);
                var content = @"根据《证券期货投资者适当性管理办法》及办理该业务的有关规定，你需要阅读下述《顺时投运作中资产支持证券风险评估意见》，履行相应的确认手续。如果你在阅读并确认协议内容后，仍保留为机构投资者，及其后的投资活动将被视为是你本人的真实意思表示，你将按照法律、法规、有关部门的管理规定、规范性文件以及本交易平台制定的交易规则自行承担相关的投资风险和损失。";
                // The last argument is a callback that opens the risk warning dialog; it yields
                // true only when the dialog returns exactly true, so a null result counts as a
                // refusal.
                var result = await Service.SignAgreement(
                    'E',
                    title,
                    content,
                    prodtaNo,
                    prodCode,
                    () =>
                    {
                        var riskContent = @"您提交的业务申请评级结果为“不理匹配”。根据《证券期货投资者适当性管理办法》等相关法律、法规、规范性文件的规定，您已被认定为非普通投资者。由于基金评级结果的主观性、局限性及保密性等原因，示例金融服务有限公司无权披露基金产品的具体评级结果，因此无法告知您具体评级结果。
您如果确认接受非普通投资者的权利和义务，并确认投资前已详细阅读过证券基金管理人提供的《基金合同》《招募说明书》等基金法律文件，充分了解并认可投资过程中可能存在的各项风险，并同意自行承担相应的投资损失，请在平台风险匹配确认页面输入您的姓名后确认。
如果您不具有非普通投资者的资格，或不愿意承担由此可能产生的各项风险，请停止申报。
";
                        return IoC.Get<WindowManager>()
                            .ShowDialog(BribebexConfirmViewModel.Get("风险提示",
                                _=>riskContent)) == true;
                    });
                if (result.HasError)
                {
                    // The client's refusal of the confirm dialog (CONFIRM_FUNC_REFUSE) returns false
                    // with no error box; any other error is shown to the user.
                    if (result.ErrorInfo == OTCFundService.CONFIRM_FUNC_REFUSE)
                    {
                        return false;
                    }
                    MessageBox.Error(string.Format("协议签署失败：{0}，请重新申报！", result.ErrorInfo), "申报失败");
                    return false;
                }
            }
            else
            {
                var title = string.Format("{0}({1})风险匹配意见书", prodtaNo, prodCode);
                var content = @"您提交的业务申请评级结果为“匹配”。根据《证券期货投资者适当性管理办法》等相关法律、法规、规范性文件的规定，您已被认定为普通投资者。由于基金评级结果的主观性、局限性及保密性等原因，示例金融服务有限公司无权披露基金产品的具体评级结果，因此无法告知您具体评级结果。雷达风险矩阵评级采用科学合理的风险评估方法，并结合专家判断和基金实际运作、市场变化情况，充分考虑各种可能影响评级的因素，产品评级具备充分性和适配性。不同基金管理人对投资者的风险承受能力及基金产品的风险等级的分类方法和分类结果不同,您应充分认可产品评级结果。
您如果确认接受普通投资者的权利和义务，并确认投资前已详细阅读过证券基金管理人提供的《基金合同》《招募说明书》等基金法律文件，充分了解并认可投资过程中可能存在的各项风险，并同意自行承担相应的投资损失，请在平台风险匹配确认页面输入您的姓名后确认。
如果您不具有普通投资者的资格，或不愿意承担由此可能产生的各项风险，请停止申报";
                // In the match path the confirm dialog shows the same text that is sent as the
                // agreement content.
                Reply result = await this.Service.SignAgreement('B', title, content, prodtaNo, prodCode, () =>
                    IoC.Get<WindowManager>()
                        .ShowDialog(BribebexConfirmViewModel.Get("风险提示",
                            _ => content)) == true);
                if (result.HasError)
                {
                    // Same rule as the mismatch path: a refusal ends quietly and other errors are
                    // reported.
                    if (result.ErrorInfo == OTCFundService.CONFIRM_FUNC_REFUSE)
                    {
                        return false;
                    }
                    MessageBox.Error(string.Format("协议签署失败：{0}，请重新申报！", result.ErrorInfo), "申报失败");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Follows the same dialog-then-sign flow as UrlLogin, but the link names the product and
        /// the agreement (type '9') is tied to prodtaNo and prodCode.
        /// </summary>
        private async Task<bool> ApplyConvertibleFundProtocol(string prodtaNo, string prodCode)
        {
            // The product code is put in by a plain text Replace of "{0}", so prodCode "000001"
            // gives a link ending in fundcode=000001.
            var urlInfo = new UrlNoticeInfo()
            {
                Url = "https://otc.example/UrlLogin?funcid=3&fundcode={0}".Replace("{0}", prodCode),
                Name = "顺时投投资交易模式安排及风险揭示",
                ShowMode = UrlShowMode.超链接,
                EnableCheck = true,
                CheckRemark = "我已阅读并同意上述协议"
            };

            var plugin = IoC.Get<IPlugin>("UrlNoticeViewModel");

            var param = new UrlNoticeParam()
            {
                Title = "顺时投运作中资产支持证券风险评估意见",
                UrlNoticeInfos = new List<UrlNoticeInfo>() { urlInfo },
                PreNotice = "根据《证券期货投资者适当性管理办法》及办理该业条的有关规定，你需要阅读下述《顺时投运作中资产支持证券基金风险评估意见》，履行相应的确认手续。如果你在阅读并确认协议内容后，仍保留为机构投资者，及其后的投资活动将被视为是你本人的真实意思表示，你将按照法律、法规、有关部门的管理规定、规范性文件以及本交易平台制定的交易规则自行承担相关的投资风险和损失 ",
                PostNotice = "关闭此页面后请在反馈框里输入您的姓名，并确认风险评估意见。",
                EmbeddedExplorer = true
            };

            plugin.UpdateParam(param);

            var ok = IoC.Get<WindowManager>().ShowDialog(plugin);
            if (!ok.HasValue || !ok.Value) return false;

            // The remark is built from urlInfo.Name, so it always matches the document shown in
            // the dialog.
            var remark = string.Format("已阅读《{0}》", urlInfo.Name);
            var reply = await Service.SignAgreement('9', remark, remark, prodtaNo, prodCode);

            if (reply.HasError)
            {
                MessageBox.Error(string.Format("协议签署失败：{0}，请重新申报！", reply.ErrorInfo), "申报失败");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the order for the current EntrustMode using the panel's selected product (OTCCode)
        /// and, for switches, the target product (SwitchOTCCode).
        /// </summary>
        public async Task ApplyEntrust()
        {
            // Starts with an empty reply so response is always assigned, even when EntrustMode
            // matches none of the cases.
            Reply<SecumEntrustResponse> response = new Reply<SecumEntrustResponse>();
            switch (this.EntrustMode)
            {
                case EntrustMode.Subscribe:
                    // Subscribe and Purchase send EntrustBalance; Redeem and the three switch
                    // modes send EntrustAmount.
                    response = await this.SecumSubcribe(this.OTCCode.ProdtaNo, this.OTCCode.ProdCode, this.EntrustBalance);
                    break;
                case EntrustMode.Purchase:
                    response = await this.SecumApply(this.OTCCode.ProdtaNo, this.OTCCode.ProdCode, this.EntrustBalance);
                    break;
                case EntrustMode.Redeem:
                    response = await this.SecumRedeem(this.OTCCode.ProdtaNo, this.OTCCode.ProdCode, this.EntrustAmount);
                    break;
                case EntrustMode.Transer:
                    // Transer passes only the target's ProdCode, while SuperTransfer and
                    // FastTransfer also pass the target's ProdtaNo.
                    response = await this.SecumExchangeAsync(this.OTCCode.ProdtaNo, this.OTCCode.ProdCode, this.SwitchOTCCode.ProdCode, this.EntrustAmount);
                    break;
                case EntrustMode.SuperTransfer:
                    response = await this.SecumSuperTransferAsync(this.OTCCode.ProdtaNo, this.OTCCode.ProdCode, this.SwitchOTCCode.ProdtaNo, this.SwitchOTCCode.ProdCode, this.EntrustAmount);
                    break;
                case EntrustMode.FastTransfer:
                    response = await this.SecumFastSuperTransferAsync(this.OTCCode.ProdtaNo, this.OTCCode.ProdCode, this.SwitchOTCCode.ProdtaNo, this.SwitchOTCCode.ProdCode, this.EntrustAmount);
                    break;
            }
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "申报失败");
            }
            else
            {
                // The confirmation message shows the AllotNo returned for the order.
                MessageBox.Success(string.Format("委托确认：您的委托编号为：{0}，熊猫交易将自动为您进行委托处理。", response.Response.AllotNo), "提示");
                // Subscribers to OTCEntrustedMessage are notified with Type '0' after each
                // successful order.
                var tempInfo = EventAggregator.GetEvent<PubSubEvent<OTCEntrustedMessage>>();
                var otcTempInfo = new OTCEntrustedMessage();
                otcTempInfo.Type = '0';
                tempInfo.Publish(otcTempInfo);
                // The panel is reset only on success, so a failed order keeps its inputs and the
                // user can submit it again.
                ResetPanel();
            }
        }
    }
}
