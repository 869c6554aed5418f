/*
 * Wraps a native H5 session so that callers get the SDK's interface types, and turns the native
 * callbacks into .NET events while tracking connection and login state. Once RegisterCallback
 * hands this object to the session, a connect callback starts an SDK login. The SDK login callback
 * then runs Login on a pool thread, which signs in with the configured credentials and raises
 * OnStartEvent. Close and core callbacks clear the state flags and reconnect unless Disconnect has
 * set the manual-disconnect flag, which AsyncConnect clears again. Most pass-through methods
 * return the native integer code unchanged, while the call, send and connect methods throw
 * H5SessionException on a non-zero code.
 */
using System;
using h5sdkCSharp;
using Alnonex.H5.SDK;
using System.Diagnostics;


namespace SessionAdapters
{
    /// <summary>
    /// Subclasses the native callback interface so that, after RegisterCallback passes this object
    /// to the session, the overridden On* methods receive its notifications. Each of them catches
    /// and traces its own exceptions, so none propagates back into the native caller.
    /// </summary>
    internal class SessionAdapter : CH5ISdkCallbackInterface, ISession, IDisposable
    {
        /// <summary>
        /// Native session owned by this adapter: the wrapper methods forward to it and Dispose
        /// releases it.
        /// </summary>
        private CH5Session session;

        /// <summary>
        /// 判断是否连接
        /// </summary>
        private bool connected;

        /// <summary>
        /// 判断是否登录
        /// </summary>
        private bool logon;

        /// <summary>
        /// 连接地址
        /// </summary>
        private string peerIP;

        /// <summary>
        /// 判断连接端口
        /// </summary>
        private ushort peerPort;

        /// <summary>
        /// 基本配置
        /// </summary>
        private ISessionOptions options;
        /// <summary>
        /// 等待登录
        /// </summary>
        private bool loginPending;

        /// <summary>
        /// 连接序列
        /// </summary>
        private int connectIndex;
        /// <summary>
        /// 是否已初始化回调
        /// </summary>
        private bool autoReconnect;
        /// <summary>
        /// 是否手动断开
        /// </summary>
        private bool manualDisconnect;


        /// <summary>
        /// 初始化对象
        /// </summary>
        /// <param name="o">会话对象</param>
        /// <param name="s">基本配置</param>
        internal SessionAdapter(CH5Session o, SessionWrappers.SessionOptionsWrapper s)
        {
            this.session = o;
            this.Options = s;
            // Starts at -1 and changes only through SetConnectIndex, or through SwitchConnectIndex
            // while callbacks are not yet registered.
            this.SetConnectIndex(-1);
            // Stays false until RegisterCallback, so until then SwitchConnectIndex only records
            // the index locally.
            this.SetAutoReconnect(false);
            this.SetManualDisconnect(false);
        }

        /// <summary>
        /// 获取是否连接
        /// </summary>
        public bool Connected
        {
            get { return this.connected; }
            // Setters are internal so that the callbacks below and other types in this assembly
            // can update the state, while public callers can only read it.
            internal set { this.connected = value; }
        }

        /// <summary>
        /// 获取是否登录
        /// </summary>
        public bool Logon
        {
            get { return this.logon; }
            internal set { this.logon = value; }
        }

        /// <summary>
        /// 获取连接地址
        /// </summary>
        public string PeerIP
        {
            // PeerIP and PeerPort hold the address reported by the last OnConnect; OnClose and
            // OnCore leave them unchanged.
            get { return this.peerIP; }
            internal set { this.peerIP = value; }
        }

        /// <summary>
        /// 获取连接端口
        /// </summary>
        public ushort PeerPort
        {
            get { return this.peerPort; }
            internal set { this.peerPort = value; }
        }


        /// <summary>
        /// 设置或获取基本配置
        /// </summary>
        public ISessionOptions Options
        {
            get { return this.options; }
            // Set only in the constructor. Login writes the returned token and AuthId back into
            // this same options object.
            private set { this.options = value; }
        }

        /// <summary>
        /// 获取是否等待登录
        /// </summary>
        public bool GetLoginPending()
        {
            // True from RegisterCallback until Login finishes or a close or core callback arrives;
            // if Login throws before its last step, it stays true.
            return this.loginPending;
        }

        private void SetLoginPending(bool o)
        {
            this.loginPending = o;
        }

        /// <summary>
        /// 获取连接序列
        /// </summary>
        /// <returns></returns>
        public int GetConnectIndex()
        {
            return this.connectIndex;
        }

