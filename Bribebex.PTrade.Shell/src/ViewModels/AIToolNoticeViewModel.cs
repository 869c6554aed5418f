/*
 * Decides, while the view model is being built, whether to show a subscription notice for the AI
 * tool, and then backs that notice dialog. The constructor builds two endpoint URLs from the
 * "AIToolUrl" setting and an encrypted daily user key, then starts a check that posts to both
 * endpoints. One response fills the usage counters and the other supplies the subscription page
 * address. The dialog appears on the UI thread, with this instance as its view model, only when
 * the checked counters are all under their configured limits. The commands open the returned
 * address in the default browser or close the dialog, and closing saves the do-not-notice choice.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class AIToolNoticeViewModel:Plugin
    {
        private string _url;
        /// <summary>
        /// The counters start at int.MaxValue so that, if the subscription request fails or returns
        /// nothing, the trial check in IsAITrial fails and no notice is shown.
        /// </summary>
        int RemainTimes = int.MaxValue;//剩余使用次数（多少次）
        int EnableTokens = int.MaxValue;//可用额度 （count*10000）
        int RemainDays = int.MaxValue;//剩余有效期（多少天）

        int FreeTimes = int.MaxValue;//免费使用次数

        string _url_Info;
        string _url_Subscribe;

        string _key;

        string _userKey;

        public AIToolNoticeViewModel()
        {
            _key = "REPLACE_WITH_KEY";

            // Only the scheme, host and port are kept, so any path in the setting is dropped. When
            // the setting names no port, Uri.Port supplies the scheme's default.
            var uri = new Uri(SettingService.Read<string>("AIToolUrl"));
            var domain = uri.Host;
            var port = uri.Port;
            var scheme = uri.Scheme;
            _url_Info = $"{scheme}://{domain}:{port}/api/Usage/CheckAuthStatus";
            _url_Subscribe = $"{scheme}://{domain}:{port}/api/Usage/subscription";
            // The key must be set before GetAIInfo runs, because both requests send it. GetAIInfo
            // is not awaited, so the constructor returns while the requests are still running.
            _userKey = EncryptedUserKey();
            GetAIInfo();
        }

        public override void OnOpened()
        {
            base.OnOpened();
            MessageInfo = "试用用户专用服务已到期或已终止，是否要订阅普通用户服务？";
        }

        public override void OnClosed()
        {
            //只保存 日期部分，不保存时间部分
            Bribebex.PTrade.Core.ConfigHelper.Save("CloseTradeWindow", "TradeWindow", SecuUser.InitDate, true);
            // This writes the same setting as DontNoticeCommnad, so the value left after closing
            // is whatever IsTodayDontNotice holds.
            Bribebex.PTrade.Core.ConfigHelper.Save("CloseAIToolNoticeWindow", "AIToolNoticeWindow", IsTodayDontNotice, true);

            base.OnClosed();
        }

        /// <summary>
        /// 试用用户专用服务已到期或已终止，是否要订阅普通用户服务？
        /// </summary>
        /// <returns></returns>
        private async Task<bool> IsAITrial()
        {
            // The limits come from config, with defaults of 7, 100 and 100.
            var offLine = Bribebex.PTrade.Core.ConfigHelper.Read<int>("CloseAIToolNoticeWindow", "OffLine", 7, true);
            var limitUsableTokens = Bribebex.PTrade.Core.ConfigHelper.Read<int>("CloseAIToolNoticeWindow", "LimitUsableTokens", 100, true);
            var limitUsageAmount = Bribebex.PTrade.Core.ConfigHelper.Read<int>("CloseAIToolNoticeWindow", "LimitUsageAmount", 100, true);

            await GetFreeTimesAsync();
            await GetAIRemoteInfoAsync();

            // All three tests must pass. With the defaults, enable_tokens must be under 1,000,000,
            // remain_days under 7 and remain_times under 100. For example, 500000, 3 and 20 return
            // true, but a remain_days of 7 returns false.
            if (EnableTokens < limitUsageAmount * 10000 && RemainDays < offLine && RemainTimes < limitUsableTokens)
                return true;
            return false;
        }

        public string MessageInfo
        {
            get { return GetValue<string>(() => MessageInfo); }
            set { SetValue<string>(() => MessageInfo, value); }
        }

        public bool IsTodayDontNotice
        {
            get { return GetValue<bool>(() => IsTodayDontNotice); }
            set { SetValue<bool>(() => IsTodayDontNotice, value); }
        }

        /// <summary>
        /// This saves true at once, but OnClosed later overwrites the same setting.
        /// </summary>
        public ICommand DontNoticeCommnad => new DelegateCommand(() =>
        {
            Bribebex.PTrade.Core.ConfigHelper.Save("CloseAIToolNoticeWindow", "AIToolNoticeWindow", true, true);
        });

        public ICommand OKCommnad => new DelegateCommand(() =>
        {
            TryClose();
        });


        public ICommand SubscribeCommand => new DelegateCommand(() =>
        {
            var url = _url;
            try
            {
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    url = "http://" + url;
                }

                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    LogHelper.LogInfo($"用AI工具失败！原因：地址无效 {url}");
                    return;
                }

                // UseShellExecute passes the address to the system's default handler for it.
                Process.Start(new ProcessStartInfo { FileName = uri.AbsoluteUri, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogHelper.LogInfo($"用AI工具失败！原因：{ex.Message}");
            }
        });



        /// <summary>
        /// Posts a JSON body holding the fund account and the encrypted key to the subscription
        /// endpoint. It returns the response body, or logs and returns null on failure. A
        /// non-success status also counts as failure, since EnsureSuccessStatusCode turns it into
        /// an HttpRequestException.
        /// </summary>
        private async Task<string> GetSubscriptionInfoAsync()
        {
            var requestBody = new
            {
                user = SecuUser.FundAccount,
                request = _userKey
            };
            using (var http = new HttpClient())
            {
                var content = new StringContent(JObject.FromObject(requestBody).ToString(), Encoding.UTF8, "application/json");

                try
                {
                    var response = await http.PostAsync(_url_Subscribe, content);
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
                catch (HttpRequestException httpEx)
                {
                    LogHelper.LogInfo($"API调用失败：当前应用未启动，请重试！错误信息：{httpEx.Message}");
                    return null;
                }
                catch (Exception ex)
                {
                    LogHelper.LogInfo($"API调用失败:{ex.Message}");
                    return null;
                }
            }
        }

        /// <summary>
        /// Sends the same request as GetSubscriptionInfoAsync, but to the CheckAuthStatus endpoint.
        /// GetAIRemoteInfoAsync reads the "url" field from its body.
        /// </summary>
        private async Task<string> GetAIUrlAsync()
        {
            var requestBody = new
            {
                user = SecuUser.FundAccount,
                request = _userKey
            };
            using (var http = new HttpClient())
            {
                var content = new StringContent(JObject.FromObject(requestBody).ToString(), Encoding.UTF8, "application/json");

                try
                {
                    var response = await http.PostAsync(_url_Info, content);
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
                catch (HttpRequestException httpEx)
                {
                    LogHelper.LogInfo($"API调用失败：当前应用未启动，请重试！错误信息：{httpEx.Message}");
                    return null;
                }
                catch (Exception ex)
                {
                    LogHelper.LogInfo($"API调用失败:{ex.Message}");
                    return null;
                }
            }
        }

        private String EncryptedUserKey() 
        {
            // The date part makes the plain key change every day, but it is computed only once per
            // instance, in the constructor.
            var userKey = string.Format("{0}_{1}", SecuUser.FundAccount, DateTime.Now.ToString("yyyy-MM-dd"));
            return SM34Helper.Encrypt(userKey, _key);
        }

        private async Task GetFreeTimesAsync()
        {
            var str = await GetSubscriptionInfoAsync();

            if (!string.IsNullOrEmpty(str))
            {
                try
                {
                    // Once the body parses, TryParse writes 0 into any field whose value is
                    // missing or not an integer, and 0 is under every limit. An empty or null body
                    // leaves all fields at int.MaxValue.
                    JObject jsonObj = JObject.Parse(str);
                    //剩余使用次数（多少次）
                    _ = int.TryParse(jsonObj["remain_times"]?.ToString(), out RemainTimes);
                    //可用额度 （count*10000）
                    _ = int.TryParse(jsonObj["enable_tokens"]?.ToString(), out EnableTokens);
                    //剩余有效期（多少天）
                    _ = int.TryParse(jsonObj["remain_days"]?.ToString(), out RemainDays);

                    //免费使用次数
                    _ = int.TryParse(jsonObj["free_times"]?.ToString(), out FreeTimes);
                }
                catch (Exception ex)
                {
                    LogHelper.LogInfo($"AI工具：免费时间接口返回值格式异常，{ex.Message}");
                }
            }
        }

        private async Task GetAIRemoteInfoAsync()
        {
            var str = await GetAIUrlAsync();

            if (!string.IsNullOrEmpty(str))
            {
                try
                {
                    JObject jsonObj = JObject.Parse(str);
                    // A missing "url" key sets _url to null, while a parse failure keeps the
                    // earlier value.
                    _url = jsonObj["url"]?.ToString();
                }
                catch (Exception ex)
                {
                    LogHelper.LogInfo($"AI工具：免费时间接口返回值格式异常，{ex.Message}");
                }
            }
        }

        private async Task GetAIInfo()
        {
            if (await IsAITrial())
            {
                // Execute.OnUIThread makes the dialog open on the UI thread, whichever thread
                // resumes after the awaits.
                Execute.OnUIThread(ShowNoticeDialog);
            }
        }

        private void ShowNoticeDialog()
        {
            // Passes this instance as the dialog's view model, so the dialog binds to MessageInfo,
            // IsTodayDontNotice and the commands.
            WindowManager.ShowDialog(this, null, true, false);
        }
    }
}
