/*
 * Wraps a native H5 SDK session behind the ISession interface, forwarding connect, messaging,
 * batch, login and address-list calls to it and turning nonzero native codes into
 * H5SessionException where the wrapper checks them. The same object is registered as the SDK's
 * callback sink in Initialize, so the SDK's OnConnect, OnClose and OnCore callbacks update its
 * connection flags. After a connect, OnConnect asks the SDK to log in, OnSdkLogin queues
 * InvokeOnStartEvent on a pool thread, and that method logs in with account, token or guest
 * credentials from the options before raising the error and start events. Disconnect sets
 * _switchenv so the reconnect attempted in OnClose and OnCore is skipped until an AsyncConnect
 * overload clears it.
 */
#define TRACE

namespace SdkBridge
{
    using h5sdkCSharp;
    using H5MessageFactories;
    using Alnonex.H5.SDK;
    using System;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// One object both receives the native callbacks and serves the public API, so its flags are
    /// written by callbacks and by callers alike; only InvokeOnStartEvent takes a lock.
    /// </summary>
    internal class SessionAdapter : CH5ISdkCallbackInterface, ISession, IDisposable
    {
        /// <summary>
        /// Native session supplied by the creator; Dispose disposes it, and many methods below
        /// throw ArgumentNullException when it is null.
        /// </summary>
        private CH5Session sdkSession;
        /// <summary>
        /// The five delegate fields back the events below; subscriptions go through
        /// compare-and-swap loops, and callbacks invoke them either directly or through
        /// BeginInvoke.
        /// </summary>
        private OnStartEventHandler OnStartEvent1;
        private OnReceivedEventHandler OnReceivedEvent1;
        private OnCloseEventHandler OnCloseEvent1;
        private OnErrorEventHandler OnErrorEvent1;
        private OnCoreEventHandler OnCoreEvent1;
        private bool _Connected;
        private bool _LoggedIn;
        private string _host;
        private ushort _port;
        private ISessionOptions _opts;
        /// <summary>
        /// Read through GetStarted; set true by Initialize and cleared when InvokeOnStartEvent
        /// finishes or when OnClose or OnCore reports a lost connection.
        /// </summary>
        private bool _autoReconnet;
        /// <summary>
        /// Read through GetConnectIndex; SwitchConnectIndex stores a value here only while
        /// Initialize has not yet run.
        /// </summary>
        private int mAddressIndex;
        /// <summary>
        /// Read through GetInitialized; becomes true in Initialize and decides whether
        /// SwitchConnectIndex reaches the SDK.
        /// </summary>
        private bool _noReturn;
        /// <summary>
        /// True after Disconnect and cleared by both AsyncConnect overloads; while true,
        /// ReconnectIfNeeded does nothing.
        /// </summary>
        private bool _switchenv;

        /// <summary>
        /// Does not register callbacks; Initialize must run before SDK events reach this object.
        /// </summary>
        internal SessionAdapter(CH5Session o, SessionSettings s)
        {
            this.sdkSession = o;
            // Stores the settings object itself, so the token and auth id that InvokeOnStartEvent
            // writes back land in the caller's settings.
            this.Options = s;
            // Starts at -1 until SetConnectIndex or a pre-Initialize SwitchConnectIndex stores
            // another value.
            this.SetConnectIndex(-1);
            this._noReturn = false;
            this._switchenv = false;
        }

        public bool Connected
        {
            get { return this._Connected; }
            internal set { this._Connected = value; }
        }

        public bool Logon
        {
            get { return this._LoggedIn; }
            internal set { this._LoggedIn = value; }
        }

        public string PeerIP
        {
            get { return this._host; }
            internal set { this._host = value; }
        }

        public ushort PeerPort
        {
            get { return this._port; }
            internal set { this._port = value; }
        }

        /// <summary>
        /// Only the constructor assigns this; the object it returns is mutated during login.
        /// </summary>
        public ISessionOptions Options
        {
            get { return this._opts; }
            private set { this._opts = value; }
        }

        /// <summary>
        /// True from Initialize until the first InvokeOnStartEvent completes or the connection
        /// drops.
        /// </summary>
        public bool GetStarted()
        {
            return this._autoReconnet;
        }