        /// <summary>
        /// 设置连接序列
        /// </summary>
        /// <param name="o"></param>
        public void SetConnectIndex(int o)
        {
            this.connectIndex = o;
        }

        /// <summary>
        /// 是否已初始化回调
        /// </summary>
        /// <returns></returns>
        public bool GetAutoReconnect()
        {
            return this.autoReconnect;
        }

        /// <summary>
        /// 设置是否已初始化回调
        /// </summary>
        /// <param name="o"></param>
        private void SetAutoReconnect(bool o)
        {
            this.autoReconnect = o;
        }

        /// <summary>
        /// 获取是否手动断开
        /// </summary>
        /// <returns></returns>
        private bool GetManualDisconnect()
        {
            return this.manualDisconnect;
        }

        private void SetManualDisconnect(bool o)
        {
            this.manualDisconnect = o;
        }

        /// <summary>
        /// 登录回调
        /// </summary>
        public event OnStartEventHandler OnStartEvent;

        /// <summary>
        /// 接收到报文的回调
        /// </summary>
        public event OnReceivedEventHandler OnReceivedEvent;

        /// <summary>
        /// 连接关闭回调
        /// </summary>
        public event OnCloseEventHandler OnCloseEvent;

        /// <summary>
        /// 错误事件回调
        /// </summary>
        public event OnErrorEventHandler OnErrorEvent;

        /// <summary>
        /// 核心事件回调
        /// </summary>
        public event OnCoreEventHandler OnCoreEvent;

        /// <summary>
        /// 回收
        /// </summary>
        public void Dispose()
        {
            // Releases only the native session; the state flags and event subscriptions on this
            // adapter are left as they are.
            this.session.Dispose();
        }

        public void RegisterCallback()
        {
            int o;
            // Hands this object to the native session as its callback target; the On* overrides
            // below are reached through this registration.
            o = this.session.SetCallback(this);
            // Resets the state for a fresh login cycle, marking login as pending until Login or a
            // close or core callback clears it.
            this.Connected = false; this.Logon = false; this.SetLoginPending(true);
            // From here on, SwitchConnectIndex forwards to the native session instead of only
            // storing the index.
            this.SetAutoReconnect(true);
        }

        /// <summary>
        /// 创建报文
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public IHsCommMessage CreateMessage(int o, int s, int t)
        {
            CH5IHsCommMessage u;
            // The three arguments are passed through unchanged; a null native message gives null
            // rather than an empty wrapper.
            u = this.session.CreateMessage(o, s, t);
            if (u != null)
            {
                return new HsCommMessage(u);
            }
            return null;
        }

        /// <summary>
        /// 同步调用
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public IHsCommMessage SyncCall(IHsCommMessage o, int s = 10000)
        {
            CH5IHsCommMessage u;
            int v;
            // Empty native message that the native SyncCall fills with the reply, with s passed as
            // its timeout (10000 by default).
            u = new CH5IHsCommMessage();
            // The request must be an HsCommMessage wrapper; any other IHsCommMessage makes the
            // cast yield null, and the call fails before reaching the session.
            v = this.session.SyncCall(((o as HsCommMessage)).GetNativeMessage(), u, s);
            if (v != 0)
            {
                // On a non-zero code the unused reply buffer is disposed before throwing, so only
                // a successful call hands out a wrapper, which the caller then owns.
                u.Dispose();
                throw new H5SessionException(v, H5SdkBridge.H5SdkAdapter.GetErrorText(v));
            }
            return new HsCommMessage(u);
        }

        public void AsyncSend(IHsCommMessage o)
        {
            int s;
            // A zero code returns at once with no reply object; a non-zero code becomes
            // H5SessionException carrying the SDK's error text.
            s = this.session.AsyncSend(((o as HsCommMessage)).GetNativeMessage());
            if (s != 0)
            {
                throw new H5SessionException(s, H5SdkBridge.H5SdkAdapter.GetErrorText(s));
            }
        }

        /// <summary>
        /// 获取报文工厂
        /// </summary>
        /// <returns></returns>
        public IHsComMessageFactory GetMessageFactory()
        {
            CH5IHsComMessageFactory o;
            o = this.session.GetMessageFactory();
            if (o != null)
            {
                return new H5MessageFactory.HsComMessageFactoryAdapter(o);
            }
            return null;
        }

