/*
 * Exchanges WM_COPYDATA messages with another desktop process so that it can query this
 * application's credit accounts. BindWindow hooks a WPF window's message loop and broadcasts the
 * window handle, then repeats the broadcast every ten seconds. The peer's handles are learned from
 * the two registered messages: DesHandle receives query replies and account lists, and _targetHwnd
 * receives RPA messages. Incoming WM_COPYDATA payloads are copied on the UI thread and dispatched
 * by their dwData id to thread-pool handlers. Each handler parses JSON, queries the trade API
 * through the resolved CreUser and sends a lowercased JSON reply carrying the same id.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Timer = System.Timers.Timer;

namespace Bribebex.PTrade.Shell
{

    /// <summary>
    /// Construct only after the IoC container can resolve IEventAggregator and IGlobal, and call
    /// BindWindow once the window's native handle exists; until then nothing is hooked and the
    /// timer does not run.
    /// </summary>
    public class WindowsMessageService
    {
        /// <summary>
        /// Standard Win32 message id for WM_COPYDATA; it is used for every payload sent or received
        /// here, while the registered messages only carry window handles.
        /// </summary>
        private const uint WM_COPYDATA = 0x004A;

        /// <summary>
        /// Native handle of the bound window, set by BindWindow and sent as lParam in every
        /// broadcast so that peers know where to send their data.
        /// </summary>
        private nint _myHandle;
        public nint MyHandle
        {
            get => _myHandle;
            private set => _myHandle = value;
        }
        /// <summary>
        /// Peer handle learned from _wmCopyData broadcasts; query replies and the account list go
        /// here, so sends before any broadcast arrives target a zero handle.
        /// </summary>
        private nint _desHandle;

        public nint DesHandle
        {
            get => _desHandle;
            private set => _desHandle = value;
        }
        /// <summary>
        /// Window passed to BindWindow, kept so that the hooked window stays reachable from this
        /// service.
        /// </summary>
        private Window _myWindow;
        public Window MyWindow
        {
            get => _myWindow;
            set => _myWindow = value;
        }

        //广播消息标识
        private readonly uint _wmCopyData;

        //唯一通讯标识
        private readonly uint _wmUnique;

        //目的窗体
        private nint _targetHwnd;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so RefreshWindow's
        /// broadcasts run off the UI thread.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// The ref COPYDATASTRUCT parameter lets the marshaller build the native struct, including
        /// an ANSI copy of lpData, for the duration of the call.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(nint hwnd, uint wMsg, int wParam, ref COPYDATASTRUCT lParam);


        /// <summary>
        /// PostMessage queues the message and returns at once, so broadcasting does not wait on any
        /// receiver.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PostMessage(nint hWnd, uint msg, int wParam, nint lParam);

        /// <summary>
        /// The same string yields the same message id in every process of the session, which is how
        /// both sides agree on the custom broadcast ids.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint RegisterWindowMessage(string Message);

        /// <summary>
        /// A flags value of 1 adds the message to the process filter, so it is accepted even from
        /// processes with a lower integrity level.
        /// </summary>
        [DllImport("user32")]
        public static extern bool ChangeWindowMessageFilter(uint msg, int flags);


        private readonly IEventAggregator _eventAggregator;
        private readonly Global _global;

        public WindowsMessageService()
        {
            // Dependencies are resolved from the service locator at construction time, so the
            // container must already be configured.
            _eventAggregator = IoC.Get<IEventAggregator>();
            // The cast assumes the registered IGlobal is the concrete Global; otherwise
            // construction throws InvalidCastException.
            _global = (Global)IoC.Get<IGlobal>();

            // 这两个代码可以保证不同进程的同名函数能互相通讯
            _wmCopyData = RegisterWindowMessage("BribebexOVOMessageKey");
            // Registered separately from the key above: broadcasts of this id set _targetHwnd for
            // RPA traffic, while the other id sets DesHandle.
            _wmUnique = RegisterWindowMessage("BribebexOVOMessageKeyV2");

            // Basket RPA events published anywhere in the application are forwarded to the peer as
            // message id 100.
            _eventAggregator.GetEvent<PubSubEvent<BasketEntrustRAPMeaasge>>()
                .Subscribe(Handle_BasketEntrustRAPMeaasge);

            // Logging in or changing the set of accounts resends the credit fund-account list so
            // that the peer stays current.
            MultiAccountService.Instance.OnAutoLogined += SendBackWindowMessage;
            MultiAccountService.Instance.OnMultiAccountChange += SendBackWindowMessage;

            //添加监听 才可以再程序中接收到这些消息的通知
            ChangeWindowMessageFilter(_wmCopyData, 1);
            // All three ids must pass the filter: the two broadcasts carry the peer handles and
            // WM_COPYDATA carries the payloads.
            ChangeWindowMessageFilter(WM_COPYDATA, 1);
            ChangeWindowMessageFilter(_wmUnique, 1);
            _timer = new Timer();
            // 10000 ms, so once started the handle is rebroadcast every ten seconds, letting peers
            // that start later still find this window.
            _timer.Interval = 10000;
            // The timer is only configured here; BindWindow starts it.
            _timer.Elapsed += RefreshWindow;
        }

        public bool BindWindow(Window win)
        {
            // WindowInteropHelper.Handle is zero if the window's native source has not been
            // created yet, which makes AddWndProcHook fail below.
            MyHandle = new WindowInteropHelper(win).Handle;

            LogHelper.LogInfo($"QT软件窗口句柄{((IntPtr)MyHandle).ToInt32()}", null);

            MyWindow = win;

            // Hooking must succeed before the handle is broadcast, otherwise peers would send to a
            // window that never reads their messages.
            var result = AddWndProcHook(win, MyHandle);

            if (!result)
            {
                // Thrown instead of returning false, so callers only ever see true or an
                // exception.
                throw new Exception("QT软件该窗口句柄异常");
            }
            // Broadcasts once right away; the timer then repeats this every interval.
            BoardCastMessage();
            _timer.Start();
            return true;
        }

        //发送广播消息
        public void BoardCastMessage()
        {
            //以下两个函数都是用来广播消息的，可以让其他进程知道本窗口句柄值
            //向其他窗口发送本窗口句柄广播消息
            PostMessage(0xffff, _wmCopyData, 20200818, MyHandle);

            //向其他窗口发送本窗口句柄广播消息
            PostMessage(0xffff, _wmUnique, 20200818, MyHandle);
        }

        //发送windowmessage消息
        private void SendMessage(string sendStr, long msgId, nint targetHdl)
        {
            // Windwos 自定义消息实例
            var cds = new COPYDATASTRUCT();
            // dwData carries the message id that the receiver's switch uses to pick a handler,
            // such as 1 to 4, 100, or 0 for the account list.
            cds.dwData = (nint)msgId;
            // The byte count is taken in Encoding.Default to match the ANSI marshalling of lpData,
            // plus 1 for the terminating null; "abc" gives 3 + 1 = 4.
            cds.cbData = System.Text.Encoding.Default.GetBytes(sendStr).Length + 1;
            cds.lpData = sendStr;

            //发送字符串到目标线程
            SendMessage(targetHdl, WM_COPYDATA, 20200818, ref cds);
            // SendMessage blocks until the target window has processed the message, so this log
            // line runs after delivery or failure.
            LogHelper.LogInfo($"QT发送消息{msgId}:{sendStr}");
        }

        /// <summary>
        /// Timer callback; it ignores its arguments and only rebroadcasts this window's handle.
        /// </summary>
        private void RefreshWindow(Object sender, System.Timers.ElapsedEventArgs e)
        {
            BoardCastMessage();
        }

        private bool AddWndProcHook(Window win, nint handle)
        {
            // A null window or zero handle means there is no message loop to hook, which
            // BindWindow turns into an exception.
            if (win == null || handle == IntPtr.Zero)
            {
                return false;
            }


            // FromHwnd returns null when the handle does not belong to a WPF HwndSource in this
            // process.
            var source = HwndSource.FromHwnd(handle);
            if (source == null)
            {
                return false;
            }

            // Hook now sees every message sent to the window before WPF handles it.
            source.AddHook(Hook);
            return true;
        }

        /// <summary>
        /// 消息API
        /// </summary>
        private nint Hook(nint sender, int msg, nint wParam, nint lParam, ref bool handled)
        {
            //对所有窗体消息做处理。
            //判定如果是可接受的广播消息
            if (msg == _wmCopyData && lParam != MyHandle && (long)wParam != 20200818)
            {
                //保存目的窗体句柄，在需要的时候可以向这个窗体发送消息
                //将接收和发送者窗体都连接起来，以便知道互相都接受哪些消息
                //以便要发送消息的时候知道发送给谁

                var temp = (long)DesHandle;
                // The latest broadcaster replaces the previous peer; the old value is compared
                // below so that only a change triggers a resend.
                DesHandle = lParam;
                handled = true;
                // Resending only on a change avoids answering every ten-second broadcast from the
                // same peer with a new account list.
                if (temp != DesHandle)
                {
                    SendBackWindowMessage();
                }
            }

            // A separate if, not else-if: registered ids never equal WM_COPYDATA, because
            // RegisterWindowMessage returns values from 0xC000 upward, so at most one branch
            // applies per message.
            if (msg == _wmUnique && lParam != MyHandle)
            {
                _targetHwnd = lParam;
                handled = true;
            }
            else if (msg == WM_COPYDATA)
            {
                // The native COPYDATASTRUCT is only valid while this message is being handled, so
                // it is copied into a managed struct with its string here on the UI thread before
                // work moves to the thread pool.
                var cds = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));

                LogHelper.LogInfo($"PTRADE收到消息{cds.dwData}:{cds.lpData}");

                // The handlers run on the thread pool, so SendMessage returns to the sender
                // without waiting for the trade queries.
                RunReadFromClientThread(cds);
                handled = true;   //此消息和以后不再接受处理
            }

            // Zero is returned for every message; whether WPF keeps processing depends only on
            // handled.
            return IntPtr.Zero;
        }
        private void RunReadFromClientThread(COPYDATASTRUCT data)
        {
            // Each handler is async void, so this task completes at the handler's first await, and
            // errors stay inside the handler.
            System.Threading.Tasks.Task.Run(() =>
            {
                switch (data.dwData)
                {
                    // Ids 1 and 2 share a handler, which reads dwData to choose buy (1) or sell
                    // (2); ids not listed are dropped.
                    case 1:
                    case 2:
                        HandleMaxAmountQuery(data);
                        break;
                    case 3:
                        HandleCreditAssetQuery(data);
                        break;
                    case 4:
                        HandleMaxSellAmountQuery(data);
                        break;
                    // Id 100 is also the id used outbound for basket RPA messages to _targetHwnd.
                    case 100:
                        HandleRpaMessage(data);
                        break;
                }
            });
        }

        /// <summary>
        /// Answers ids 1 and 2 with an enable amount: -1 when no credit user or stock account is
        /// found, 0 when the query fails, otherwise the queried amount, always tagged with the
        /// request's Send_ID.
        /// </summary>
        private async void HandleMaxAmountQuery(COPYDATASTRUCT data)
        {
            try
            {
            var msg = JsonConvert.DeserializeObject<OplusWindowMessageInfo>(data.lpData);

            var user = GetCreUser(msg.Fund_Account);
            var returnMsg = new PTradeWindowMessageInfo();
            // The direction comes from the message id rather than the payload, so it overrides
            // whatever EntrustBs the JSON held.
            msg.EntrustBs = data.dwData == 1 ? '1' : '2';
            if (user == null)
            {
                returnMsg.Send_Id = msg.Send_ID;
                returnMsg.Enable_Amount = (-1).ToString();
            }
            else if (msg.Entrust_Type == 'A')
            {
                // Type 'A' needs both the related securities user and the credit user's stock
                // account for the requested exchange; a missing one answers -1.
                var secuUser = MultiAccountService.GetRelatedSecuUser(user.ClientId, false) as SecuUser;
                var secuStockAccount = secuUser?.TradeData.StockAccountInfos?.FirstOrDefault(e => e.ExchangeType == msg.Exchange_Type);
                // If the credit user has no stock account list this stays a fresh response
                // instance, and the check below decides based on its StockAccount.
                var creStockAccount = new StockAccountQryResponse();
                if (user.TradeData.StockAccountInfos != null)
                {
                    creStockAccount = user.TradeData.StockAccountInfos?.FirstOrDefault(e => e.ExchangeType == msg.Exchange_Type);
                }

                if (secuUser == null || string.IsNullOrEmpty(secuStockAccount?.StockAccount) || string.IsNullOrEmpty(creStockAccount?.StockAccount))
                {
                    returnMsg.Enable_Amount = (-1).ToString();
                    returnMsg.Send_Id = msg.Send_ID;
                }
                else
                {
                    // The request's EntrustBs is fixed to '1' whatever direction the message id
                    // gave.
                    var req = new CrdtAssureEnableRequest(user)
                    {
                        ExchangeType = msg.Exchange_Type,
                        StockCode = msg.Stock_Code,
                        StockAccount = creStockAccount.StockAccount,
                        EntrustBs = '1',
                        AccountCode = msg.Account_Code
                    };
                    var amount = await CompanyService.Instance.GetCompany(user).GetCrdtAssureEnable(req, secuUser, secuStockAccount.StockAccount);
                    // A null amount is answered as "0", not -1, so the peer can tell a lookup
                    // failure from a missing value.
                    returnMsg.Enable_Amount = amount.HasValue ? amount.ToString() : 0.ToString();
                    returnMsg.Send_Id = msg.Send_ID;
                }
            }
            else
            {
                if (msg.EntrustBs == '2')
                {
                    // For sells on this path the entrust type is switched to '7' before the
                    // maximum-amount query.
                    msg.Entrust_Type = '7';
                }

                var rsp = await QueryMaxEntrustAmount(user, msg);
                if (rsp.HasError)
                {
                    returnMsg.Send_Id = msg.Send_ID;
                    returnMsg.Enable_Amount = 0.ToString();
                }
                else
                {
                    returnMsg.Send_Id = msg.Send_ID;
                    // Even for sells the amount comes from EnableBuyAmount of the max-buy
                    // response.
                    returnMsg.Enable_Amount = rsp.Response.EnableBuyAmount.ToString();
                }
            }



            // ToLower applies to the whole JSON text, names and values alike, so a property
            // Send_Id is sent as "send_id" and any letters in values are lowercased too.
            var returnStr = JsonConvert.SerializeObject(returnMsg).ToLower();

            // The reply reuses the incoming dwData, so the peer can match it to its query type.
            SendMessage(returnStr, data.dwData, DesHandle);
            }
            catch (Exception ex)
            {
                LogHelper.LogInfo($"QT处理消息{data.dwData}异常:{ex}");
            }
        }



        /// <summary>
        /// Answers id 3 either with a transferable amount, when the direction is 资金减少, or with the
        /// full credit asset picture; missing user, failed query or no matching record all yield -1
        /// in the main balance fields.
        /// </summary>
        private async void HandleCreditAssetQuery(COPYDATASTRUCT data)
        {
            try
            {
            var msg = JsonConvert.DeserializeObject<OplusWindowMessageInfo>(data.lpData);
            var user = GetCreUser(msg.Fund_Account);
            var returnMsg = new AssetWinMessage();
            if (user == null)
            {
                returnMsg.Send_Id = msg.Send_ID;
                returnMsg.Acc_Assure_Ratio = (-1).ToString();
                returnMsg.Credit_Balance = (-1).ToString();
                returnMsg.Finance_Bail_Balance = (-1).ToString();
                returnMsg.Finance_Enable_Balance = (-1).ToString();
                returnMsg.Fund_Asset = (-1).ToString();
                returnMsg.Interest_Debit = (-1).ToString();
                returnMsg.Shortsell_Bail_Balance = (-1).ToString();
                returnMsg.Shortsell_Enable_Balance = (-1).ToString();

            }
            else
            {
                // Only this exact direction string selects the transfer-amount query; any other
                // value, including null, falls through to the asset query.
                if (msg.C_Entrust_Direction == "资金减少")
                {
                    //融资融券资产查询
                    msg.EntrustBs = '2';
                    msg.Entrust_Prop = "5";
                    msg.Entrust_Type = '9';
                    msg.CashGroup_Prop = '1';
                    // On this path the reply carries only Send_Id and Enable_Turnout_Amount; the
                    // other asset fields are left at their defaults.
                    var res = await QueryMaxUnEntransAmount(user, msg);
                    if (res.HasError)
                    {
                        returnMsg.Enable_Turnout_Amount = (-1).ToString();
                        returnMsg.Send_Id = msg.Send_ID;

                    }
                    else
                    {
                        returnMsg.Enable_Turnout_Amount = res.Response.EnableAmount.ToString();
                        returnMsg.Send_Id = msg.Send_ID;
                    }
                }
                else
                {
                    var res = await CompanyService.Instance.GetCompany(user).GetCreditAssetInfos(msg.Account_Code);
                    if (res.HasError)
                    {
                        returnMsg.Send_Id = msg.Send_ID;
                        returnMsg.Acc_Assure_Ratio = (-1).ToString();
                        returnMsg.Credit_Balance = (-1).ToString();
                        returnMsg.Finance_Bail_Balance = (-1).ToString();
                        returnMsg.Finance_Enable_Balance = (-1).ToString();
                        returnMsg.Fund_Asset = (-1).ToString();
                        returnMsg.Interest_Debit = (-1).ToString();
                        returnMsg.Shortsell_Bail_Balance = (-1).ToString();
                        returnMsg.Shortsell_Enable_Balance = (-1).ToString();

                    }
                    else
                    {
                        // A Virtual node receives results for several accounts, so the record
                        // whose AccountCode matches is picked; with no match Response becomes null
                        // and the -1 branch answers.
                        if (user.NodeType == NodeType.Virtual && res.Result.Count > 0)  // 多账户：母账户虚拟身份，需要自己查找
                        {
                            res.Response = res.Result.Where(e => e.AccountCode == msg.Account_Code).FirstOrDefault();
                        }
                        if (res.Response == null)
                        {
                            returnMsg.Send_Id = msg.Send_ID;
                            returnMsg.Acc_Assure_Ratio = (-1).ToString();
                            returnMsg.Credit_Balance = (-1).ToString();
                            returnMsg.Finance_Bail_Balance = (-1).ToString();
                            returnMsg.Finance_Enable_Balance = (-1).ToString();
                            returnMsg.Fund_Asset = (-1).ToString();
                            returnMsg.Interest_Debit = (-1).ToString();
                            returnMsg.Shortsell_Bail_Balance = (-1).ToString();
                            returnMsg.Shortsell_Enable_Balance = (-1).ToString();
                        }
                        else
                        {
                            returnMsg.Send_Id = msg.Send_ID;
                            returnMsg.Finance_Max_Quota = res.Response.FinMaxQuota.ToString();
                            returnMsg.Shortsell_Max_Quota = res.Response.SloMaxQuota.ToString();
                            returnMsg.Assure_Asset = res.Response.AssureAsset.ToString();
                            returnMsg.Interest_Debit = res.Response.SumCompactInterest.ToString();
                            returnMsg.Fare_Debit = res.Response.OtherFare.ToString();
                            returnMsg.Total_Debit = res.Response.TotalDebit.ToString();
                            returnMsg.Credit_Balance = res.Response.EnableBailBalance.ToString();
                            returnMsg.Fund_Asset = res.Response.CashAsset.ToString();
                            returnMsg.Market_Value_All = res.Response.MarketValue.ToString();
                            returnMsg.Finance_Market_Value_Assure = res.Response.FinMarketValue.ToString();
                            returnMsg.Finance_Profit = res.Response.FinIncome.ToString();
                            returnMsg.Shortsell_Profit = res.Response.SloIncome.ToString();
                            returnMsg.Finance_Bail_Balance = res.Response.FinUsedBail.ToString();
                            returnMsg.Shortsell_Bail_Balance = res.Response.SloUsedBail.ToString();
                            // A FinEnrepaidBalance of zero falls back to CashAsset, so 0 and 1200
                            // gives "1200", while 50 and 1200 gives "50".
                            returnMsg.Enable_Balance = res.Response.FinEnrepaidBalance == 0 ? res.Response.CashAsset.ToString() : res.Response.FinEnrepaidBalance.ToString();
                            returnMsg.Acc_Assure_Ratio = res.Response.PerAssurescaleValue.ToString();
                            returnMsg.Shortsell_Ent_Debit_Balance = res.Response.SloUsedQuota.ToString();
                            returnMsg.Finance_Ent_Market_Value = res.Response.FinUsedQuota.ToString();
                            returnMsg.Vaild_Balance = res.Response.EnableOutAsset.ToString();
                            returnMsg.Total_Max_Quota = res.Response.TotalMaxQuota.ToString();
                            returnMsg.Finance_Enable_Balance = res.Response.FinEnableQuota.ToString();
                            returnMsg.Shortsell_Enable_Balance = res.Response.SloEnableQuota.ToString();
                            // Derived rather than read: FinMaxQuota 500 plus SloMaxQuota 300 sends
                            // "800".
                            returnMsg.Total_Enable_Quota = (res.Response.FinMaxQuota + res.Response.SloMaxQuota).ToString();
                            returnMsg.Shortsell_Get_Balance = res.Response.SloSellBalance.ToString();
                            returnMsg.Credit_Level = res.Response.CrdtLevel;
                            returnMsg.Bail_Ratio_Fin = res.Response.FinRatio.ToString();
                            returnMsg.Finance_Debit = GetFinanceDebit(res.Response);

                        }

                    }
                }



            }

            var returnStr = JsonConvert.SerializeObject(returnMsg).ToLower();

            SendMessage(returnStr, data.dwData, DesHandle);
            }
            catch (Exception ex)
            {
                LogHelper.LogInfo($"QT处理消息{data.dwData}异常:{ex}");
            }
        }

        /// <summary>
        /// Returns the first non-zero of FiTotalDebit, FundDebt and CsfcFinDebit in that order;
        /// when all three are zero it sums the compact balance, interest and fare, so 100 + 2 + 1
        /// gives "103".
        /// </summary>
        private string GetFinanceDebit(CreditAssetQryResponse res)
        {
            if (res.FiTotalDebit != 0)
            {
                return res.FiTotalDebit.ToString(); ;
            }
            else if (res.FundDebt != 0)
            {
                return res.FundDebt.ToString();
            }
            else if (res.CsfcFinDebit != 0)
            {
                return res.CsfcFinDebit.ToString();
            }
            return (res.FinCompactBalance + res.FinCompactInterest + res.FinCompactFare).ToString();
        }
        /// <summary>
        /// Answers id 4 with a sellable amount; the direction is always forced to sell, and the
        /// branch depends on Entrust_Type and Entrust_Prop.
        /// </summary>
        private async void HandleMaxSellAmountQuery(COPYDATASTRUCT data)
        {
            try
            {
            var msg = JsonConvert.DeserializeObject<OplusWindowMessageInfo>(data.lpData);
            var user = GetCreUser(msg.Fund_Account);
            var returnMsg = new PTradeWindowMessageInfo();
            msg.EntrustBs = '2';
            if (user == null)
            {
                returnMsg.Send_Id = msg.Send_ID;
                returnMsg.Enable_Amount = (-1).ToString();
            }
            else
            {
                // Type '9' with any prop other than "5" uses the max-entrust query; type '9' with
                // prop "5" uses the margin transfer query below.
                if (msg.Entrust_Type == '9' && msg.Entrust_Prop != "5")
                {

                    var rsp = await QueryMaxEntrustAmount(user, msg);
                    if (rsp.HasError)
                    {
                        returnMsg.Send_Id = msg.Send_ID;
                        returnMsg.Enable_Amount = 0.ToString();
                    }
                    else
                    {
                        returnMsg.Send_Id = msg.Send_ID;
                        returnMsg.Enable_Amount = rsp.Response.EnableBuyAmount.ToString();
                    }

                }
                else
                {
                    if (msg.Entrust_Type == '9' && msg.Entrust_Prop == "5")
                    {
                        var rsp = await QueryMaxUnEntransAmount(user, msg);
                        if (rsp.HasError)
                        {
                            returnMsg.Send_Id = msg.Send_ID;
                            returnMsg.Enable_Amount = 0.ToString();
                        }
                        else
                        {
                            returnMsg.Send_Id = msg.Send_ID;
                            // Sends the smaller of the returnable and enable amounts, so 200 and
                            // 150 gives "150".
                            returnMsg.Enable_Amount = (rsp.Response.EnableReturnAmount > rsp.Response.EnableAmount ? rsp.Response.EnableAmount : rsp.Response.EnableReturnAmount).ToString();
                        }
                    }
                    else if (msg.Entrust_Type == '6')
                    {
                        // Type '6' also uses the max-entrust query but answers with EnableAmount
                        // rather than EnableBuyAmount.
                        var rsp = await QueryMaxEntrustAmount(user, msg);

                        if (rsp.HasError)
                        {
                            returnMsg.Send_Id = msg.Send_ID;
                            returnMsg.Enable_Amount = 0.ToString();
                        }
                        else
                        {
                            returnMsg.Send_Id = msg.Send_ID;
                            returnMsg.Enable_Amount = rsp.Response.EnableAmount.ToString();
                        }
                    }
                    else
                    {
                        // Any other entrust type is answered with 0 and sends no query.
                        returnMsg.Send_Id = msg.Send_ID;
                        returnMsg.Enable_Amount = 0.ToString();
                    }

                }
            }
            var returnStr = JsonConvert.SerializeObject(returnMsg).ToLower();

            SendMessage(returnStr, data.dwData, DesHandle);
            }
            catch (Exception ex)
            {
                LogHelper.LogInfo($"QT处理消息{data.dwData}异常:{ex}");
            }
        }

        /// <summary>
        /// Unlike the query handlers this neither replies nor catches exceptions; it only
        /// republishes the IsRunRPA flag inside the application.
        /// </summary>
        private void HandleRpaMessage(COPYDATASTRUCT data)
        {
            var winMsg = JsonConvert.DeserializeObject<RPAWindowMessageInfo>(data.lpData);
            _eventAggregator.GetEvent<PubSubEvent<WindowRPAMessage>>().Publish(new WindowRPAMessage() { IsRunRPA = winMsg.IsRunRPA });
        }
        private void Handle_BasketEntrustRAPMeaasge(BasketEntrustRAPMeaasge basketMessage)
        {
            // Unlike the other outgoing payloads this JSON is not lowercased.
            var serMsg = JsonConvert.SerializeObject(basketMessage);
            // Sent to the handle learned from _wmUnique broadcasts, not to DesHandle.
            SendMessage(serMsg, 100, _targetHwnd);
        }

        /// <summary>
        ///PT广播窗口信息，O投获取窗口消息
        /// </summary>
        private void SendBackWindowMessage()
        {
            // The reply carries this window's own handle along with the account list, so the peer
            // can link the two.
            var backMsg = new OplusAccountInfo() { Hwnd = MyHandle };

            var sb = new System.Text.StringBuilder();
            // Each fund account is followed by ';', so accounts A1 and A2 give "A1;A2;" and an
            // empty set gives an empty string.
            MultiAccountService.Instance.MultiCreUsers.ToList().ForEach(u =>
            {
                sb.Append(u.FundAccount);
                sb.Append(";");
            });
            backMsg.Fund_Account_List = sb.ToString();
            var serMsg = JsonConvert.SerializeObject(backMsg).ToLower();
            // Id 0 marks this payload as the account list, separate from query replies.
            SendMessage(serMsg, 0, DesHandle);
        }

        /// <summary>
        /// Resolves the credit user for a fund account; returns null when no securities user is
        /// logged in, and callers then answer -1.
        /// </summary>
        private CreUser GetCreUser(string fundAccount)
        {
            //只有母账户能通讯o投获取通讯信息
            var curSecUser = _global.SecuUser;
            if (curSecUser == null)
            {
                return null;
            }
            // A Virtual node whose fund account matches the request uses the global credit user
            // directly rather than looking it up among the multi-account users.
            if (curSecUser.NodeType == NodeType.Virtual && curSecUser.FundAccount == fundAccount)
            {
                //因为只有母账户才有相同的交易账户（融资融券），这两个账户交易接口是一样的

                return _global.CreUser as CreUser;
            }
            // All other fund accounts are looked up as credit users; the as-cast yields null if
            // the result is not a CreUser.
            return MultiAccountService.GetUser(UserType.Credit, fundAccount) as CreUser;
        }

        #region PT查询委托是否有足够资金相关功能
        /// <summary>
        /// Builds the max-buy request from the message fields plus the user's own AssetProp, so the
        /// handlers must set EntrustBs, Entrust_Type and the rest on the message before calling.
        /// </summary>
        protected async Task<Bribebex.TradeApi.Reply<Bribebex.TradeApi.EnableBuyQryResponse>> QueryMaxEntrustAmount(CreUser creUser, OplusWindowMessageInfo info)
        {
            var req = new SecuMaxBuyQryRequest(creUser)
            {
                ExchangeType = info.Exchange_Type,
                StockCode = info.Stock_Code,
                EntrustPrice = info.Entrust_Price,
                EntrustBs = info.EntrustBs,
                EntrustProp = info.Entrust_Prop,
                EntrustType = info.Entrust_Type,
                AssetProp = creUser.AssetProp,
                CashGroupProp = info.CashGroup_Prop,
                AccountCode = info.Account_Code
            };
            // The reply is returned unchecked; callers inspect HasError before reading Response.
            var response = await creUser.Api.QuerySecuMaxBuy(req);
            return response;
        }
        /// <summary>
        /// Builds the margin transfer request from the message, taking FundAccount from the
        /// resolved user rather than from the payload.
        /// </summary>
        protected async Task<Bribebex.TradeApi.Reply<Bribebex.TradeApi.MarginEntransAmountQryResponse>> QueryMaxUnEntransAmount(CreUser creUser, OplusWindowMessageInfo info)
        {
            var req = new MarginEntransAmountQryRequest(creUser)
            {
                FundAccount = creUser.FundAccount,
                ExchangeType = info.Exchange_Type,
                StockCode = info.Stock_Code,
                EntrustBs = info.EntrustBs,
                EntrustProp = info.Entrust_Prop,
                EntrustType = info.Entrust_Type,
                CashGroupProp = info.CashGroup_Prop,
                AccountCode = info.Account_Code
            };
            var rsp = await creUser.Api.QueryMarginEntransAmount(req);
            return rsp;
        }
        #endregion

        /// <summary>
        /// Sequential layout matches the native COPYDATASTRUCT field order, which both SendMessage
        /// and PtrToStructure rely on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// Pointer-sized so that it matches the native ULONG_PTR field on both 32- and 64-bit
            /// processes.
            /// </summary>
            public nint dwData;
            /// <summary>
            /// Byte count of the data including the terminating null, as computed in the sending
            /// overload.
            /// </summary>
            public int cbData;

            /// <summary>
            /// Marshalled as an ANSI null-terminated string, which is why the length is counted
            /// with Encoding.Default.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
    }
}
