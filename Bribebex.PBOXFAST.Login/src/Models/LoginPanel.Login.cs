/*
 * Runs the panel's login sequence. It first checks and normalizes the typed account, password,
 * manager account and captcha. It then signs in through LoginHelper along one of two branches.
 * When IsFirst is set, it checks authorization, confirms the server is reachable (possibly falling
 * back to simulative run mode) and starts quotes. It then verifies the trade account, logs in by
 * mode, stores user configuration and opens the main shell. Otherwise it logs in one extra channel
 * (futures, options, credit or swap) and closes the panel with a true result. IsIdle serves as a
 * busy flag: cleared at entry and restored when a check or login step fails.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxImage = Bribebex.WPF.Core.MessageBoxImage;

namespace Bribebex.PBOXFAST.Login.Models
{
    /// <summary>
    /// 登录模块的VM
    /// </summary>
    public partial class LoginPanel : Plugin, IBoot
    {
        /// <summary>
        /// 登录处理
        /// </summary>
        internal async virtual Task Login()
        {
            //只允许点击一次登录按钮
            if (!IsIdle)
                return;
            // Cleared before any awaited step, so a second click during the asynchronous calls
            // hits the guard above and returns at once.
            IsIdle = false;

            // Trimmed first because the value is a dictionary key just below and is then tested
            // for emptiness; an account of only spaces becomes empty and is rejected.
            OperatorNo = OperatorNo.Trim();

            // When a section number is needed but its input is hidden, it comes from the
            // per-account lookup, not the user. An unknown account sets it to empty rather than
            // keeping an earlier value. The lookup runs before full-width conversion, so it uses
            // the account as typed after trimming.
            if (NeedSectionNo && !IShowSectionNo)
            {
                if (sectionNoByAccount.TryGetValue(OperatorNo, out var assetProp))
                    SectionNo = assetProp;
                else
                    SectionNo = "";
            }

            // Each required field follows one pattern. On empty, it shows a prompt, focuses the
            // field, releases the busy flag and stops. Otherwise full-width characters are
            // converted to half-width, so an account typed with full-width digits is sent as
            // ordinary digits.
            if (String.IsNullOrEmpty(OperatorNo))
            {
                Message = "请输入资金账户/操作员";
                Focus(() => OperatorNo);
                IsIdle = true;
                return;
            }
            else if (InputFullWidthHelper.IsContainsFullWidthChars(OperatorNo))
            {
                OperatorNo = InputFullWidthHelper.ConvertToHalfWidth(OperatorNo);
            }
            // The password is only tested for emptiness; unlike the other fields it is neither
            // trimmed nor converted.
            if (String.IsNullOrEmpty(Password))
            {
                Message = "请输入密码";
                Focus(() => Password);
                IsIdle = true;
                return;
            }

            // The manager account is required only for Secu users with the manager check on; in
            // every other case ManagerNo is passed on as it stands.
            if (UserType == UserType.Secu && IsCheckLoginManager)
            {
                if (String.IsNullOrEmpty(ManagerNo))
                {
                    Message = "请输入信用账户直接还款的归属账户";
                    Focus(() => ManagerNo);
                    IsIdle = true;
                    return;
                }
                else if (InputFullWidthHelper.IsContainsFullWidthChars(ManagerNo))
                {
                    ManagerNo = InputFullWidthHelper.ConvertToHalfWidth(ManagerNo);
                }
            }

            //校验验证码
            if (CaptchaVisible)
            {
                var captchaItem = Global.SystemConfig.GetItem("EnableCaptcha");
                // A missing EnableCaptcha item counts as enabled; when the item exists, its value
                // is cast with false as the default.
                var enableCaptcha = captchaItem == null || captchaItem.Value.CastTo(false);
                if (enableCaptcha)
                {
                    if (String.IsNullOrEmpty(CaptchaInput))
                    {
                        Message = "请输入验证码";
                        Focus(() => CaptchaInput);
                        IsIdle = true;
                        return;
                    }
                    else if (InputFullWidthHelper.IsContainsFullWidthChars(CaptchaInput))
                    {
                        CaptchaInput = InputFullWidthHelper.ConvertToHalfWidth(CaptchaInput);
                    }
                    // The comparison is exact and case-sensitive; a mismatch also raises a captcha
                    // refresh along with the error.
                    if (CaptchaInput != Captcha)
                    {
                        Message = "验证码不正确";
                        Focus(() => CaptchaInput);
                        IsIdle = true;
                        CaptchaRefreshRequest.Raise();
                        return;
                    }
                }
            }

            //是否普通登录报警
            isNormalLoginAlarm = false;
            //重置自动登录事件
            autoLoginEvent = new AutoResetEvent(false);
            //定义返回结果
            var reply = new Reply();
            //记录交易账户
            var operatorNo = OperatorNo;

            // From here operatorNo is a local copy that the section lookup may replace, while
            // OperatorNo keeps the typed value. The futures, options and OTC swap logins use the
            // typed value; all other logins use the local copy.
            if (IsFirst)
            {
                // Authorization is checked before any network step; a failure returns with focus
                // on the account field.
                var replyAuth = CheckAuthorization();
                if (replyAuth.HasError)
                {
                    Message = replyAuth.ErrorInfo;
                    Focus(() => OperatorNo);
                    IsIdle = true;
                    return;
                }

                // Holds a non-fatal warning from the securities login, published as a notification
                // once the shell is open.
                var localLoginWarn = String.Empty;
                // Quantization offline login takes over the rest of the sequence and returns here.
                if (IsEnableQuantizationOfflineLogin)
                {
                    await QuantOfflineLogin(operatorNo);
                    return;
                }

                if (!isOfflineLogin)
                {
                    // Query mode follows the check box only on online attempts, and a simulative
                    // run mode left from before is reset to the default.
                    Global.IsQryMode = IsCheckQryMode;
                    //未勾选查询模式时，退回到交易模式
                    if (Global.RunMode == RunMode.Simulative)
                        Global.SetRunMode(RunMode.Default);
                    //非离线模式，应尝试确认在线状态
                    if (Global.IsQuoteOfflineMode() == false)
                    {
                        Message = "服务器连接中...";
                        //确认服务器是否在线，获取连接状态
                        reply = await PingRun();
                        // On a failed ping, EnableOfflineMode decides. If set, the user is asked:
                        // Yes switches to simulative mode and continues, No shows the error and
                        // stops. If not set, simulative mode is chosen without asking and login
                        // continues.
                        if (reply.HasError)
                        {
                            if (SettingService.Read<bool>("EnableOfflineMode"))
                            {
                                //用户选择允许离线模式
                                if (MessageBox.Confirm("服务器已断开请求是否以离线状态登录?", "关于") == Bribebex.WPF.Core.MessageBoxResult.Yes)
                                    Global.SetRunMode(RunMode.Simulative);
                                else
                                {
                                    Message = reply.ErrorInfo;
                                    IsIdle = true;
                                    CaptchaRefreshRequest.Raise();
                                    return;//用户不允许离线模式
                                }
                            }
                            else
                            {
                                Global.SetRunMode(RunMode.Simulative);
                            }
                        }
                    }
                }

                //在线时启动行情
                if (Global.IsQuoteOfflineMode() == false)
                {
                    // Quotes start only while quote offline mode is off; a failure here stops the
                    // login before the trade account is checked.
                    reply = await StartQuote();
                    if (reply.HasError)
                    {
                        Message = reply.ErrorInfo;
                        IsIdle = true;
                        CaptchaRefreshRequest.Raise();
                        return;
                    }
                }

                Message = "根据对应交易模式获取账户信息...";
                //后端检测交易账户是否存在
                reply = await CheckTradeAccount();
                if (reply.HasError)
                {
                    Message = reply.ErrorInfo;
                    IsIdle = true;
                    CaptchaRefreshRequest.Raise();
                    return;
                }

                //需要版块时先选择再进行二次账户检测
                if (NeedSectionNo)
                {
                    // The character argument differs from the credit branch. Item1 reports
                    // success, Item2 is the account to log in with and Item3 the error text.
                    var branchReply = await GetOrgAcctInfo('0');
                    if (!branchReply.Item1)
                    {
                        Message = branchReply.Item3;
                        IsIdle = true;
                        return;
                    }
                    operatorNo = branchReply.Item2;
                }

                Message = "交易账户统一登录...";
                //后端使用相应的交易方式登录
                if (IsOTCSwapMode)
                {
                    // OTC swap mode is flagged globally before the call. Error numbers -41, -42
                    // and -71 are tolerated: the message stays shown but the sequence continues.
                    // Any other error stops the login.
                    Global.IsOTCSwapMode = true;
                    reply = await LoginHelper.OTCSwapLogin(OperatorNo, Password);
                    if (reply.HasError)
                    {
                        Message = reply.ErrorInfo.Trim('\n');
                        if (reply.ErrorNo != -41 && reply.ErrorNo != -42 && reply.ErrorNo != -71)
                        {
                            Message = reply.ErrorInfo.Trim('\n');
                            IsIdle = true;
                            CaptchaVisible = true;
                            CaptchaRefreshRequest.Raise();
                            return;
                        }
                    }
                }
                // Not chained to the OTC swap block by else, so after an OTC swap login control
                // still reaches either the swap login or the securities/OTC operator login.
                if (UserType == UserType.Swap && IsSwapMode)
                {
                    Global.IsSwapMode = true;
                    if (InputFullWidthHelper.IsContainsFullWidthChars(TokenStr))
                    {
                        TokenStr = InputFullWidthHelper.ConvertToHalfWidth(TokenStr);
                    }
                    // Passes true as the last argument, where the extra-channel swap login below
                    // passes false; on failure the global swap flag is cleared again.
                    reply = await LoginHelper.SwapLogin(operatorNo, Password, TokenStr?.Trim(), true);
                    if (reply.HasError)
                    {
                        Global.IsSwapMode = false;
                        Message = reply.ErrorInfo.Trim('\n');
                        IsIdle = true;
                        CaptchaVisible = true;
                        CaptchaRefreshRequest.Raise();
                        return;
                    }
                }
                else
                {
                    if (IsOTCDirectMode && UserType == UserType.OTCOperator)
                    {
                        reply = await LoginHelper.OTCOperatorLogin(operatorNo, Password);
                    }
                    else
                    {
                        reply = await LoginHelper.SecuLogin(operatorNo, Password, ManagerNo, CloudNodeInfo.SystemNo);
                        // A successful securities login can still carry a nonzero error number
                        // with text in its LoginResponse; that text is kept as a warning instead
                        // of failing the login.
                        if (!reply.HasError && reply is Reply<LoginResponse> replyEx)
                        {
                            if (replyEx.Response.ErrorNo != 0 && !string.IsNullOrEmpty(replyEx.Response.ErrorInfo))
                            {
                                localLoginWarn = replyEx.Response.ErrorInfo;
                            }
                        }
                    }

                    if (reply.HasError)
                    {
                        // This exact error text counts as already logged in, so the panel closes
                        // without a result instead of showing an error.
                        if (reply.ErrorInfo == "离线模式已登录")
                        {
                            TryClose();
                            return;
                        }
                        Message = reply.ErrorInfo.Trim('\n');
                        IsIdle = true;
                        CaptchaVisible = true;
                        CaptchaRefreshRequest.Raise();
                        return;
                    }

                    //检测超市常采用户登陆两市超市帐号异常问题
                    if (IsSuperMarketUser())
                    {
                        Message = "交易账户参数异常，请联系客服：400-123-4567";
                        if (!CheckSuperMarket())
                        {
                            Message = "交易账户参数异常，请联系客服：400-123-4567";
                            IsIdle = true;
                            CaptchaRefreshRequest.Raise();
                            return;
                        }
                    }
                    //读取相关表格和工作区的配置
                    if (!SettingService.Read<bool>("DecentralizedLogins"))
                    {
                        // Table and workspace configuration is loaded from the login reply unless
                        // DecentralizedLogins is enabled.
                        LoadUserConfig(reply);
                    }

                    //如果是证券资管账户，把实盘改为客户的实盘类型
                    if (Global.SecuUser.NodeType == NodeType.Client)
                    {
                        // Client node users switch to client-real run mode before the account
                        // configuration loads.
                        Global.SetRunMode(RunMode.ClientReal);
                    }

                    //载入账户配置文件，替换缺省配置服务
                    Global.LoadAccountConfig();
                    // The organization query runs only for a PTradeApi connection and can still
                    // abort the login after a successful sign-in.
                    if (Api is PTradeApi)
                    {
                        Message = "查询机构信息...";
                        var reply_portfolio = await QueryOrganization();
                        if (reply_portfolio.HasError)
                        {
                            Message = reply_portfolio.ErrorInfo.Trim('\n');
                            IsIdle = true;
                            CaptchaRefreshRequest.Raise();
                            return;
                        }
                    }
                }

                //显示登录结果
                Message = "初始化OK";
                // Marked valid only after every login step above has succeeded.
                dataValid = true;

                //缓存帐户类型
                Global.UserConfig.SetItem(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(10348), TradeStyle.Key);
                //缓存上一个登录的用户 (the account that LoginHelper saved, under the keys that the panel reads it back by)
                var currentUser = Global.UserConfig.GetItem(Constant.DEFAULT_USER);
                // Skipped when no default user is saved, so the last-user item keeps whatever it
                // held before.
                if (currentUser != null)
                {
                    var lastUser = Global.UserConfig.SetItem(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(6492), currentUser.Value);
                    lastUser.SetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(9694), currentUser.GetAttribute("nodetype"));
                    lastUser.SetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(6798), currentUser.GetAttribute("organno"));
                    lastUser.SetAttribute(EQAI4TC6TFCDVSD5m6.RfH6OsQpJPwP9MHOYn.hhgT7hyC1k(6816), currentUser.GetAttribute("sectionno"));
                }
                //激活主界面
                var shell = IoC.Get<IShell>(TradeStyle.GetAttribute("shell"));
                // The shell is resolved by the "shell" attribute of the chosen trade style and
                // shown before the panel closes. The saved window state is applied afterwards on
                // the UI thread, and only when ShowWindow returned a window.
                var windowState = WindowManager.ShowWindow(shell);
                IShowSectionNo = false;
                TryClose(null);
                Execute.OnUIThread(() =>
                {
                    if (windowState != null)
                    {
                        windowState.WindowState = SettingService.Read<WindowState>(Constant.SYSTEM_SHELL_WINDOW_STATE);
                    }
                });
                // Set only after the shell has been shown and the panel closed.
                Global.IsShellReady = true;

                // The deferred securities warning is published only now, after the shell exists.
                if (!string.IsNullOrEmpty(localLoginWarn))
                {
                    EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage()
                    {
                        NotificationType = NotificationType.LiveOpen,
                        Icon = MessageBoxImage.Warning,
                        Message = localLoginWarn
                    });
                }
            }
            //四个交易通道(易操作、期权、信用、算法交易)
            else
            {
                //是否期货账户处理
                if (UserType == UserType.Futu)
                {
                    // Extra channels: each handled type closes the panel with TryClose(true) on
                    // success, and a failure re-shows the captcha and stays open. A user type
                    // other than these four does nothing further.
                    Message = "根据对应交易模式获取账户信息...";

                    reply = await LoginHelper.FutuLogin(OperatorNo, Password);
                    if (reply.HasError)
                    {
                        Message = reply.ErrorInfo.Trim('\n');
                        IsIdle = true;
                        CaptchaVisible = true;
                        CaptchaRefreshRequest.Raise();
                        return;
                    }
                    TryClose(true);
                    return;
                }
                //是否期权账户处理
                else if (UserType == UserType.Option)
                {
                    Message = "根据对应交易模式获取账户信息...";

                    reply = await LoginHelper.OptionLogin(OperatorNo, Password);
                    if (reply.HasError)
                    {
                        Message = reply.ErrorInfo.Trim('\n');
                        IsIdle = true;
                        CaptchaVisible = true;
                        CaptchaRefreshRequest.Raise();
                        return;
                    }
                    TryClose(true);
                    return;
                }
                else if (UserType == UserType.Credit)
                {
                    Message = "根据对应交易模式获取账户信息...";
                    if (NeedSectionNo)
                    {
                        // Credit accounts use their own character for the organization lookup; a
                        // failure here returns without a captcha refresh.
                        var branchReply = await GetOrgAcctInfo('7');
                        if (!branchReply.Item1)
                        {
                            Message = branchReply.Item3;
                            IsIdle = true;
                            return;
                        }
                        operatorNo= branchReply.Item2;
                    }
                    reply = await LoginHelper.CreditLogin(operatorNo, Password, false, true, CloudNodeInfo.SystemNo);
                    if (reply.HasError)
                    {
                        Message = reply.ErrorInfo.Trim('\n');
                        IsIdle = true;
                        CaptchaVisible = true;
                        CaptchaRefreshRequest.Raise();
                        return;
                    }
                    // The section number input is hidden again on success, as in the first login
                    // branch.
                    IShowSectionNo = false;
                    TryClose(true);
                    return;
                }
                else if (UserType == UserType.Swap)
                {
                    Message = "根据对应交易模式获取账户信息...";
                    if (InputFullWidthHelper.IsContainsFullWidthChars(TokenStr))
                    {
                        TokenStr = InputFullWidthHelper.ConvertToHalfWidth(TokenStr);
                    }
                    reply = await LoginHelper.SwapLogin(operatorNo, Password, TokenStr?.Trim(), false);
                    if (reply.HasError)
                    {
                        Message = reply.ErrorInfo.Trim('\n');
                        IsIdle = true;
                        CaptchaVisible = true;
                        CaptchaRefreshRequest.Raise();
                        return;
                    }
                    TryClose(true);
                    return;
                }
            }
        }
    }
}