        /// <summary>
        /// 异步连接
        /// </summary>
        /// <exception cref="H5SessionException"/>
        public void AsyncConnect()
        {
            // Clearing the flag here re-enables the automatic reconnection that an earlier
            // Disconnect turned off.
            this.SetManualDisconnect(false);
            int o;
            o = this.session.AsyncConnect();
            if (o != 0)
            {
                throw new H5SessionException(o, H5SdkBridge.H5SdkAdapter.GetErrorText(o));
            }
        }

        public void ReconnectIfAllowed()
        {
            // Called from OnClose and OnCore. After Disconnect the flag is set, so the close
            // caused by that disconnect does not start a new connection.
            if (this.GetManualDisconnect())
            {
                return;
            }
            int o;
            // Uses the parameterless native connect even when the last connection was made through
            // AsyncConnect(string, ushort).
            o = this.session.AsyncConnect();
            if (o != 0)
            {
                throw new H5SessionException(o, H5SdkBridge.H5SdkAdapter.GetErrorText(o));
            }
        }

        public void AsyncConnect(string o, ushort s)
        {
            // Same as AsyncConnect() but goes through AsyncConnectEx with the given address and
            // port.
            this.SetManualDisconnect(false);
            int t;
            t = this.session.AsyncConnectEx(o, s);
            if (t != 0)
            {
                throw new H5SessionException(t, H5SdkBridge.H5SdkAdapter.GetErrorText(t));
            }
        }

        /// <summary>
        /// 获取特征码
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public long GetTemplateFeature(int o, int s, int t)
        {
            return this.session.GetTemplateFeature(o, s, t);
        }

        /// <summary>
        /// 创建批量报文
        /// </summary>
        /// <returns></returns>
        public IHsCommMessage CreateBatchMessage()
        {
            CH5IHsCommMessage o;
            o = this.session.CreateBatchMessage();
            if (o != null)
            {
                return new HsCommMessage(o);
            }
            return null;
        }

        /// <summary>
        /// 将报文添加到批量报文中
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public int AddMessagetoBatch(IHsCommMessage o, IHsCommMessage s)
        {
            // Both arguments must be HsCommMessage wrappers; the native result code is returned
            // unchanged.
            return this.session.AddMessagetoBatch(((o as HsCommMessage)).GetNativeMessage(), ((s as HsCommMessage)).GetNativeMessage());
        }

        /// <summary>
        /// 获取批量回包信息
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public IAnsBatch GetBatchInfo(IHsCommMessage o)
        {
            // This and the session-backed methods below throw ArgumentNullException, with no
            // parameter name, when the native session field is null.
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            CH5AnsBatch s;
            // The native batch answer is wrapped, and a null answer is returned as null.
            s = this.session.GetBatchInfo(((o as HsCommMessage)).GetNativeMessage());
            if (s != null)
            {
                return new AnsBatchWrappers.AnsBatchWrapper(s);
            }
            return null;
        }
        /// <summary>
        /// 设置自定义信息
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        internal int SetAppInfo(string o, string s)
        {
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            return this.session.SetAppInfo(o, s);
        }

        /// <summary>
        /// 注册用户
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <param name="t"></param>
        /// <param name="u"></param>
        /// <returns></returns>
        public IRegisterAnsInfo RegisterUser(string o, string s, string t, string u)
        {
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            CH5RegisterAnsInfo v;
            v = this.session.RegisterUser(o, s, t, u);
            if (v != null)
            {
                return new RegisterWrappers.RegisterAnsInfo(v);
            }
            return null;
        }

        /// <summary>
        /// 根据客户号登录
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public ILoginAnsInfo LoginByUser(string o, string s, string t = null)
        {
            // Login calls this with the configured user name, password and Imei; a null native
            // answer is returned as null, which Login treats as a failed login.
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            CH5LoginAnsInfo u;
            u = this.session.LoginByUser(o, s, t);
            if (u != null)
            {
                return new LoginAnsInfo(u);
            }
            return null;
        }
        /// <summary>
        /// 根据token登录
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public ILoginAnsInfo LoginByToken(string o, string s, string t = null)
        {
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            CH5LoginAnsInfo u;
            u = this.session.LoginByToken(o, s, t);
            if (u != null)
            {
                return new LoginAnsInfo(u);
            }
            return null;
        }

        /// <summary>
        /// 切换连接序列
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public int SwitchConnectIndex(int o)
        {
            // Before RegisterCallback the index is only stored in connectIndex, and 0 is returned
            // without touching the native session. Afterwards the native result code is returned
            // and connectIndex is not updated.
            if (!this.GetAutoReconnect())
            {
                this.SetConnectIndex(o); return 0;
            }
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            return this.session.SwitchConnectIndex(o);
        }

