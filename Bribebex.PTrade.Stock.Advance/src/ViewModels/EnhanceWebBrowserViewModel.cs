/*
 * A view model, exported through MEF as a plugin, that shows a web page in an embedded browser
 * after it gets a temporary token from a configured HTTP endpoint. Init reads four config values
 * and AES-encrypts the current user's OpStation and Password. CheckConfig then validates them, and
 * LoadWebBrowser asynchronously POSTs a signed parameter string built by GetJsonPDU. On success,
 * CreateBrowser sets AfterBrowserCreatedHandler, which registers an EnhanceSchemeCall object for
 * page script and sets the browser's StartUrl once it reports initialization. When that object
 * raises its refresh delegate, a new token is fetched and the page is reloaded. IsReady, IsError
 * and ErrorInfo report progress and failures to the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using TORREBEX.WPF.WebBrowser;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;
using System.Net.Http;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so the token, encrypted credentials
    /// and browser reference belong to one view.
    /// </summary>
    [Export("EnhanceWebBrowserViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EnhanceWebBrowserViewModel : Plugin
    {
        #region 字段/属性/命令
        // 全局对象(里面有Config和路径信息)
        private Global _global;
        // 创蚁Web访问地址
        private String baseUrlValue;
        // 创蚁开放平台AccessToken申请接口
        private String accessTokenUrlValue;
        // 创蚁密钥
        private String appSecretValue;
        // 临时令牌
        private String instantTokenValue;
        // 客户端编号
        private String clientNoValue;
        // 登录账号(加密后)
        private String loginNoValue;
        // 登录密码(加密后)
        private String passwordValue;
        // 界面加载后，加载创蚁令牌界面完成标志
        public bool IsReady { get => GetValue<bool>(() => IsReady); set => SetValue(() => IsReady, value); }
        /// <summary>
        /// IsError and ErrorInfo are written by CheckConfig, LoadWebBrowser and
        /// HandleTokenRefreshFuncAsync, and are cleared only after a successful refresh.
        /// </summary>
        public bool IsError { get => GetValue<bool>(() => IsError); set => SetValue(() => IsError, value); }
        public string ErrorInfo { get => GetValue<string>(() => ErrorInfo); set => SetValue(() => ErrorInfo, value); }
        // 将指定的操作与接收者 WebBrowser 相关联
        public Action<ZaldeTroBrowser> AfterBrowserCreatedHandler { get => GetValue<Action<ZaldeTroBrowser>>(() => AfterBrowserCreatedHandler); set => SetValue(() => AfterBrowserCreatedHandler, value); }
        // 浏览器对象
        private IWpfWebBrowser _browser;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public EnhanceWebBrowserViewModel()
        {
            // 初始化界面数据
            Init();
            // 检查配置项值
            if (!CheckConfig())
            {
                // IsReady still becomes true so the view stops waiting and can show ErrorInfo. The
                // return skips LoadWebBrowser, so no token request is made with incomplete
                // settings.
                IsReady = true;
                return;
            }
            // 加载web浏览器
            LoadWebBrowser();
        }

        /// <summary>
        /// 设置浏览器创建后的处理：注册JS对象并在初始化完成后加载地址
        /// </summary>
        private void CreateBrowser()
        {
            ////Ptrade调用的C#方法
            var Ptrade = new EnhanceSchemeCall();
            //// 注册委托，以WebBrowser锚点被访问(Token过期)时回调。
            Ptrade.HandleTokenRefreshFunc += HandleTokenRefreshFuncAsync;
            // The lambda only stores the browser and wires events. _browser stays null until this
            // handler runs, and LoadUrl, HandleTokenRefreshFuncAsync and OnClosed all read
            // _browser.
            AfterBrowserCreatedHandler = browser =>
            {
                _browser = browser.Browser;
                _browser.RegisterJsObject("Ptrade", Ptrade, true);
                ////浏览器初始化完成后加载地址
                _browser.IsBrowserInitializedChanged += LoadUrl;
            };
        }

        public override void OnOpened()
        {
        }
        public override void OnClosed()
        {
            // If the browser-created handler never ran, _browser is null, the cast yields null and
            // the null-conditional Dispose does nothing.
            base.OnClosed();
            ((IDisposable)_browser)?.Dispose();
        }

        /// <summary>
        /// 浏览器初始化完成后加载创蚁H5界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadUrl(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to initialized (NewValue true) sets the start URL; a change back to
            // false is ignored.
            if ((bool)e.NewValue)
            {
                // GetHuafubaoUrl appends "/portal/hs/guide.html?#/initUrl=" to the base URL,
                // followed by a query holding the escaped instantTokenValue and the escaped
                // encrypted login as clientGuid.
                _browser.StartUrl = GetHuafubaoUrl();// 打开创蚁H5
            }
        }

        /// <summary>
        /// Invoked through the delegate on EnhanceSchemeCall. Being async void, it must catch
        /// everything itself; any exception is turned into IsError/ErrorInfo and logged.
        /// </summary>
        private async void HandleTokenRefreshFuncAsync()
        {
            LogHelper.LogInfo("HandleTokenRefreshFuncAsync", LogMessage.MethodNameBeforeBrackets);
            try
            {
                Reply reply = await Task4GetInstantToken();
                // On a failed reply the current page is left as is and only the error state
                // changes.
                if (reply.HasError)
                {
                    IsError = true;
                    ErrorInfo = string.Format("错误码：{0}，错误原因：{1}", reply.ErrorNo, reply.ErrorInfo);
                    LogHelper.LogInfo(ErrorInfo, LogMessage.MethodNameBeforeBrackets);
                    return;
                }
                // Task4GetInstantToken has already replaced instantTokenValue, so the rebuilt URL
                // carries the new token.
                _browser.Load(GetHuafubaoUrl());
                IsError = false;
                ErrorInfo = string.Empty;
            }
            catch (Exception ex)
            {
                IsError = true;
                ErrorInfo = ex.Message;
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            IsReady = false;
            // Every setting below is read from the shared Global's SystemConfig, and a missing
            // item leaves its field as an empty string.
            _global = (Global)IoC.Get<IGlobal>();
            // 临时令牌
            instantTokenValue = string.Empty;
            IsError = false;
            ErrorInfo = string.Empty;
            baseUrlValue = string.Empty;
            accessTokenUrlValue = string.Empty;
            appSecretValue = string.Empty;
            clientNoValue = string.Empty;
            // 使用的参数来源
            ConfigItem configItem = _global.SystemConfig.GetItem(Constant2.EnhanceBrowserBaseUrl);
            if (configItem != null)
            {
                // The URL items are read through GetAttribute(ConstantItemAttr.Value), while the
                // secret and client number below use the item's Value property.
                baseUrlValue = configItem.GetAttribute(ConstantItemAttr.Value);
            }
            ConfigItem configItem1 = _global.SystemConfig.GetItem(Constant2.EnhanceBrowserAccessTokenUrl);
            if (configItem1 != null)
            {
                accessTokenUrlValue = configItem1.GetAttribute(ConstantItemAttr.Value);
            }
            ConfigItem configItem2 = _global.SystemConfig.GetItem(Constant2.EnhanceBrowserAppSecret);
            if (configItem2 != null)
            {
                appSecretValue = configItem2.Value;
            }
            // The client number must be loaded before the two encryptions that follow, because
            // GetEncryptValue uses it as the AES key.
            ConfigItem configItem3 = _global.SystemConfig.GetItem(Constant2.EnhanceBrowserClientNo);
            if (configItem3 != null)
            {
                clientNoValue = configItem3.Value;
            }
            // 使用当前登录用户的信息
            loginNoValue = GetEncryptValue(SecuUser.OpStation);
            passwordValue = GetEncryptValue(SecuUser.Password);
        }

        /// <summary>
        /// 检查配置项
        /// </summary>
        /// <returns></returns>
        private bool CheckConfig()
        {
            // Checks run in a fixed order and return at the first failure, so ErrorInfo names only
            // the first missing item. The last check catches GetEncryptValue returning empty, for
            // example when the client number's UTF-8 length is not 16, 24 or 32 bytes.
            bool isOk = true;
            if (string.IsNullOrEmpty(baseUrlValue))
            {
                isOk = false;
                IsError = true;
                ErrorInfo = "创蚁web访问地址未添加";
                return isOk;
            }
            if (string.IsNullOrEmpty(accessTokenUrlValue))
            {
                isOk = false;
                IsError = true;
                ErrorInfo = "创蚁Token申请接口未添加";
                return isOk;
            }
            if (string.IsNullOrEmpty(appSecretValue))
            {
                isOk = false;
                IsError = true;
                ErrorInfo = "创蚁密钥未添加";
                return isOk;
            }
            if (string.IsNullOrEmpty(clientNoValue))
            {
                isOk = false;
                IsError = true;
                ErrorInfo = "创蚁客户端编号未添加";
                return isOk;
            }
            if (string.IsNullOrEmpty(loginNoValue) || string.IsNullOrEmpty(passwordValue))
            {
                isOk = false;
                IsError = true;
                ErrorInfo = "登录信息加密失败，请检查创蚁客户端编号";
                return isOk;
            }
            return isOk;
        }

        /// <summary>
        /// Started from the constructor without awaiting, so construction finishes before the token
        /// arrives. IsReady is set after both outcomes.
        /// </summary>
        private async void LoadWebBrowser()
        {
            Reply reply = await Task4GetInstantToken();
            if (reply.HasError)
            {
                IsError = true;
                // reply.ErrorInfo already holds the message formatted in Task4GetInstantToken.
                ErrorInfo = reply.ErrorInfo;
            }
            else
            {
                // 创建浏览器对象
                CreateBrowser();
            }
            IsReady = true;
        }

        /// <summary>
        /// 从Json 获取InstantToken
        /// </summary>
        private async Task<Reply> Task4GetInstantToken()
        {
            Reply reply = new Reply();
            // The token is cleared first, so any failure below leaves it empty rather than stale.
            instantTokenValue = string.Empty;
            using (HttpClient httpClient = new HttpClient())
            {
                // The request body is the parameter-and-signature string from GetJsonPDU.
                var content = new StringContent(GetJsonPDU(), Encoding.UTF8, Constant2.JsonContentType);
                try
                {
                    // 向接口发出POST请求
                    HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(accessTokenUrlValue, content);
                    // 检查请求结果，没有问题，获取结果
                    httpResponseMessage.EnsureSuccessStatusCode();
                    string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    // A non-success HTTP status makes EnsureSuccessStatusCode throw
                    // HttpRequestException, and malformed JSON throws JsonException. Anything
                    // else, such as a null result object, falls to the general catch.
                    InstantTokenResponse instantTokenResponse = JsonConvert.DeserializeObject<InstantTokenResponse>(responseContent);
                    // A code of 0 counts as success; any other code is reported together with the
                    // server's message.
                    if (instantTokenResponse.code == 0)
                    {
                        // 获取临时InstantToken成功
                        instantTokenValue = instantTokenResponse.result.instantToken;
                    }
                    else
                    {
                        reply.SetError(string.Format("错误码：{0}，错误原因：{1}", instantTokenResponse.code, instantTokenResponse.message));
                    }
                }
                catch (HttpRequestException ex)
                {
                    reply.SetError(string.Format("请求Token失败：{0}", ex.Message));
                }
                catch (JsonException ex)
                {
                    reply.SetError(string.Format("解析返回信息失败：{0}", ex.Message));
                }
                catch (Exception ex)
                {
                    reply.SetError(string.Format("异常信息：{0}", ex.Message));
                }
            }
            return reply;
        }

        /// <summary>
        /// PDU格式参数，签名时参数按键排序。
        /// </summary>
        /// <returns></returns>
        private String GetJsonPDU()
        {
            // The signature input concatenates key+value pairs in key order and then appends the
            // app secret. For example, keys a=1 and b=2 give "a1b2" plus the secret, and its MD5
            // hex becomes the signature. The signature is computed over raw values, while the sent
            // values are URL-escaped: a value "x y" is signed as "x y" but sent as "x%20y". The
            // output has the form "PDUSignature?k1=v1&k2=v2&signature=<hex>".
            Dictionary<String, String> dictionary = new Dictionary<string, string>();
            // 登陆账号
            dictionary.Add(Constant2.LoginNo, loginNoValue);
            // 委托方式
            dictionary.Add(Constant2.SafetyType, SecuUser.OpEntrustWay.ToString());
            // 创蚁编号
            dictionary.Add(Constant2.ClientNo, clientNoValue);
            // 当前日期
            dictionary.Add(Constant2.ServiceQueryDate, DateTime.Now.ToString("yyyyMMdd"));
            // 用户卡认证场景
            dictionary.Add(Constant2.UserCardScene, "SafetyDevice");
            // 用户证券账户
            dictionary.Add(Constant2.ClientId, SecuUser.ClientId);
            // 资金账号
            dictionary.Add(Constant2.FundAccount, SecuUser.FundAccount);
            // 客户端类型
            dictionary.Add(Constant2.ClientType, "11");
            // 登录密码
            dictionary.Add(Constant2.Password, passwordValue);

            // 拼接字符串
            string values = string.Join("", dictionary.OrderBy(p => p.Key).Select(p => $"{p.Key}{p.Value}"));
            // MD5加密签名sign
            String signMd5 = GetMd5(string.Format("{0}{1}", values, appSecretValue));
            // 参数值URL编码
            Dictionary<string, string> dictionary2 = dictionary.ToDictionary(p => p.Key, p => Uri.EscapeDataString(p.Value));
            // 拼接pdu参数
            return string.Format("PDUSignature?{0}&signature={1}", string.Join("&", dictionary2.Select(p => $"{p.Key}={p.Value}")), Uri.EscapeDataString(signMd5));
        }

        /// <summary>
        /// 拼接Web访问的Url
        /// </summary>
        /// <returns></returns>
        private String GetHuafubaoUrl()
        {
            // QueryString参数
            string queryString = string.Format("instantToken={0}&clientGuid={1}", Uri.EscapeDataString(instantTokenValue), Uri.EscapeDataString(loginNoValue));
            // initUrl
            return string.Format("{0}/portal/hs/guide.html?#/initUrl={1}", baseUrlValue, queryString);
        }

        /// <summary>
        /// md5加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private String GetMd5(string str)
        {
            try
            {
                using (MD5 md5 = MD5.Create())
                {
                    byte[] data = Encoding.UTF8.GetBytes(str);
                    // MD5 yields 16 bytes; with "x2", each byte becomes two lowercase hex digits,
                    // so the result is 32 characters.
                    byte[] hash = md5.ComputeHash(data);
                    StringBuilder sBuilder = new StringBuilder();
                    foreach (byte hashedByte in hash)
                    {
                        // 将字节数组转为十六进制字符串
                        sBuilder.Append(hashedByte.ToString("x2")); // 小写
                    }
                    return sBuilder.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, LogMessage.MethodNameBeforeBrackets);
                // On failure the signature becomes empty, and the request is still sent with it.
                return string.Empty;
            }
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private String GetEncryptValue(string value)
        {
            // The key is the UTF-8 bytes of clientNoValue, which AES accepts only at 16, 24 or 32
            // bytes. An empty or wrong-length client number makes setting Key throw, so the method
            // returns an empty string, which CheckConfig reports.
            try
            {
                // 将字符串转换为UTF-8编码的字节数组
                byte[] keyBytes = Encoding.UTF8.GetBytes(clientNoValue);
                // ECB with PKCS7 pads to whole 16-byte blocks: a 5-byte input yields 16 encrypted
                // bytes, which is 24 Base64 characters.
                using (Aes aes = Aes.Create())
                {
                    aes.Key = keyBytes;
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.PKCS7;
                    // 创建加密器
                    ICryptoTransform encryptTransform = aes.CreateEncryptor(aes.Key, null);
                    // Use UTF-8 encoding to convert text to bytes
                    byte[] textBytes = Encoding.UTF8.GetBytes(value);
                    // Transform the text
                    byte[] encryptedBytes = encryptTransform.TransformFinalBlock(textBytes, 0, textBytes.Length);
                    // 加密并返回base64
                    return Convert.ToBase64String(encryptedBytes);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, LogMessage.MethodNameBeforeBrackets);
                return string.Empty;
            }
        }
    }
}
