/*
 * Runs the off-exchange fund workflows for the current securities user: opening an account,
 * granting client right "E", signing financial agreements and keeping the share list fresh.
 * OpenAcct runs its checks in a fixed order: client profile, risk level, a blacklist lookup over
 * configured HTTP endpoints, then the agreement dialog and signing, then CheckAndAddClientRight.
 * Only after all of these does it open the account and call SignAgreement. Each step yields a
 * Reply, and the first error or refusal ends the chain and is handed back to the caller. The
 * constructor reads the user and configuration from IoC and starts a one-minute timer that reloads
 * ShareInfos and publishes OTCShareRefreshMessage.
 */
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// 场外基金服务
    /// </summary>
    public class OTCFundService : BindableBase
    {
        #region Constants

        /// <summary>
        /// Message carried by the 999 Reply that SignAgreement returns when confirmFunc answers
        /// false, so callers can tell a refused confirmation apart from other failures.
        /// </summary>
        public const string CONFIRM_FUNC_REFUSE = "确认函数拒绝！";

        #endregion


        #region Fields

        /// <summary>
        /// Children of the SubJudge config item. Each entry that has both baseurl and appkey
        /// attributes is a blacklist endpoint, and OpenAcct tries them in list order.
        /// </summary>
        private List<ConfigItem> m_ConfigItems = new List<ConfigItem>();

        /// <summary>
        /// Captured once at construction, and its SysnodeId, request context and own Api serve
        /// every call. If the global user object is later replaced, this instance keeps the old
        /// one.
        /// </summary>
        private SecuUser SecuUser;

        #endregion


        #region Properties

        public static OTCFundService Instance => Singleton<OTCFundService>.Instance;

        /// <summary>
        /// Resolved from IoC on each read rather than cached.
        /// </summary>
        public IEventAggregator EventAggregator => IoC.Get<IEventAggregator>();


        /// <summary>
        /// Built in the constructor with the user's SysnodeId; calls made through SecuUser.Api go
        /// to the user's own API instead of this one.
        /// </summary>
        public IOTCApi Api { get { return GetValue(() => Api); } set { SetValue(() => Api, value); } }

        /// <summary>
        /// 产品信息列表
        /// </summary>
        public ObservableCollection<SecumProCodeQryResponse> ProCodeInfos { get { return GetValue(() => ProCodeInfos); } set { SetValue(() => ProCodeInfos, value); } }

        /// <summary>
        /// 份额信息列表
        /// </summary>
        public ObservableCollection<SecumShareQryResponse> ShareInfos { get { return GetValue(() => ShareInfos); } set { SetValue(() => ShareInfos, value); } }

        /// <summary>
        /// 当前产品信息集
        /// </summary>
        public ObservableCollection<ExtProdProdArgQryResponse> ProdArgInfos { get { return GetValue(() => ProdArgInfos); } set { SetValue(() => ProdArgInfos, value); } }

        /// <summary>
        /// 当前份额信息
        /// </summary>
        public ObservableCollection<SecumProCodeQryResponse> CurrRelaInfos { get { return GetValue(() => CurrRelaInfos); } set { SetValue(() => CurrRelaInfos, value); } }

        #endregion


        #region Constructors

        /// <summary>
        /// SecuUser must be set before the Api is built from its SysnodeId, and the collections are
        /// created before the timer starts so bindings see non-null lists from the start.
        /// </summary>
        public OTCFundService()
        {
            SecuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;

            this.Api = new OTCApi() { SysNodeId = SecuUser.SysnodeId };

            this.ProCodeInfos = new ObservableCollection<SecumProCodeQryResponse>();
            this.ProdArgInfos = new ObservableCollection<ExtProdProdArgQryResponse>();
            this.ShareInfos = new ObservableCollection<SecumShareQryResponse>();
            this.CurrRelaInfos = new ObservableCollection<SecumProCodeQryResponse>();

            //查询认购书配置
            ConfigItem subJudge = ((Global)IoC.Get<IGlobal>()).SystemConfig.GetItem(TradeRule.Config.SubJudge.SubJudge.CODE);
            // If this list is empty, OpenAcct skips the blacklist check entirely.
            m_ConfigItems = subJudge.Items;

            // Started last, after the Api exists, because every tick calls RefreshShareInfos
            // through it.
            this.SetShareTimer();
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// 开场外账户
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> OpenAcct(string prodtaNo)
        {
            //客户拓展信息查询
            var temp = await this.Api.QueryClientAll(new ClientAllQryRequest(SecuUser));
            // A failed profile query stops here, and an OrganProp of '0' is rejected with -1
            // before any further remote call.
            if (temp.HasError) return temp;
            else if (temp.Response.OrganProp == '0') return new Reply(-1, "个人账户，禁止销售此产品！");

            //账户风险等级适配品牌信息查询
            var brand = await this.SecuUser.Api.QueryAppropriateEnjoy(new AppropriateEnjoyQryRequest(this.SecuUser));
            // Rejected only when MinRiskLevel is '1' and CorpRiskLevel is 1 together; for example,
            // '1' with a CorpRiskLevel of 2 continues.
            if (brand.HasError) return brand;
            else if (brand.Response.MinRiskLevel == '1' && temp.Response.CorpRiskLevel == 1) return new Reply(-1, "客户自评等级为“保守型”的产品不适合投资此产品！");

            //黑名单校验
            if (m_ConfigItems.Count > 0)
            {
                // Tri-state. Null means no endpoint gave a usable answer, and that fails the whole
                // operation rather than counting as not blacklisted.
                bool? isBlackList = null;
                // Keeps only the message of the last failing endpoint; earlier errors are
                // overwritten.
                string errorInfo = string.Empty;
                foreach (var item in m_ConfigItems)
                {
                    string baseUrl = item.GetAttribute("baseurl");
                    string appKey = item.GetAttribute("appkey");
                    // Entries missing either attribute are skipped without recording any
                    // errorInfo.
                    if (string.IsNullOrEmpty(baseUrl) || string.IsNullOrEmpty(appKey)) continue;
                    try
                    {
                        // The appkey is appended as the final path segment after the base URL and
                        // the fixed check path.
                        HttpMethod http = new HttpMethod() { Url = string.Format(@"{0}/risk-api-v2/api/blacklist/check/v1/{1}", baseUrl, appKey) };
                        http.AddParam("discont_item", "4");
                        http.AddParam("id_no", temp.Response.IdNo);
                        http.AddParam("id_name", SecuUser.ClientName);
                        http.AddParam("service_code", "FUND");

                        // A failing post, unparsable JSON or a null Result throws here, lands in
                        // the catch below and moves on to the next endpoint.
                        var res = JsonConvert.DeserializeObject<HttpResponse<BlackListCheckResponse>>(http.Post());
                        if (res.Code == 0)
                        {
                            // The first endpoint answering Code 0 decides the outcome: its
                            // InBlackList goes through CastTo<bool> with false as the fallback
                            // argument, and the loop stops.
                            isBlackList = res.Result.InBlackList.CastTo<bool>(false);
                            break;
                        }
                        else
                        {
                            errorInfo = res.Message;
                            continue;
                        }
                    }
                    catch (Exception e) { errorInfo = e.Message; continue; }
                }

                // Reached when no endpoint was usable. The last endpoint error is reported, or a
                // no-response message if every entry was skipped for missing attributes.
                if (!isBlackList.HasValue)
                {
                    string msg = string.IsNullOrEmpty(errorInfo) ? "黑名单客户校验失败:风控服务无响应！" : string.Format(@"黑名单客户校验失败:{0}", errorInfo);
                    return new Reply(-1, msg);
                }
                if (isBlackList == true) return new Reply(-1, "客户为风控平台认定的黑名单客户，禁止产品销售！");
            }

            //签署产品协议
            //获取产品需签署的协议
            var proAgrees = await this.SecuUser.Api.QueryAgreementInfo(new AgreementInfoQryRequest(this.SecuUser) { FileSignFlag = '1' });
            // Requested with FileSignFlag '1'; an empty result skips both the dialog and the
            // signing call.
            if (proAgrees.HasError) return proAgrees;
            else if (proAgrees.Result.Count > 0)
            {
                //完成认购协议签署
                IPlugin display = IoC.Get<IPlugin>("AgreementCheckViewModel");
                // The plugin receives the agreement list and then false before the dialog opens.
                // Any dialog result other than true, including null, returns 999 as a user cancel.
                display.UpdateParam(proAgrees.Result);
                display.UpdateParam(false);
                bool? result = IoC.Get<WindowManager>().ShowDialog(display);
                if (result != true) return new Reply(999, "用户取消操作！");
                // Signs exactly the agreements that were shown, tagged with the app version and a
                // remark naming prodtaNo.
                var agreeSign = await this.SecuUser.Api.SignAgreementInfo(new AgreementInfoSignRequest(this.SecuUser)
                {
                    TerminalVersion = AppEnvironment.AppVersion,
                    AgreementInfos = proAgrees.Result,
                    Remark = string.Format("开{0}账户", prodtaNo)
                });
                if (agreeSign.HasError) return agreeSign;
            }

            //校验并增加账户客户权限
            var right = await this.CheckAndAddClientRight(showNotice: false);
            if (right.HasError) return right;

            //开场外业务账户
            var openReply = await this.Api.OpenSecumAcct(new SecumAcctOpenRequest(this.SecuUser) { ProdtaNo = prodtaNo });
            // The financial agreement is signed only after a successful open, and its Reply is
            // discarded. A signing failure is logged inside SignAgreement, but openReply is still
            // returned.
            if (!openReply.HasError)
            {
                //签署金融协议
                string remark = string.Format("开{0}账户", prodtaNo);
                await this.SignAgreement('o', remark, "OTCFundService-OpenAcct", prodtaNo);
            }
            return openReply;
        }

        /// <summary>
        /// 检查并增加账户客户权限
        /// </summary>
        public async Task<Reply> CheckAndAddClientRight(bool showNotice = true)
        {
            //检查账户客户权限
            var rightC = await this.SecuUser.Api.QueryClientRight(new ClientRightQryRequest(this.SecuUser));
            // Logged under the OpenAcct location whichever caller reached this method.
            if (rightC.HasError)
            {
                UcfContext.LogError(string.Format("账户客户权限查询失败:{0}", rightC.ErrorInfo), "OTCFundService-OpenAcct");
                return rightC;
            }

            // If "E" is already present, an empty success Reply comes back with no dialog and no
            // add call.
            if (rightC.Response.ClientRights.Contains("E")) return new Reply();

            //增加账户客户权限
            var result = await this.AddClientRight(showNotice);
            if (result.HasError)
            {
                UcfContext.LogError(string.Format("账户客户权限设置失败:{0}", result.ErrorInfo), "OTCFundService-OpenAcct");
            }
            return result;
        }

        /// <summary>
        /// 增加账户客户权限
        /// </summary>
        public async Task<Reply> AddClientRight(bool showNotice = true)
        {
            // When the notice is shown, the dialog must return true to continue; otherwise a 999
            // cancel Reply is returned and no right is added.
            if (showNotice)
            {
                //风险警示
                UrlNoticeInfo info = new UrlNoticeInfo()
                {
                    Url = "https://static.fundnotice.example/notify/private/elect/privateelectJJNTS.html",
                    Name = "风险警示",
                    ShowMode = UrlShowMode.Temporary,
                    EnableCheck = true,
                    CheckRemark = "《风险警示函》"
                };
                IPlugin margin = IoC.Get<IPlugin>("UrlNoticeViewModel");
                margin.UpdateParam(new UrlNoticeParam()
                {
                    Title = "致投资者的一封信",
                    UrlNoticeInfos = new List<UrlNoticeInfo>() { info },
                    PreNotice = "尊敬的投资者，请仔细阅读如下风险警示！",
                    PostNotice = @"本人已充分了解并清楚知晓上述相关风险，并自愿承担上述风险要求操作股指期货、金融期货、商品期货、股票期权、融资融券、使用两融和期权授权账户的客户选择 " +
"[查看清算单后_交易次日底前] 提供产品报价、交易及查看资金流水和交易流水。我本人承诺已查看了权益提示书，并确认知悉上述风险，已采取了一切应当采取的必要措施和行动,接受相关风" +
"险及其可能的后果。",
                    EmbeddedExplorer = true
                });
                bool? result = IoC.Get<WindowManager>().ShowDialog(margin);
                if (result != true) return new Reply(999, "用户取消操作！");
            }

            //增加账户客户权限
            var temp = await this.SecuUser.Api.AddClientRight(new ClientRightAddRequest(this.SecuUser)
            {
                //权限类型：;保留字段;E-外部产品销售权限
                ClientRights = "E"
            });
            // Agreement type 'e' is signed only after the right was added. Its result is not
            // checked, and temp is returned either way.
            if (!temp.HasError)
            {
                string remark = "增加账户客户权限";
                await this.SignAgreement('e', remark, "OTCFundService-AddClientRight");
            }
            return temp;
        }

        /// <summary>
        /// 签署金融协议
        /// </summary>
        /// <param name="prodCode">产品代码(传空值时默认为金融产品签署)</param>
        /// <param name="prodtaNo">产品交易编码</param>             
        public async Task<Reply> SignAgreement(char agreeType, string remark, string logLocation, string prodtaNo = "", string prodCode = "", Func<bool> confirmFunc = null)
        {
            //获取模板
            var modelResult = await this.QueExteilgTemplate();
            // The template comes first because the agreement query and the signing both need its
            // AgreeModelNo. An empty AgreeModelNo is also treated as failure, with code 999.
            if (modelResult.HasError)
            {
                UcfContext.LogError(string.Format("金融协议模板查询失败:{0}", modelResult.ErrorInfo), logLocation);
                return modelResult;
            }
            string agreeModelNo = modelResult.Response.AgreeModelNo;
            if (string.IsNullOrEmpty(agreeModelNo))
            {
                UcfContext.LogError("金融协议模板查询失败:不存在场外基金交易模板！", logLocation);
                return new Reply(999, "金融协议模板查询失败:不存在场外基金交易模板！");
            }

            // With confirmFunc set, an already signed agreement for the same model, type, prodtaNo
            // and prodCode returns success without signing again. Only when none exists is the
            // callback asked, and false aborts. Without confirmFunc, signing always proceeds.
            if (confirmFunc != null)
            {
                //需确认函的订单,是否已签署确认函
                var result = await this.QueExteilgAgreement(agreeModelNo, agreeType, prodtaNo, prodCode);
                if (result.HasError)
                {
                    UcfContext.LogError(string.Format("金融协议查询失败:{0}", result.ErrorInfo), logLocation);
                    return result;
                }
                if (result.Result.Count > 0) return new Reply();
                if (!confirmFunc()) return new Reply(999, OTCFundService.CONFIRM_FUNC_REFUSE);
            }

            //签署金融协议
            var signResult = await this.SignExtAssetAgreement(agreeModelNo, agreeType, prodtaNo, prodCode, remark);
            // Failures are logged here under the caller's logLocation, so callers that ignore the
            // Reply, such as OpenAcct and AddClientRight, still leave a trace.
            if (signResult.HasError) UcfContext.LogError(string.Format("金融协议签署失败:{0}", signResult.ErrorInfo), logLocation);
            return signResult;
        }

        /// <summary>
        /// 查询份额信息
        /// </summary>
        public async Task<Reply> RefreshShareInfos()
        {
            // On success the collection is replaced wholesale rather than updated in place, and
            // OTCShareRefreshMessage is published only then; a failed query leaves the previous
            // ShareInfos untouched.
            var result = await this.Api.QuerySecumShare(new SecumShareQryRequest(this.SecuUser));
            if (!result.HasError)
            {
                this.ShareInfos = new ObservableCollection<SecumShareQryResponse>(result.Result);
                EventAggregator.GetEvent<PubSubEvent<OTCShareRefreshMessage>>().Publish(new OTCShareRefreshMessage());
            }
            return result;
        }

        #endregion


        #region Private Methods

        private void SetShareTimer()
        {
            // The interval is 60,000 ms. Stopping on entry and restarting after the awaited
            // refresh keeps ticks from overlapping, so one minute passes between the end of one
            // refresh and the start of the next.
            var timer = new System.Timers.Timer(1000 * 60);
            timer.Elapsed += async (s, e) =>
            {
                timer.Stop();
                try
                {
                    var reply = await this.RefreshShareInfos();
                }
                catch (Exception ex)
                {
                    // If RefreshShareInfos throws, the error is logged and periodic refresh continues.
                    UcfContext.LogError(string.Format("份额信息刷新失败:{0}", ex.Message), "OTCFundService-SetShareTimer");
                }
                timer.Start();
            };
            timer.Start();
        }

        /// <summary>
        /// 查询场外基金交易模板
        /// </summary>
        private async Task<Reply<ExteilgTemplateQryResponse>> QueExteilgTemplate()
        {
            // AgreeType '!' is fixed for the template query, independent of the agreeType later
            // used for the query and signing.
            var temp = new ExteilgTemplateQryRequest(this.SecuUser) { AgreeType = '!' };
            return await this.Api.QueryExteilgTemplate(temp);
        }

        /// <summary>
        /// 查询金融协议
        /// </summary>
        private async Task<Reply<ExteilgAgreementQryResponse>> QueExteilgAgreement(string agreeModelNo, char agreeType, string prodtaNo, string prodCode)
        {
            // Empty strings pass through for prodtaNo and prodCode when callers keep the defaults,
            // as AddClientRight's 'e' signing does.
            var temp = new ExteilgAgreementQryRequest(this.SecuUser)
            {
                AgreeModelNo = agreeModelNo,
                AgreeType = agreeType,
                ProdtaNo = prodtaNo,
                ProdCode = prodCode
            };
            return await this.Api.QueryExteilgAgreement(temp);
        }

        /// <summary>
        /// 签署外部产品资产协议
        /// </summary>
        /// <param name="remark">备注说明</param>
        private async Task<Reply<ExtAssetAgreementSignResponse>> SignExtAssetAgreement(string agreeModelNo, char agreeType, string prodtaNo, string prodCode, string remark = "")
        {
            // SubRiskFlag is always '1'; remark has an empty default, but SignAgreement always
            // supplies its own.
            var temp = new ExtAssetAgreementSignRequest(this.SecuUser)
            {
                AgreeModelNo = agreeModelNo,
                AgreeType = agreeType,
                ProdtaNo = prodtaNo,
                ProdCode = prodCode,
                SubRiskFlag = '1',
                Remark = remark
            };
            return await this.Api.SignExtAssetAgreement(temp);
        }

        #endregion
    }
}