        private void SetStarted(bool value)
        {
            this._autoReconnet = value;
        }

        public int GetConnectIndex()
        {
            return this.mAddressIndex;
        }

        public void SetConnectIndex(int value)
        {
            this.mAddressIndex = value;
        }

        public bool GetInitialized()
        {
            return this._noReturn;
        }

        private void SetInitialized(bool value)
        {
            this._noReturn = value;
        }

        private bool GetManualDisconnect()
        {
            return this._switchenv;
        }

        private void SetManualDisconnect(bool value)
        {
            this._switchenv = value;
        }

        public event OnStartEventHandler OnStartEvent
        {
            // Compare-and-swap loop: build the combined delegate from a snapshot and publish it
            // only if the field still holds that snapshot; otherwise retry with the value another
            // thread wrote, so concurrent subscriptions are not lost. The other four events repeat
            // this pattern.
            add
            {
                OnStartEventHandler snapshot;
                OnStartEventHandler current = this.OnStartEvent1;
                do
                {
                    snapshot = current;
                    OnStartEventHandler updated = (OnStartEventHandler) Delegate.Combine(snapshot, value);
                    current = Interlocked.CompareExchange<OnStartEventHandler>(ref this.OnStartEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
            // Delegate.Remove drops the last matching entry in the invocation list and leaves the
            // list unchanged when the handler is absent, so removing an unknown handler is
            // harmless.
            remove
            {
                OnStartEventHandler snapshot;
                OnStartEventHandler current = this.OnStartEvent1;
                do
                {
                    snapshot = current;
                    OnStartEventHandler updated = (OnStartEventHandler) Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange<OnStartEventHandler>(ref this.OnStartEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
        }

        public event OnReceivedEventHandler OnReceivedEvent
        {
            add
            {
                OnReceivedEventHandler snapshot;
                OnReceivedEventHandler current = this.OnReceivedEvent1;
                do
                {
                    snapshot = current;
                    OnReceivedEventHandler updated = (OnReceivedEventHandler) Delegate.Combine(snapshot, value);
                    current = Interlocked.CompareExchange<OnReceivedEventHandler>(ref this.OnReceivedEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
            remove
            {
                OnReceivedEventHandler snapshot;
                OnReceivedEventHandler current = this.OnReceivedEvent1;
                do
                {
                    snapshot = current;
                    OnReceivedEventHandler updated = (OnReceivedEventHandler) Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange<OnReceivedEventHandler>(ref this.OnReceivedEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
        }

        public event OnCloseEventHandler OnCloseEvent
        {
            add
            {
                OnCloseEventHandler snapshot;
                OnCloseEventHandler current = this.OnCloseEvent1;
                do
                {
                    snapshot = current;
                    OnCloseEventHandler updated = (OnCloseEventHandler) Delegate.Combine(snapshot, value);
                    current = Interlocked.CompareExchange<OnCloseEventHandler>(ref this.OnCloseEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
            remove
            {
                OnCloseEventHandler snapshot;
                OnCloseEventHandler current = this.OnCloseEvent1;
                do
                {
                    snapshot = current;
                    OnCloseEventHandler updated = (OnCloseEventHandler) Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange<OnCloseEventHandler>(ref this.OnCloseEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
        }

        public event OnErrorEventHandler OnErrorEvent
        {
            add
            {
                OnErrorEventHandler snapshot;
                OnErrorEventHandler current = this.OnErrorEvent1;
                do
                {
                    snapshot = current;
                    OnErrorEventHandler updated = (OnErrorEventHandler) Delegate.Combine(snapshot, value);
                    current = Interlocked.CompareExchange<OnErrorEventHandler>(ref this.OnErrorEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
            remove
            {
                OnErrorEventHandler snapshot;
                OnErrorEventHandler current = this.OnErrorEvent1;
                do
                {
                    snapshot = current;
                    OnErrorEventHandler updated = (OnErrorEventHandler) Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange<OnErrorEventHandler>(ref this.OnErrorEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
        }

        public event OnCoreEventHandler OnCoreEvent
        {
            add
            {
                OnCoreEventHandler snapshot;
                OnCoreEventHandler current = this.OnCoreEvent1;
                do
                {
                    snapshot = current;
                    OnCoreEventHandler updated = (OnCoreEventHandler) Delegate.Combine(snapshot, value);
                    current = Interlocked.CompareExchange<OnCoreEventHandler>(ref this.OnCoreEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
            remove
            {
                OnCoreEventHandler snapshot;
                OnCoreEventHandler current = this.OnCoreEvent1;
                do
                {
                    snapshot = current;
                    OnCoreEventHandler updated = (OnCoreEventHandler) Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange<OnCoreEventHandler>(ref this.OnCoreEvent1, updated, snapshot);
                }
                while (current != snapshot);
            }
        }

        /// <summary>
        /// Disposes only the native session; flags, subscribers and the callback registration are
        /// left as they are.
        /// </summary>
        public void Dispose()
        {
            this.sdkSession.Dispose();
        }

        public void Initialize()
        {
            // Registers this instance so the SDK routes its OnConnect, OnReceived, OnClose,
            // OnError and OnCore callbacks to the overrides below.
            int error = this.sdkSession.SetCallback(this);
            this.Connected = false;
            this.Logon = false;
            this._autoReconnet = true;
            // From here on SwitchConnectIndex forwards to the SDK instead of recording the index
            // locally.
            this._noReturn = true;
        }

        /// <summary>
        /// Returns null when the SDK cannot create the message, so callers must check before use.
        /// </summary>
        public IHsCommMessage CreateMessage(int func, int realm, int timeout)
        {
            NativeCommMessage sdkMesg = this.sdkSession.CreateMessage(func, realm, timeout);
            if (sdkMesg != null)
            {
                return new HsCommMessage(sdkMesg);
            }
            return null;
        }

        /// <summary>
        /// The request must be an HsCommMessage; any other implementation makes the cast yield null
        /// and the ToSdk call throw. The default timeout 0x2710 is passed through unchanged.
        /// </summary>
        public IHsCommMessage SyncCall(IHsCommMessage req, int nTimeOut = 0x2710)
        {
            // Empty native answer for the SDK to fill; on success the returned wrapper owns it.
            NativeCommMessage ans = new NativeCommMessage();
            int errCode = this.sdkSession.SyncCall((req as HsCommMessage).ToSdk(), ans, nTimeOut);
            if (errCode != 0)
            {
                // Disposed before throwing because no wrapper will take ownership of it on the
                // error path.
                ans.Dispose();
                throw new H5SessionException(errCode, ErrorTextProvider.GetString(errCode));
            }
            return new HsCommMessage(ans);
        }

        public void AsyncSend(IHsCommMessage req)
        {
            // Only the code returned by the send call itself is checked here; nonzero values
            // become H5SessionException with text from ErrorTextProvider.
            int errCode = this.sdkSession.AsyncSend((req as HsCommMessage).ToSdk());
            if (errCode != 0)
            {
                throw new H5SessionException(errCode, ErrorTextProvider.GetString(errCode));
            }
        }

        public IHsComMessageFactory GetMessageFactory()
        {
            CH5IHsComMessageFactory sdkFactory = this.sdkSession.GetMessageFactory();
            if (sdkFactory != null)
            {
                return new MessageFactoryWrapper(sdkFactory);
            }
            return null;
        }

        public void AsyncConnect()
        {
            // Clearing the flag first re-enables reconnection from OnClose and OnCore after an
            // earlier Disconnect.
            this._switchenv = false;
            int errCode = this.sdkSession.AsyncConnect();
            if (errCode != 0)
            {
                throw new H5SessionException(errCode, ErrorTextProvider.GetString(errCode));
            }
        }

        /// <summary>
        /// Called from OnClose and OnCore; it throws on a nonzero code, and those callbacks then
        /// trace the exception without raising their own event.
        /// </summary>
        public void ReconnectIfNeeded()
        {
            if (!this._switchenv)
            {
                int errCode = this.sdkSession.AsyncConnect();
                if (errCode != 0)
                {
                    throw new H5SessionException(errCode, ErrorTextProvider.GetString(errCode));
                }
            }
        }

        /// <summary>
        /// Same as AsyncConnect but targets an explicit host and port through AsyncConnectEx.
        /// </summary>
        public void AsyncConnect(string host, ushort port)
        {
            this._switchenv = false;
            int errCode = this.sdkSession.AsyncConnectEx(host, port);
            if (errCode != 0)
            {
                throw new H5SessionException(errCode, ErrorTextProvider.GetString(errCode));
            }
        }

        public long GetTemplateFeature(int func, int version, int realm)
        {
            return this.sdkSession.GetTemplateFeature(func, version, realm);
        }

        public IHsCommMessage CreateBatchMessage()
        {
            NativeCommMessage sdkMesg = this.sdkSession.CreateBatchMessage();
            if (sdkMesg != null)
            {
                return new HsCommMessage(sdkMesg);
            }
            return null;
        }

        /// <summary>
        /// Returns the raw SDK code instead of throwing; both arguments must be HsCommMessage
        /// instances.
        /// </summary>
        public int AddMessagetoBatch(IHsCommMessage batch, IHsCommMessage mesg)
        {
            return this.sdkSession.AddMessagetoBatch((batch as HsCommMessage).ToSdk(), (mesg as HsCommMessage).ToSdk());
        }

        public IAnsBatch GetBatchInfo(IHsCommMessage req)
        {
            // This null guard, repeated in the methods below, throws ArgumentNullException with no
            // parameter name.
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            CH5AnsBatch sdkMesg = this.sdkSession.GetBatchInfo((req as HsCommMessage).ToSdk());
            if (sdkMesg != null)
            {
                return new AnsBatchWrapper(sdkMesg);
            }
            return null;
        }

        /// <summary>
        /// Returns the SDK's code unchanged; callers decide what a nonzero value means.
        /// </summary>
        internal int SetAppInfo(string appname, string appversion)
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            return this.sdkSession.SetAppInfo(appname, appversion);
        }

        public IRegisterAnsInfo RegisterUser(string userName, string password, string confirmPsw, string yybid)
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            // A null answer from the SDK is passed on as null rather than as an error.
            CH5RegisterAnsInfo sdkMesg = this.sdkSession.RegisterUser(userName, password, confirmPsw, yybid);
            if (sdkMesg != null)
            {
                return new RegisterAnsInfoWrapper(sdkMesg);
            }
            return null;
        }


        /// <summary>
        /// InvokeOnStartEvent also uses this for guest login by passing empty user name and
        /// password.
        /// </summary>
        public ILoginAnsInfo LoginByUser(string userName, string password, string imei = null)
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            CH5LoginAnsInfo sdkMesg = this.sdkSession.LoginByUser(userName, password, imei);
            if (sdkMesg != null)
            {
                return new LoginAnsInfo(sdkMesg);
            }
            return null;
        }

        public ILoginAnsInfo LoginByToken(string userToken, string authId, string imei = null)
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            CH5LoginAnsInfo sdkMesg = this.sdkSession.LoginByToken(userToken, authId, imei);
            if (sdkMesg != null)
            {
                return new LoginAnsInfo(sdkMesg);
            }
            return null;
        }


        public int SwitchConnectIndex(int AddressIndex)
        {
            // Before Initialize the index is only remembered and 0 reported: SwitchConnectIndex(2)
            // makes GetConnectIndex return 2 without touching the SDK. Afterwards the SDK performs
            // the switch and its code is returned, and mAddressIndex is left unchanged.
            if (!this._noReturn)
            {
                this.SetConnectIndex(AddressIndex);
                return 0;
            }
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            return this.sdkSession.SwitchConnectIndex(AddressIndex);
        }

        /// <summary>
        /// This and the address methods below return the SDK's status code without turning it into
        /// an exception.
        /// </summary>
        public int AddIpAndPort(string server, ushort port)
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            return this.sdkSession.AddIpAndPort(server, port);
        }

        public int ChangeIpAndPort(int AddressIndex, string server, ushort port)
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            return this.sdkSession.ChangeIpAndPort(AddressIndex, server, port);
        }

        /// <summary>
        /// The SDK writes the address at that index back through the two ref parameters.
        /// </summary>
        public int GetIpAndPort(int AddressIndex, ref string server, ref ushort port)
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            return this.sdkSession.GetIpAndPort(AddressIndex, ref server, ref port);
        }

        public int GetAddressCount()
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            return this.sdkSession.GetAddressCount();
        }

        /// <summary>
        /// Leaves the Logon flag untouched; only the callbacks change it.
        /// </summary>
        public int Logout()
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            return this.sdkSession.Logout();
        }

        /// <remarks>
        /// <para>Disconnect指示主动断开.此时不会出发重连操作.如果要使用重连,使用AsyncConnect</para>
        /// </remarks>
        public int Disconnect()
        {
            if (this.sdkSession == null)
            {
                throw new ArgumentNullException();
            }
            // Set before the SDK call so any OnClose or OnCore that follows already sees it and
            // skips reconnection.
            this._switchenv = true;
            return this.sdkSession.Disconnect();
        }

        /// <summary>
        /// 连接成功事件调用的方法
        /// </summary>
        private void InvokeOnStartEvent()
        {
            // Each OnSdkLogin queues a separate run on the thread pool; the lock keeps two runs
            // from logging in and updating the options at once.
            lock (this)
            {
                try
                {
                    ILoginAnsInfo userInfo = null;
                    // Account login needs both user name and password; otherwise both token and
                    // auth id select token login; anything else falls through to a guest login
                    // with empty credentials.
                    if (!string.IsNullOrEmpty(this._opts.UserName) && !string.IsNullOrEmpty(this._opts.Password))
                    {
                        //使用帐号登陆
                        userInfo = this.LoginByUser(this._opts.UserName, this._opts.Password, this._opts.Imei);
                    }
                    else if (!string.IsNullOrEmpty(this._opts.UserToken) && !string.IsNullOrEmpty(this._opts.AuthId))
                    {
                        //使用UToken登陆
                        userInfo = this.LoginByToken(this._opts.UserToken, this._opts.AuthId, this._opts.Imei);
                    }
                    else
                    {
                        //游客登陆
                        userInfo = this.LoginByUser(string.Empty, string.Empty, this._opts.Imei);
                    }
                    //检查登陆状态
                    this.Logon = (userInfo != null) && !userInfo.HasError;
                    // Logon is true only for a non-null answer without HasError; a null answer
                    // counts as failure.
                    if (this.Logon)
                    {
                        //如果已登陆,获取UserToken和Authid
                        this._opts.UserToken = userInfo.Token;
                        // Storing the returned token means that after a successful guest login
                        // with empty account fields, the next reconnect takes the token branch
                        // instead of logging in as a guest again.
                        this._opts.AuthId = userInfo.AuthId;
                    }
                    else
                    {
                        // Failure is reported synchronously with Unauthorized before the start
                        // event, which is raised whatever the login result.
                        if (this.OnErrorEvent1 != null)
                        {
                            this.OnErrorEvent1(this, H5SDK.ErrorCode.Unauthorized);
                        }
                    }
                    if (this.OnStartEvent1 != null)
                    {
                        this.OnStartEvent1(this);
                    }
                    // Cleared only after start handlers return; if a handler throws, the catch
                    // below leaves the flag as it was.
                    this._autoReconnet = false;
                }
                catch (Exception exception)
                {
                    // Exceptions from login and from either event's handlers end here and are only
                    // traced.
                    Trace.WriteLine("Connection::InvokeOnStartEvent error: ", exception.ToString());
                }
            }
        }

        /// <summary>
        /// 连接成功-SDK回调
        /// </summary>
        /// <param name="session">会话</param>
        /// <param name="peeraddr">对端addr</param>
        /// <param name="peerport">对端port</param>
        /// <param name="localaddr">本端addr</param>
        /// <param name="localport">本端port</param>
        public override void OnConnect(CH5Session session, string peeraddr, int peerport, string localaddr, int localport)
        {
            try
            {
                // Flags and peer address are recorded before login so handlers of later events see
                // them.
                this.Connected = true;
                this.PeerIP = peeraddr;
                this.PeerPort = (ushort)peerport;
                // Asks the SDK to log in, passing ReconnInterval multiplied by 0x3e8; the SDK
                // answers through OnSdkLogin.
                this.sdkSession.AsyncSdkLogin(this.Options.ReconnInterval * 0x3e8);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Connection::OnConnect error: ", exception.ToString());
            }
        }

		/// <summary>
		/// 调用login方法
		/// </summary>
		/// <param name="session"></param>
        public override void OnSdkLogin(CH5Session session)
        {
            try
            {
                Action userAction = this.InvokeOnStartEvent;
                // BeginInvoke runs InvokeOnStartEvent on a pool thread so this callback returns
                // without waiting for the synchronous login calls.
                userAction.BeginInvoke(null, null);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Connection::OnSdkLogin error: ", exception.ToString());
            }
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        /// <param name="session">会话</param>
        /// <param name="message">接收消息</param>
        public override void OnReceived(CH5Session session, NativeCommMessage message)
        {
            try
            {
                // With subscribers, the native message is wrapped and handed to them; when
                // H5SDK.AutoRelease is set it is disposed once they return, so handlers must not
                // keep it.
                if (this.OnReceivedEvent1 != null)
                {
                    var commMessage = new HsCommMessage(message);
                    this.OnReceivedEvent1(this, commMessage);
                    if (H5SDK.AutoRelease)
                    {
                        commMessage.Dispose();
                    }
                }
                else
                {
                    // With no subscribers the message is released at once, since nothing else will
                    // take it.
                    message.Clear();
                    message.Dispose();
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Connection::OnMessage error: ", exception.ToString());
            }
        }

        /// <summary>
        /// 关闭事件-SDK回调
        /// </summary>
        /// <param name="session">会话</param>
        /// <param name="code">代码</param>
        public override void OnClose(CH5Session session, int code)
        {
            try
            {
                // Flags are reset and reconnection is tried before handlers are notified; the
                // close handlers then run asynchronously with the translated code.
                this.Connected = false;
                this.Logon = false;
                this._autoReconnet = false;
                this.ReconnectIfNeeded();
                if (this.OnCloseEvent1 != null)
                {
                    this.OnCloseEvent1.BeginInvoke(this, this.TransCloseErrorCode(code), null, null);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Connection::OnClose error: ", exception.ToString());
            }
        }

        /// <summary>
        /// 错误事件-SDK回调
        /// </summary>
        /// <param name="session">会话</param>
        /// <param name="code">代码</param>
        public override void OnError(CH5Session session, int code)
        {
            try
            {
                // Error codes go through the same translation as close codes.
                if (this.OnErrorEvent1 != null)
                {
                    this.OnErrorEvent1.BeginInvoke(this, this.TransCloseErrorCode(code), null, null);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Connection::OnError error: ", exception.ToString());
            }
        }

        /// <summary>
        /// 断开事件-SDK回调
        /// </summary>
        /// <param name="session">会话</param>
        public override void OnCore(CH5Session session)
        {
            try
            {
                // Same sequence as OnClose, but the handlers receive no code.
                this.Connected = false;
                this.Logon = false;
                this._autoReconnet = false;
                this.ReconnectIfNeeded();
                if (this.OnCoreEvent1 != null)
                {
                    this.OnCoreEvent1.BeginInvoke(this, null, null);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Connection::OnCore error: ", exception.ToString());
            }
        }

        /// <summary>
        /// 装换断开代码
        /// </summary>
        /// <param name="code">代码</param>
        /// <returns></returns>
        private H5SDK.ErrorCode TransCloseErrorCode(int code)
        {
            // Codes that match no case, including -2, keep this default: 7 yields Unkown, while
            // 1005 and -3 both yield Timeout and 0x3F2 yields Unauthorized.
            H5SDK.ErrorCode result = H5SDK.ErrorCode.Unkown;
            switch (code)
            {
                case 0:
                    return H5SDK.ErrorCode.Successed;

                case -1:
                    return H5SDK.ErrorCode.Disconnected;

                case -3:
                    return H5SDK.ErrorCode.Timeout;
                case 1005:
                    return H5SDK.ErrorCode.Timeout;

                case 0x3F2:
                    return H5SDK.ErrorCode.Unauthorized;

                case -2:
                    break;
            }
            return result;
        }
    }
}
