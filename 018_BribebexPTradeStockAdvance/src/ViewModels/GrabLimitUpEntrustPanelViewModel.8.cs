using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using TORREBEX.Log;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// PC端涨停板抢单界面
    /// </summary>
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
        /// <summary>
        /// Returns true when the order may be sent. Each user-facing failure shows its own message
        /// box and returns false, so callers must not show another error.
        /// </summary>
        private async Task<bool> ConfirmBeforeEntrust(char entrustBS)
        {
            #region 自动投顾签订

            // Users on the HS and GuoTai node types skip every pre-order confirmation, as do all
            // sell orders.
            if (entrustBS == InputConfirm.ENTRUST_BS_BUY
                && this.User.NodeType != Bribebex.PBOXFAST.Infrastructure.NodeType.HS
                && this.User.NodeType != Bribebex.PBOXFAST.Infrastructure.NodeType.GuoTai)
            {
                // Reached only for buy orders, so this always picks the buy-side input; the sell
                // branch of the ternary never applies here.
                var inputConfirm = entrustBS == InputConfirm.ENTRUST_BS_BUY
                    ? this.BuyInputConfirm
                    : this.SellInputConfirm;
                if (new List<string> { StockType.HKEnableRegiste, StockType.HK }.Contains(inputConfirm.StockType))
                {
                    if (!SettingService.Read<bool>(SettingKey.CheckConstractCode))
                    {
                        return true;
                    }
                    // A contract flag of numeric zero, the character '0' or the character '1'
                    // means no advisory signing is needed. Both the numeric and the character zero
                    // are checked.
                    if (inputConfirm.ConstractFlag == 0 || inputConfirm.ConstractFlag == '0' || inputConfirm.ConstractFlag == '1')
                    {
                        return true;
                    }
                    if (inputConfirm.ConstractctrlStr == null)
                    {
                        return true;
                    }
                    // The advisory agreement is required only when the contract control string
                    // passes checkConstract; any other value lets the order go ahead unsigned.
                    if (!this.checkConstract(inputConfirm.ConstractctrlStr))
                    {
                        return true;
                    }
                    var rep = await this.QryAgreeModelInfo(inputConfirm.ExchangeType, inputConfirm.StockCode);
                    if (rep.HasError)
                    {
                        MessageBox.Error(string.Format("自动投顾签订, {0}", rep.ErrorInfo), "提示");
                        return false;
                    }
                    if (rep.Result.Count == 0)
                    {
                        MessageBox.Error("此标的股票投顾模型编码为空,请先维护自动投顾参数。", "提示");
                        return false;
                    }
                    // Only the first advisory model returned is used. Its number drives both the
                    // signing-status lookup and the signing call.
                    var agreeModelInfo = rep.Result[0];
                    //要先查是否有签订过协议
                    var rep2 = await this.QryAgreementSignStatus(inputConfirm.ExchangeType, inputConfirm.StockCode, agreeModelInfo.AgreeModelNo);
                    if (rep2.HasError)
                    {
                        MessageBox.Error(string.Format("获取自动投顾签订状态失败，{0}", rep2.ErrorInfo), "提示");
                        return false;
                    }
                    // Any existing signing record for this model number counts as signed, so the
                    // agreement dialog is shown only when none exists.
                    if (rep2.Result.Count > 0)
                    {
                        return true;
                    }


                    var browser = IoC.Get<IPlugin>(InnerPluginId.PBrowserSimple);
                    var url = new UrlNoticeParam
                    {
                        Title = "自动投顾说明书",
                        UrlNoticeInfos = new List<UrlNoticeInfo> { new UrlNoticeInfo() { Url = agreeModelInfo.HomePageUrl } },
                        PreNotice = "您已阅读并理解《自动投顾说明书》，愿意承担一切投资风险，且申请签约。用户已知悉，如开通，将按照《自动投顾说明书》约定的投资目标、风险水平、收益特点和投资策略进行投资管理。",
                        PostNotice = "点击确定，您已签约《自动投顾服务协议》"
                    };
                    browser.UpdateParam(url);
                    // Only an explicit true result goes on to signing; both false and null (dialog
                    // closed) cancel the order.
                    var confirm = this.WindowManager.ShowDialog(browser);
                    if (confirm != true)
                    {
                        return false;
                    }
                    //签订
                    var rep1 = await this.AgreementSign(inputConfirm.ExchangeType, inputConfirm.StockCode, agreeModelInfo.AgreeModelNo);
                    if (rep1.HasError)
                    {
                        MessageBox.Error(string.Format("自动投顾签订失败, {0}", rep1.ErrorInfo), "提示");
                        return false;
                    }

                    //要签订后再查是否有协议
                    var rep3 = await this.QryAgreementSignStatus(inputConfirm.ExchangeType, inputConfirm.StockCode, agreeModelInfo.AgreeModelNo);
                    if (rep3.HasError)
                    {
                        MessageBox.Error(string.Format("获取自动投顾签订状态失败，{0}", rep3.ErrorInfo), "提示");
                        return false;
                    }
                    if (rep3.Result.Count <= 0)
                    {
                        MessageBox.Error("请在协议文件中选择自动投顾服务协议。", "提示");
                        return false;
                    }
                }
                else
                {
                    // If cross-border trading is already opened for this user, the risk notice is
                    // skipped entirely.
                    if (this.HkTrans())
                    {
                        return true;
                    }
                    if (!SettingService.Read<bool>(SettingKey.ShowHkRisk))
                    {
                        return true;
                    }
                    if (inputConfirm.EnableFlag == '0')
                    {
                        MessageBox.Info("投资者不允许投资该股票", "提示");
                        return false;
                    }
                    if (inputConfirm.NeedVideoFlag == '1')
                    {
                        MessageBox.Info("本功能暂不支持该标的操作", "提示");
                        return false;
                    }
                    // The notice is needed only when at least one of the risk, investment-kind or
                    // term eligibility flags is '0'. When all three differ from '0', the user is
                    // already eligible.
                    if (inputConfirm.EligRiskFlag != '0' &&
                        inputConfirm.EligInvestkindFlag != '0' &&
                        inputConfirm.EligTermFlag != '0'
                        )
                    {
                        return true;
                    }
                    var sb = new StringBuilder();
                    try
                    {
                        // Encoding.Default is the system ANSI code page, so the risk file must be
                        // saved in that encoding to show correctly. A missing or unreadable file
                        // blocks the order instead of skipping the notice.
                        using (var sr = new StreamReader("./Config/HkRisks.txt", Encoding.Default))
                        {
                            String line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                sb.AppendLine(line);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TORREBEX.WPF.Core.UcfContext.LogException(ex);
                        MessageBox.Error(string.Format("风险说明文件加载失败：{0}", ex.Message), "提示");
                        return false;
                    }
                    var riskStr = sb.ToString();
                    if (string.IsNullOrEmpty(riskStr))
                    {
                        riskStr = "<p>无风险说明</p>";
                    }
                    // This maps the eligibility risk flag to a display name through the
                    // "hkrisklevel" items of the common config. It yields null when no item
                    // matches, and the generic "风险级别" text is then substituted.
                    var risks = this.Global.SystemConfig[EnumHelper.GetEnumDescription(SystemCategoryEnum.commoncfg)]["hkrisklevel"].Items.FirstOrDefault(s => s.Value == inputConfirm.EligRiskFlag.ToString())?.Name;

                    // Only a Yes answer continues; No or closing the box aborts the order.
                    if (MessageBox.Confirm(string.Format("请阅读:\r\n\r\n 港股通（沪）标的证券互联网交易风险揭示书\r\n {0}\r\n是否确认交易？", riskStr.Replace("__EligRiskFlag__", risks ?? "风险级别")), "港股通开启风险提示") != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                    // The opening call runs on a worker thread so the UI thread is not blocked.
                    // Its result is not checked before the order is allowed.
                    await Task.Run(() => this.HkTransAdd());
                }
            }
            #endregion

            return true;
        }

        /// <summary>
        /// 下单
        /// </summary>
		/// <returns></returns>
        private async Task<Reply> DoSplitEntrust(char entrustBS)
        {
            var splitType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.SplitTypeBuy : this.SplitTypeSell;
            var stockType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockTypeBuy : this.StockTypeSell;
            var exchangeType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var entrustProp = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustPropBuy : this.EntrustPropSell;
            // A null amount becomes 0, which is passed through to the split helper and the order
            // request unchanged.
            var entrustAmount = (entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustAmountBuy : this.EntrustAmountSell) ?? 0;

            // A single order is sent only when splitting is off and no basket is initialized. An
            // initialized basket forces the split path even with NotSplit.
            if (splitType == SplitTypeEnum.NoSplit && !this.IsBasketInitialized)
            {
                return await this.DoEntrust(entrustBS);
            }

            // Splits the total amount evenly according to split type, stock type, exchange, order
            // property and node type. Each list entry becomes one order.
            var amountList = TradeHelper.GetSplitAmountList(splitType, SplitModeEnum.Even, stockType, exchangeType, entrustProp, entrustAmount, true, this.User.NodeType);
            var maxCount = SettingService.Read<int>(SettingKey.MaxAmountListCount);
            // The batch cap comes from settings and is checked before anything is sent, so an
            // oversized split sends no orders at all.
            if (amountList.Count > maxCount)
            {
                var reply = new Reply();
                reply.SetError("大智慧版涨停板抢单组件单次最多可发起50笔委托");
                return reply;
            }
            return await this.DoBatchEntrust(amountList, entrustBS);
        }


        /// <summary>
        /// 单笔下单
        /// </summary>
        /// <returns></returns>
        internal async Task<Reply> DoEntrust(char entrustBS)
        {
            var stockType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockTypeBuy : this.StockTypeSell;
            var entrustProp = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustPropBuy : this.EntrustPropSell;
            var exchangeType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var stockCode = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockCodeBuy : this.StockCodeSell;
            var entrustAmount = (entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustAmountBuy : this.EntrustAmountSell) ?? 0;
            // Despite its name, the entrust type is computed for either direction; only margin
            // requests carry it.
            var entrustType = this.GetBuyEntrustType(stockCode, exchangeType, entrustBS);
            // The price is derived from side, stock type, order property and exchange, not read
            // from an input field.
            double entrustPriceFloat = this.GetEntrustPrice(entrustBS, stockType, entrustProp, exchangeType);

            // Margin accounts go through the credit user and margin API, cash accounts through the
            // securities user. The two request types differ in entrust type, asset property and
            // registration flag.
            if (this.UseCredit)
            {
                var request = new MarginEntrustRequest(this.CreUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustAmount = entrustAmount,
                    EntrustPrice = entrustPriceFloat,
                    EntrustBs = entrustBS,
                    EntrustProp = entrustProp,
                    EntrustType = entrustType
                };
                request.AssetProp = this.CreUser.AssetProp;
                // The registration confirm flag is sent as the character '1' or '0' from the
                // setting, read again for every request.
                request.RegisteSureFlag = SettingService.Read<bool>("RegisteSureFlag") ? '1' : '0';
                #region 交易活动统计
                // Tags the order with the menu it came from for trading-activity statistics.
                request.PtEntrustSrc = this.TradeMenuId;
                #endregion
                return await this.CreUser.Api.MarginEntrust(request);
            }
            else
            {
                var request = new EntrustRequest(this.SecuUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = entrustPriceFloat,
                    EntrustAmount = entrustAmount,
                    EntrustBs = entrustBS,
                    EntrustProp = entrustProp
                };
                #region 交易活动统计
                request.PtEntrustSrc = this.TradeMenuId;
                #endregion
                return await this.SecuUser.Api.Entrust(request);
            }
        }

        /// <summary>
        /// 批量委托
        /// </summary>
        /// <param name="amountList"></param>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        internal async Task<Reply> DoBatchEntrust(List<int> amountList, char entrustBS)
        {
            var stockType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockTypeBuy : this.StockTypeSell;
            var exchangeType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var stockCode = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockCodeBuy : this.StockCodeSell;
            // Price, type and other shared fields are computed once, so every batch order uses the
            // same price even if quotes move while the batch is sent.
            var entrustType = this.GetBuyEntrustType(stockCode, exchangeType, entrustBS);
            var entrustProp = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustPropBuy : this.EntrustPropSell;
            double entrustPrice = this.GetEntrustPrice(entrustBS, stockType, entrustProp, exchangeType);
            if (this.UseCredit)
            {
                // The factory builds one margin request per split amount, changing only the
                // quantity.
                Func<int, MarginEntrustRequest> func = (i) =>
                {
                    var request = new MarginEntrustRequest(this.CreUser)
                    {
                        ExchangeType = exchangeType,
                        StockCode = stockCode,
                        EntrustAmount = i,
                        EntrustPrice = entrustPrice,
                        EntrustBs = entrustBS,
                        EntrustProp = entrustProp,
                        EntrustType = entrustType
                    };
                    request.AssetProp = this.CreUser.AssetProp;
                    request.RegisteSureFlag = SettingService.Read<bool>("RegisteSureFlag") ? '1' : '0';
                    #region 交易活动统计
                    request.PtEntrustSrc = this.TradeMenuId;
                    #endregion
                    return request;
                };

                return await this.DoMarginBatchEntrust(amountList, func);
            }
            else
            {
                // Cash-account counterpart of the factory above; it carries no entrust type, asset
                // property or registration flag.
                Func<int, EntrustRequest> func = (i) =>
                {
                    var request = new EntrustRequest(this.SecuUser)
                    {
                        ExchangeType = exchangeType,
                        EntrustBs = entrustBS,
                        StockCode = stockCode,
                        EntrustPrice = entrustPrice,
                        EntrustAmount = i,
                        EntrustProp = entrustProp,
                    };
                    #region 交易活动统计
                    request.PtEntrustSrc = this.TradeMenuId;
                    #endregion
                    return request;
                };
                return await this.DoEntrustBatchEntrust(amountList, func);
            }
        }
    }
}
