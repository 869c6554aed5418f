/*
 * Runs the checks that must pass before a fund order goes ahead, each returning false after an
 * error box or a declined dialog so the caller can stop. CheckIsCanTrade drives them in order:
 * account lookup, client-right setup, risk and agreement confirmation, then the tradability query,
 * stopping at the first failure. The _IsNewClient field is shared with IsExistsCapacNo, so it must
 * be reset before the account step runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 场外基金交易
    /// </summary>
    public partial class OTCEntrustPanelViewModel : Plugin, IEntrustPanel
    {
        /// <summary>
        /// Later steps run only if earlier ones returned true, so a failed account step never
        /// reaches the rights or agreement calls.
        /// </summary>
        private async Task<bool> CheckIsCanTrade(string prodtaNo, string prodCode, string prodcodeCtrlstr, char prodType)
        {
            // Reset on every call; IsExistsCapacNo clears it only when it opens an account, so a
            // previous check's value never carries into this one.
            _IsNewClient = true;
            var clientReply = await IsExistsCapacNo(prodtaNo);
            if (!clientReply)
            {
                return false;
            }

            if (_IsNewClient)
            {
                // Runs only when an existing account was found, because opening an account in
                // IsExistsCapacNo clears the flag.
                var needWait = await Service.CheckAndAddClientRight(true);
                if (needWait.HasError)
                {
                    MessageBox.Error(string.Format("用户权益开通预计需要10秒左右，请稍后尝试加载数据。错误信息：[{0}]", needWait.ErrorInfo), "错误");
                    return false;
                }
            }

            var eligReply = await CheckRiskAuth(prodtaNo, prodCode, prodcodeCtrlstr, prodType);
            if (!eligReply)
            {
                return false;
            }

            var tradeReply = await QueryCanTrane(prodtaNo, prodCode);
            if (!tradeReply)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when an account already exists or one was opened successfully, and false
        /// only on a query or open error.
        /// </summary>
        private async Task<bool> IsExistsCapacNo(string prodtaNo)
        {
            var reply = await QuerySecumAcct(prodtaNo);
            if (reply.HasError)
            {
                MessageBox.Error(string.Format("查询资金账号信息出错：[{0}]", reply.ErrorInfo), "错误");
                return false;
            }
            // An empty result means no account, so one is opened; a non-empty list goes straight
            // to true.
            if (reply.Result.Count <= 0)
            {
                var secumReply = await Service.OpenAcct(prodtaNo);
                if (secumReply.HasError)
                {
                    MessageBox.Error(string.Format("开立资金账号出错：[{0}]", secumReply.ErrorInfo), "错误");
                    return false;
                }

                _IsNewClient = false;
                // Waits five seconds after opening before the later checks run, adding that time
                // to the whole check.
                await Task.Delay(5000);
            }

            return true;
        }

        private async Task<bool> CheckRiskAuth(string prodtaNo, string prodCode, string prodcodeCtrlstr, char prodType)
        {
            // Indexes 9 and 44 are read below, so a shorter string would throw; it is rejected
            // with an error instead.
            if (prodcodeCtrlstr.Length < 45)
            {
                MessageBox.Error("产品代码控制码错误", "错误");
                return false;
            }

            #region 查询签约协议

            var reply = await QryOfEcontractAsync(prodCode, prodtaNo, prodType);
            if (reply.HasError)
            {
                MessageBox.Error(string.Format("查询签约协议出现错误：[{0}]", reply.ErrorInfo), "错误");
                return false;
            }

            // When no signed contract comes back, the confirmation below signs a new one instead
            // of recording a confirmation.
            var needNewProtocol = reply.Result.Count == 0;

            #endregion 查询签约协议

            #region 协议确认页
            var isNew = false;
            var urlNotices = new List<UrlNoticeInfo>();
            // Example: index 9 set to '1' and index 44 set to '0' gives three notices; both '1'
            // gives four; neither gives none, so no dialog appears and nothing is signed.
            if (prodcodeCtrlstr[9] == '1')
            {
                urlNotices.Add(new UrlNoticeInfo { Url = _OfWadUrl.Replace("{J_PRODCODE}", prodCode), Name = "基金风险揭示书", ShowMode = UrlShowMode.URL, EnableCheck = true, CheckRemark = "已经阅读（必选）" });
                urlNotices.Add(new UrlNoticeInfo { Url = _OfQdUrlurl.Replace("{J_PRODCODE}", prodCode), Name = "基金参与条件", ShowMode = UrlShowMode.URL, EnableCheck = true, CheckRemark = "已经阅读（必选）" });
                urlNotices.Add(new UrlNoticeInfo { Url = _OfCjUrl.Replace("{J_PRODCODE}", prodCode), Name = "基金参与流程", ShowMode = UrlShowMode.URL, EnableCheck = true, CheckRemark = "已经阅读（必选）" });
            }
            if (prodcodeCtrlstr[44] == '1')
            {
                urlNotices.Add(new UrlNoticeInfo { Url = _OfLcUrl.Replace("{J_PRODCODE}", prodCode), Name = "投资理财服务协议", ShowMode = UrlShowMode.URL, EnableCheck = true, CheckRemark = "已经阅读（必选）" });
            }

            if (urlNotices.Count > 0)
            {
                var ultNotice = IoC.Get<IPlugin>("UrlNoticeViewModel");
                var param = new UrlNoticeParam
                {
                    Title = "场外基金交易",
                    UrlNoticeInfos = urlNotices,
                    PreNotice = "　　请仔细阅读上述协议，详细了解投资基金的特点和风险。确认你的投资属于你的风险可承担的范围，充分理解并接受投资该基金的风险。\r\n◆基金网页所列示的基金产品信息仅作为投资者了解基金产品之用，不构成也不应当被理解为任何形式的投资建议，不构成要约、承诺或要约邀请，不构成任何具有法律约束力的权利义务关系。\r\n◆本行销售基金不存在暗箱操作、幕后交易、利益输送等问题。如有，均与本行无任何利害关系；请您选择本行代销的基金时，提高警惕，慎重选择。",
                    PostNotice = "请确认：\r\n　　（1）了解自己的投资目的和期限；掌握有关基金的简单知识，了解基金投资的“买者自负”原则，知晓基金合同的主要条款，明确基金投资中的权利义务，了解该基金的特性。　　\r\n　　（2）能够通过本行相关渠道了解所投资基金产品的产品信息、风险收益特征以及与自身风险承担能力的匹配性；　　\r\n　　（3）能够在无需本行的相关买卖告知及咨询帮助情况下，自行作出投资决定并承担投资后果；　\r\n　　（4）能够承担基金投资中的风险，并做好投资后的跟踪管理及受托人信息已及时了解。",
                    EmbeddedExplorer = true
                };
                ultNotice.UpdateParam(param);
                var showResult = WindowManager.ShowDialog(ultNotice);
                // ShowDialog returns a nullable bool, so both false and null count as the user
                // declining.
                if (showResult != true)
                {
                    return false;
                }

                if (needNewProtocol)
                {
                    var qfReply = await SignOfEcontractAsync(prodCode, prodtaNo);
                    if (qfReply.HasError)
                    {
                        MessageBox.Error(string.Format("获取基金交易协议出现错误：[{0}]", qfReply.ErrorInfo), "错误");
                        return false;
                    }

                    isNew = true;
                }
                else
                {
                    // The existing contract is kept, and a confirmation note carrying the current
                    // time and product code is recorded.
                    var crReply = await Service.SignAgreement('9', string.Format("您于{0}对基金{1}的协议确认", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), prodCode), "场外基金交易", prodtaNo, prodCode);
                    if (crReply.HasError)
                    {
                        MessageBox.Error(string.Format("获取基金交易协议出现错误：[{0}]", crReply.ErrorInfo), "错误");
                        return false;
                    }
                }
            }

            // isNew is set only after a new contract was signed, so this pause follows signing
            // alone.
            if (isNew)
            {
                await Task.Delay(5000);
            }
            #endregion 协议确认页

            return true;
        }
    }
}
