/*
 * Before a bond order goes out, these methods run an agreement and eligibility check and then send
 * the order, either whole or split into several smaller orders. ConstractSignResult returns false
 * when the order must stop, after it has shown a message or the user has declined; otherwise it
 * returns true. SendEntrust chooses between the buy-side and sell-side panel fields by entrustBS.
 * It then either sends one order through EntrustAsync or builds a SplitParameter and sends the
 * list of amounts it yields through EntrustMany.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Threading.Tasks;
using System.Linq;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using System.IO;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using System.Windows.Forms;
using Bribebex.PTrade.Stock.Advance.Views;


namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 抢单面板
    /// </summary>
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {
        /// <summary>
        /// The three stock codes listed below take the agreement path: an existing agreement is
        /// found, or one is signed in a dialog. Every other stock type takes the eligibility path,
        /// where flags from the confirm response can block the order or ask for the user's
        /// confirmation.
        /// </summary>
        private async Task<bool> ConstractSignResult(char entrustBS)
        {
            string agreementId = string.Empty;
            // Only entrustBS '1' is checked. Any other side, and CreditApp or QdsApp users, pass
            // at once without any query.
            if (entrustBS != '1' || GetCurrentUser().NodeType == NodeType.CreditApp || GetCurrentUser().NodeType == NodeType.QdsApp)
            { return true; }
            InputConfirmResponse inputConfirm = entrustBS == '1' ? buyConfirmResponse : sellConfirmResponse;
            if (new string[] { "EB", "XO", "XQ" }.Contains(inputConfirm.StockType))
            {
                //计划免签名场景
                if (!SettingService.Read<bool>("EnableEBSign"))
                { return true; }
                // ConstractFlag is compared with the integer 0 and with the characters '0' and
                // '1'; any of these skips signing.
                if (inputConfirm.ConstractFlag == 0 || inputConfirm.ConstractFlag == '0' || inputConfirm.ConstractFlag == '1')
                { return true; }
                // A null control string, or GetKeyFlagFromXML returning false for it, also lets
                // the order pass without signing.
                if (inputConfirm.ConstractctrlStr == null || !GetKeyFlagFromXML(inputConfirm.ConstractctrlStr))
                { return true; }
                var agreeModelResult = await ExteilgOfAgreementModelQry(inputConfirm.ExchangeType, inputConfirm.StockCode);
                if (agreeModelResult.HasError)
                {
                    Bribebex.WPF.Core.MessageBox.Error(string.Format("协议模板查询失败，{0}", agreeModelResult.ErrorInfo), "错误");
                    return false;
                }
                // An empty template list is treated as a failure, because the first template
                // supplies the model number, the page URL and the version used below.
                if (agreeModelResult.Result.Count == 0)
                {
                    Bribebex.WPF.Core.MessageBox.Error("查询该债券的协议模板为空，请联系管理员", "错误");
                    return false;
                }

                var modelResponse = agreeModelResult.Result[0];
                var agreeResult = await ExteilgOfAgreementQry(inputConfirm.ExchangeType, inputConfirm.StockCode, modelResponse.AgreeModelNo);
                if (agreeResult.HasError)
                {
                    Bribebex.WPF.Core.MessageBox.Error(string.Format("协议信息查询失败，{0}", agreeResult.ErrorInfo), "错误");
                    return false;
                }
                // If an agreement already exists for this template, the order passes without
                // showing the dialog.
                if (agreeResult.Result.Count > 0)
                {
                    agreementId = agreeResult.Result[0].AgreementId;
                    return true;
                }
                else
                {
                    //是否面签
                    var signPanel = IoC.Get<IPlugin>("UrlNoticeViewModel");
                    var param = new UrlNoticeParam()
                    {
                        Title = "协议联合签署--签署并确认协议条款内容已知晓，同意按照协议条款开展债券交易",
                        UrlNoticeInfos = new List<UrlNoticeInfo>() { new UrlNoticeInfo() { Url = modelResponse.HomePageUrl } },
                        PreNotice = "好的，我已阅读完毕并明白相应合同以及风险评估的内容和条款，并同意相关条款内容：",
                        PostNotice = "是的，我已阅读完毕并明白相应合同以及风险评估的内容，不同意相关条款内容，继续交易：",
                    };
                    signPanel.UpdateParam(param);
                    // ShowDialog may return false or null, and both count as refusal, so the order
                    // stops without signing.
                    var signResult = WindowManager.ShowDialog(signPanel);
                    if (signResult != true)
                    {
                        return false;
                    }
                    var agreeSignResult = await SignExteilgOfAgreement(inputConfirm.ExchangeType, inputConfirm.StockCode, modelResponse.AgreeModelNo, modelResponse.Version);
                    if (agreeSignResult.HasError)
                    {
                        Bribebex.WPF.Core.MessageBox.Error(string.Format("协议信息签署失败，{0}", agreeSignResult.ErrorInfo), "错误");
                        return false;
                    }
                    // The agreement is queried again after signing; only a non-empty result
                    // confirms the signature was recorded.
                    agreeResult = await ExteilgOfAgreementQry(inputConfirm.ExchangeType, inputConfirm.StockCode, modelResponse.AgreeModelNo);
                    if (agreeResult.HasError)
                    {
                        Bribebex.WPF.Core.MessageBox.Error(string.Format("协议信息查询失败，{0}", agreeResult.ErrorInfo), "错误");
                        return false;
                    }
                    if (agreeResult.Result.Count <= 0)
                    {
                        Bribebex.WPF.Core.MessageBox.Error("签署上报协议失败，请重试", "错误");
                        return false;
                    }
                    agreementId = agreeResult.Result[0].AgreementId;
                }
            }
            else
            {
                //计划签名场景
                if (IsProfessionalInvestor())
                { return true; }
                if (!SettingService.Read<bool>("EnableEBSign"))
                { return true; }

                // EnableFlag '0' and NeedVideoFlag '1' each block the order with an info message;
                // the video flag is checked only if the first check passes.
                if (inputConfirm.EnableFlag == '0')
                {
                    Bribebex.WPF.Core.MessageBox.Info("您不可参与该债券交易，因为您为机构客户，对该债券投资者适当性要求为散户投资者，下单将会失败。", "信息"); return false;
                }
                if (inputConfirm.NeedVideoFlag == '1')
                {
                    Bribebex.WPF.Core.MessageBox.Info("您不可参与该债券交易，因为您需进行面签确认，请通过营业部柜台或VIDEO面签完成后再交易。", "信息"); return false;
                }
                //增加风险等级，投资者类型，投资期限判断
                if (inputConfirm.EligRiskFlag == '0' || inputConfirm.EligInvestkindFlag == '0' || inputConfirm.EligTermFlag == '0')
                {
                    // The prompt text is read line by line from RightRule.txt, a relative path
                    // resolved against the working directory, using the system default encoding.
                    // Any read error is logged and stops the order.
                    StringBuilder message = new StringBuilder();

                    string line;

                    try
                    {
                        //创建一个 StreamReader 的实例来读取文件 
                        using (StreamReader sr = new StreamReader("RightRule.txt", Encoding.Default))
                        {
                            while ((line = sr.ReadLine()) != null)
                            {
                                message.AppendLine(line);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TORREBEX.WPF.Core.UcfContext.LogException(ex);
                        Bribebex.WPF.Core.MessageBox.Error(string.Format("协议签署异常：{0}，请联系相关管理员处理", ex.Message), "错误");
                        return false;
                    }
                    string displaymessage = message.ToString();
                    // If the file is empty, a built-in risk warning is shown instead.
                    if (string.IsNullOrEmpty(displaymessage))
                    {
                        displaymessage = "您参与交易尚不符合债券交易规则要求，若继续交易可能存在较大风险";
                    }

                    // The placeholder in the text is replaced with the Name of the first
                    // EligUrlDesc item whose Value is "0". If there is none, a default description
                    // is used.
                    var strUrlDesc = Global.SystemConfig["Common"]["EligUrlDesc"].Items.FirstOrDefault(x => x.Value == "0")?.Name;
                    if (Bribebex.WPF.Core.MessageBox.Confirm(string.Format("{0}\r\n\r\n是否确认并继续转让？", displaymessage.Replace("{链接描述符}", strUrlDesc ?? "风险匹配意见书")), "投资者参与限制提示") != Bribebex.WPF.Core.MessageBoxResult.Yes)
                    { return false; }
                    else
                    {
                        // The work is awaited, so the method returns only after both calls finish.
                        // The information record is written only when the journal call has no
                        // error, because it needs that call's InstrBatchNo. Errors from either
                        // call do not change the result, which stays true.
                        await Task.Run(async () =>
                        {
                            var jourResult = await AppropriateSecutradeJour(inputConfirm);
                            if (!jourResult.HasError)
                            {
                                await AppropriateImformationRecord(jourResult.Response.InstrBatchNo);
                            }
                        });
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the Reply from the send, or an error Reply without sending anything when the
        /// split would give too many orders.
        /// </summary>
        private async Task<Reply> SendEntrust(char entrustBS)
        {
            SplitTypeEnum splitType = entrustBS == '1' ? SplitTypeBuy : SplitTypeSell;
            string stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            string exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            string entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            // A null amount becomes 0 before it goes into the split parameters.
            int entrustAmount = (entrustBS == '1' ? EntrustAmountBuy : EntrustAmountSell) ?? 0;

            // With no split type and IsForceSplit false, the whole order is sent as one; otherwise
            // it is split even when splitType is None.
            if (splitType == SplitTypeEnum.None && !IsForceSplit)
            {
                return await EntrustAsync(entrustBS);
            }

            var splitParam = new SplitParameter()
            {
                SplitType = splitType,
                SplitMode = SplitModeEnum.SecuSplit,
                StockType = stockType,
                ExchangeType = exchangeType,
                EntrustProp = entrustProp,
                EntrustAmount = entrustAmount,
                IsSplitCountLimt = true,
                NodeType = GetCurrentUser().NodeType
            };
            // Splits by balance also need the order balance, with null taken as 0, and a split
            // price taken from the current entrust price.
            if (TradeHelper.IsBalanceSplit(splitType))
            {
                splitParam.EntrustBalance = (entrustBS == '1' ? EntrustBalanceBuy : EntrustBalanceSell) ?? 0d;
                string stockCode = entrustBS == '1' ? StockCodeBuy : StockCodeSell;
                double entrustPrice = GetEntrustPrice(entrustBS, stockType, entrustProp, exchangeType);
                splitParam.SplitPrice = TradeHelper.GetSplitPrice(stockCode, exchangeType, entrustPrice, entrustProp, entrustBS);
            }

            // The number of orders is checked against the MaxSplitCount setting before anything is
            // sent. For example, a limit of 10 and 12 amounts gives the error reply. A list of
            // exactly 10 goes through EntrustMany.
            List<int> amountList = TradeHelper.GetSplitAmountList(splitParam);
            int maxSplitCount = SettingService.Read<int>("MaxSplitCount");
            if (amountList.Count > maxSplitCount)
            {
                var reply = new Reply();
                reply.SetError("拆单笔数超过最大限制");
                return reply;
            }
            return await EntrustMany(amountList, entrustBS);
        }
    }
}