        /// <summary>
        /// 添加地址和端口
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public int AddIpAndPort(string o, ushort s)
        {
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            return this.session.AddIpAndPort(o, s);
        }

        /// <summary>
        /// 修改地址和端口
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public int ChangeIpAndPort(int o, string s, ushort t)
        {
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            return this.session.ChangeIpAndPort(o, s, t);
        }

        /// <summary>
        /// 获取地址和端口
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public int GetIpAndPort(int o, ref string s, ref ushort t)
        {
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            // s and t are filled through ref by the native call for index o; the return value is
            // the native code.
            return this.session.GetIpAndPort(o, ref s, ref t);
        }

        /// <summary>
        /// 获取地址的个数
        /// </summary>
        /// <returns></returns>
        public int GetAddressCount()
        {
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            return this.session.GetAddressCount();
        }

        /// <summary>
        /// 注销登录
        /// </summary>
        /// <returns></returns>
        public int Logout()
        {
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            // Unlike Disconnect, this leaves the manual-disconnect flag unchanged, so a later
            // OnClose or OnCore still reconnects.
            return this.session.Logout();
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <returns></returns>
        public int Disconnect()
        {
            if (this.session == null)
            {
                throw new ArgumentNullException();
            }
            // Set before the native call so that the OnClose it causes finds the flag set and
            // ReconnectIfAllowed skips reconnecting.
            this.SetManualDisconnect(true);
            return this.session.Disconnect();
        }

        /// <summary>
        /// 登录
        /// </summary>
        private void Login()
        {
            // Locks on the adapter so that two Login runs started by separate OnSdkLogin callbacks
            // cannot log in at the same time.
            lock (this)
            {
                try
                {
                    ILoginAnsInfo loginInfo;
                    loginInfo = null;

                    // Credentials are chosen in order: user name with password when both are
                    // non-empty, otherwise token with AuthId when both are non-empty, otherwise a
                    // login with an empty user name and password. Imei is passed in every case;
                    // for example, a set user name with an empty password but a stored token and
                    // AuthId logs in by token.
                    if (!string.IsNullOrEmpty(this.Options.UserName) && !string.IsNullOrEmpty(this.Options.Password))
                    {
                        loginInfo = this.LoginByUser(this.Options.UserName, this.Options.Password, this.Options.Imei);
                    }
                    else if (!string.IsNullOrEmpty(this.Options.UserToken) && !string.IsNullOrEmpty(this.Options.AuthId))
                    {
                        loginInfo = this.LoginByToken(this.Options.UserToken, this.Options.AuthId, this.Options.Imei);
                    }
                    else
                    {
                        loginInfo = this.LoginByUser(string.Empty, string.Empty, this.Options.Imei);
                    }
                    // A null answer and an answer with HasError both count as a failed login.
                    this.Logon = loginInfo != null && !loginInfo.HasError;
                    if (this.Logon)
                    {
                        // Saving the returned token and AuthId lets a later Login take the token
                        // branch when no user name and password are configured.
                        this.Options.UserToken = loginInfo.Token;
                        this.Options.AuthId = loginInfo.AuthId;
                    }
                    else
                    {
                        if (this.OnErrorEvent != null)
                        {
                            // Raised synchronously on the login thread, before OnStartEvent.
                            this.OnErrorEvent(this, H5SDK.ErrorCode.Unauthorized);
                        }
                    }
                    if (this.OnStartEvent != null)
                    {
                        // Fires after both success and failure, so handlers check Logon to tell
                        // them apart.
                        this.OnStartEvent(this);
                    }
                    // Reached only when nothing above threw; an exception skips this, leaving
                    // login pending, and if thrown before the events, neither is raised.
                    this.SetLoginPending(false);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(Messages.ErrorText.Get(30), ex.ToString());
                }
            }
        }

        /// <summary>
        /// 连接回调
        /// </summary>
        public override void OnConnect(
            CH5Session sender, string ip,
            int port, string info, int code)
        {
            try
            {
                // State is recorded before the SDK login starts, so Connected is already true
                // while login is pending.
                this.Connected = true;
                this.PeerIP = ip;
                this.PeerPort = (ushort)port;
                // Starts the SDK-level login with ReconnInterval multiplied by 1000 as its
                // argument, e.g. 5 gives 5000; user login follows later in OnSdkLogin.
                this.session.AsyncSdkLogin(this.Options.ReconnInterval * 1000);
            }
            catch (Exception o)
            {
                Trace.WriteLine(Messages.ErrorText.Get(168), o.ToString());
            }
        }

        /// <summary>
        /// 登录成功回调
        /// </summary>
        public override void OnSdkLogin(CH5Session sender)
        {
            try
            {
                Action loginAction;
                loginAction = this.Login;
                // BeginInvoke runs Login on a thread-pool thread, so this native callback returns
                // without waiting for the login calls.
                loginAction.BeginInvoke(null, null);
            }
            catch (Exception o)
            {
                Trace.WriteLine(Messages.ErrorText.Get(286), o.ToString());
            }
        }

        /// <summary>
        /// 报文接收回调
        /// </summary>
        public override void OnReceived(CH5Session sender, CH5IHsCommMessage message)
        {
            try
            {
                // With a subscriber, the handler runs synchronously on the callback thread and
                // receives the wrapped message.
                if (this.OnReceivedEvent != null)
                {
                    HsCommMessage received;
                    received = new HsCommMessage(message);
                    this.OnReceivedEvent(this, received);
                    // When H5SDK.AutoRelease is on, which is CreateH5SdkAdapter's default, the
                    // message is disposed as soon as the handler returns, so handlers must copy
                    // what they need rather than keep the object.
                    if (H5SDK.AutoRelease)
                    {
                        received.Dispose();
                    }
                }
                else
                {
                    // With no subscriber, the native message is cleared and released at once.
                    message.Clear(); message.Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(Messages.ErrorText.Get(408), ex.ToString());
            }
        }

        /// <summary>
        /// 关闭回调
        /// </summary>
        public override void OnClose(CH5Session sender, int reason)
        {
            try
            {
                // Flags are reset before reconnecting, so handlers and callers see a disconnected,
                // logged-out session.
                this.Connected = false;
                this.Logon = false;
                this.SetLoginPending(false);
                // If the reconnect attempt throws, the catch below swallows the exception and
                // OnCloseEvent is not raised for this close.
                this.ReconnectIfAllowed();
                if (this.OnCloseEvent != null)
                {
                    // Raised asynchronously with the native reason mapped by ConvertErrorCode, so
                    // the handler may run after a reconnect has already begun.
                    this.OnCloseEvent.BeginInvoke(this, this.ConvertErrorCode(reason), null, null);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(Messages.ErrorText.Get(532), ex.ToString());
            }
        }

        /// <summary>
        /// 错误码回调
        /// </summary>
        public override void OnError(CH5Session sender, int errorCode)
        {
            try
            {
                if (this.OnErrorEvent != null)
                {
                    // Also raised asynchronously; codes that ConvertErrorCode does not list arrive
                    // as Unkown.
                    this.OnErrorEvent.BeginInvoke(this, this.ConvertErrorCode(errorCode), null, null);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(Messages.ErrorText.Get(652), ex.ToString());
            }
        }

        /// <summary>
        /// 核心决策
        /// </summary>
        public override void OnCore(CH5Session sender)
        {
            try
            {
                // Handled like OnClose, except that OnCoreEvent carries no reason code.
                this.Connected = false;
                this.Logon = false;
                this.SetLoginPending(false);
                this.ReconnectIfAllowed();
                if (this.OnCoreEvent != null)
                {
                    this.OnCoreEvent.BeginInvoke(this, null, null);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(Messages.ErrorText.Get(772), ex.ToString());
            }
        }

        /// <summary>
        /// 错误码转换
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private H5SDK.ErrorCode ConvertErrorCode(int code)
        {
            H5SDK.ErrorCode result;
            result = H5SDK.ErrorCode.Unkown;
            // Maps native codes: 0 to Successed, -1 to Disconnected, -3 and 1005 both to Timeout,
            // and 1010 to Unauthorized. Every other value, e.g. -2 or 1006, stays Unkown.
            switch (code)
            {
                case 0:
                    result = H5SDK.ErrorCode.Successed; break;
                case -1:
                    result = H5SDK.ErrorCode.Disconnected; break;
                case -3:
                    result = H5SDK.ErrorCode.Timeout; break;
                case 1005:
                    result = H5SDK.ErrorCode.Timeout; break;
                case 1010:
                    result = H5SDK.ErrorCode.Unauthorized; break;
            }
            return result;
        }
    }
}
