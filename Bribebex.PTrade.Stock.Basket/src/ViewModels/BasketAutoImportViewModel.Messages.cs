/*
 * Connects the basket auto-import view model to trade-report messages, UFX callbacks, hot keys and
 * the RPA window switch, and folds each entrust report into a cached BasketImportEntrustInfo
 * record. Most report handlers look up the record in a per-type dictionary keyed by account (or
 * contract) plus entrust number; if it is not there, they look in dicPendingOrder by request id,
 * and a hit moves the record into the per-type dictionary so later reports find it by key. Later
 * reports are filtered so that a record in a final status, an empty '5' report or an older status
 * does not overwrite newer data. Every accepted update is added to _resultEntrustBlockEntr. UFX
 * error callbacks are only wrapped into ErrorMessage objects and queued on _updateMessageQueue,
 * and hand_OnErrorMsgReceived settles an error against the pending order with the same request id.
 * EntrustErrorMsgHandle and EntrustErrorMsgHandleCancel attach and detach the same two UFX
 * handlers, so they should be called in pairs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Helper;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region function
        /// <summary>
        /// 接受申报返回
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void EntrustReturnMsgHandle()
        {
            // The filter passes only WindowRPAMessage instances whose Key equals this object's
            // runtime type name, so a derived class receives only messages keyed with its own
            // name.
            this.SubscribeMessage<WindowRPAMessage>(WindowRPAMessageHandle, data => data.Key == this.GetType().Name);//窗口切换订阅消息           
            this.SubscribeMessage<SecuEntrustUpdateMessage>(OnSecuEntrustUpdate);//现货委托回报消息
            this.SubscribeMessage<MarginEntrustUpdateMessage>(OnMarginEntrustUpdate);//融资融券委托回报消息
            this.SubscribeMessage<FutuEntrustUpdateMessage>(OnFutuEntrustUpdate);//期货委托回报消息
            this.SubscribeMessage<OptionEntrustUpdateMessage>(OnOptionEntrustUpdate);//期权委托回报消息
            this.SubscribeMessage<SwapEntrustUpdateMessage>(OnSwapEntrustUpdate);//互换委托回报消息
            this.SubscribeMessage<AlgoBarSumReturnMessage>(AlgoBarSumReturnHandle);//程序化返回篮子子委托回报消息
            this.SubscribeMessage<AlgoBarStatusMessage>(AlgoBarStatusHandle);//程序化或篮子子委托状态回报消息
            // This is the only subscription here that asks for ThreadOption.BackgroundThread, so
            // OnPostInit may run off the thread the other handlers use.
            this.SubscribeMessage<PostInitMessage>(OnPostInit, null, ThreadOption.BackgroundThread);//处理用户异地登录的消息
            // Each call to EntrustReturnMsgHandle adds this handler again, and a C# event then
            // invokes it once per registration, so the method should run once per instance.
            HotKeyHelper.OnHotKey += HotKeyHelper_OnHotKey;
            this.SubscribeMessage<UserLoginMessage>(UserLoginMessageHandle);//登陆回调消息
        }

        /// <summary>
        /// 委托错误信息接收委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EntrustErrorMsgHandle()
        {
            // Every call adds both handlers again, and a second call would make each UFX error or
            // query response reach this object twice; undo the registration with
            // EntrustErrorMsgHandleCancel.
            UfxCallback.OnErrorResponse += OnErrorResponse;
            UfxCallback.OnEntrustQyrResponse += UpdateEntrustStatus;
        }

        /// <summary>
        /// Removes the same two delegates that EntrustErrorMsgHandle attached, so UFX callbacks
        /// stop reaching this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EntrustErrorMsgHandleCancel()
        {
            UfxCallback.OnErrorResponse -= OnErrorResponse;
            UfxCallback.OnEntrustQyrResponse -= UpdateEntrustStatus;
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadConfig()
        {
            // In auto-run mode the setting is not read, and needConfirmEntrust keeps whatever
            // value it already had.
            if (IsAutoRunMode) return;//程序化 不需要二次确认 
            needConfirmEntrust = SettingService.Read<bool>(Constant.EntrustConfirm);
        }

        /// <summary>
        /// 检查路径如果不存在则先创建
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool CreateDirectory(string path)
        {
            // Returns true when the directory already existed or was just created. Any exception
            // from the check or the creation, such as an invalid path or a denied write, is logged
            // and becomes false instead of propagating.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, Constant.LogPydm);
                return false;
            }
        }

        //用户切换时，如果是交易席位  就删除原来篮子文件所在路径，重新生成新的目录
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UserLoginMessageHandle(UserLoginMessage msg)
        {
            // Only swap-user logins are handled; a login message of any other user type is
            // ignored.
            if (msg.UserType == UserType.Swap)
            {
                // On a swap re-login, previously imported data is cleared before InitSwapCodeInfo
                // reloads the swap code info, so old rows are not mixed with the new session.
                if (IsTransSwapExchangeType)
                {
                    //点击主界面重新登录按钮，需要删除之前导入的数据
                    Clear();
                    InitSwapCodeInfo();
                }

                // This check runs whether or not the clearing branch above ran. Each swap login
                // whose node type is Exporter sets the flag and runs the export again.
                if (SwapUser.SwapNodeType == SwapNodeType.Exporter)//一旦起票通道就可以导出
                {
                    isExporterLoggedIn = true;
                    ExportBasketComponentInfo();
                }
            }
        }

        /// <summary>
        /// Runs only for messages that passed the key filter in EntrustReturnMsgHandle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        //处理是否运行篮子委托回报采集处理
        private void WindowRPAMessageHandle(WindowRPAMessage msg)
        {
            // The raw flag is stored first. Only the value 1 turns watching on, and any other
            // value, including 0 or 2, takes the stop branch.
            runRPA = msg.IsRunRPA;
            if (1 == runRPA)
            {
                // When CheckPath fails, runRPA is already 1 but the watcher, the export file and
                // WatchStatus are left as they were.
                if (!CheckPath())//路径异常 提示运维人员 预警等
                    return;

                // The path is set before events are enabled, so the watcher starts on the current
                // BasketFilePath even if it changed since the last start.
                fileSystemWatcher.Path = BasketFilePath;
                fileSystemWatcher.EnableRaisingEvents = true;
                // The export file is opened only once. If InitExportFile returns false,
                // isExportFileOpen stays false and the next start message tries again.
                if (!isExportFileOpen)
                {
                    isExportFileOpen = InitExportFile();
                }
                WatchStatus = true;

                LogHelper.LogInfo("开启监听", Constant.LogPydm);
                //处理已存在文件
                DealExistFile();
            }
            else
            {
                // Stopping only disables events. The path and the open export file are kept, and
                // the next start message reuses them.
                fileSystemWatcher.EnableRaisingEvents = false;
                WatchStatus = false;

                LogHelper.LogInfo("关闭监听", Constant.LogPydm);
            }
        }

        /// <summary>
        /// 快捷键回调
        /// </summary>
        /// <param name="obj"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HotKeyHelper_OnHotKey(string obj)
        {
            // Any key string other than QueryKey or EntrustKey is ignored.
            switch (obj)
            {
                case Constant.QueryKey:
                    OnManualImport();
                    break;
                case Constant.EntrustKey:
                    OnEntrust();
                    break;
            }
        }

        /// <summary>
        /// 用现货委托回报更新篮子委托信息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="entrustBasket"></param>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEntrustBasket(EntrustQryResponse info, BasketImportEntrustInfo entrustBasket, SecuEntrustUpdateMessage msg)
        {
            // Number, time, date and error texts come from the query response info, while status,
            // filled quantities and withdrawn amount come from the message.
            entrustBasket.EntrustNo = info.EntrustNo.ToString();
            entrustBasket.EntrustStatus = msg.EntrustStatus;
            entrustBasket.BusinessAmount = msg.BusinessAmount;
            entrustBasket.BusinessPrice = msg.BusinessPrice;
            entrustBasket.BusinessBalance = msg.BusinessBalance;
            entrustBasket.EntrustTime = info.EntrustTime;
            // A zero InitDate is replaced by the current local date as an eight-digit yyyyMMdd
            // integer.
            entrustBasket.EntrustDate = info.InitDate == 0 ? int.Parse(DateTime.Now.ToString("yyyyMMdd")) : info.InitDate;
            entrustBasket.DealFlag = Constant.Yes;
            entrustBasket.WithdrawAmount = msg.WithdrawAmount;
            // CancelInfo is copied only when the response status is '9'; in every other case the
            // error text is reset to empty, so an earlier error text is overwritten.
            entrustBasket.EntrustErrInfo = info.EntrustStatus == '9' ? info.CancelInfo : "";
            entrustBasket.WithdrawErrorInfo = info.WithdrawErrorFlag ? info.WithdrawErrorInfo : "";
            // OrderAmount is zero for statuses in EntrustStatus.NoEntrustStatus, otherwise the unfilled rest,
            // e.g. entrusted 1000 with 300 filled gives 700.
            entrustBasket.OrderAmount = EntrustStatus.NoEntrustStatus.Contains(msg.EntrustStatus) ? 0 : info.EntrustAmount - msg.BusinessAmount;
        }

        /// <summary>
        /// 申报成功事件回调，进缓存(现货委托)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntrustUpdate_SecuOnEntrustResp(SecuEntrustUpdateMessage msg, bool isCancel)
        {
            var info = msg.EntrustInfo;

            // Records are keyed as fund account, then Constant.StrLinkage, then entrust number, so
            // the same entrust number under two accounts gives two distinct entries.
            var entrustKey = msg.FundAccount + Constant.StrLinkage + info.EntrustNo;
            BasketImportEntrustInfo entrustBasket;
            // Cancel reports use their own cache, hkEntrustInfos, while order reports use
            // entrustInfoDictionary. A record moved out of pending by a cancel report is found
            // later only through hkEntrustInfos.
            if (isCancel)
            {
                #region 撤单处理
                if (hkEntrustInfos.TryGetValue(entrustKey, out entrustBasket))
                {
                    // Once the stored status is in EntrustStatus.FinalEntrustStatus, later reports never change the
                    // entry.
                    if (EntrustStatus.FinalEntrustStatus.Contains(entrustBasket.EntrustStatus))//目前已知未报、正报、废单不可在撤单 
                        return;

                    // A '5' report is dropped when price, balance or amount is zero, because the
                    // product is then zero; for example price 10, balance 0 and amount 100 give 0
                    // and the report is skipped.
                    if (msg.EntrustStatus == '5' && msg.BusinessPrice * msg.BusinessBalance * msg.BusinessAmount == 0)
                    {
                        return;
                    }

                    // Statuses are compared as chars, and a report whose status is not above the
                    // stored one is treated as stale and dropped. The exceptions are a set
                    // withdraw-error flag, a stored 'C', or an incoming '5' or '7'. For example,
                    // stored '6' with incoming '2' is dropped, while incoming '7' is applied.
                    if (entrustBasket.EntrustStatus >= msg.EntrustStatus && !info.WithdrawErrorFlag && entrustBasket.EntrustStatus != 'C' && msg.EntrustStatus != '5' && msg.EntrustStatus != '7')
                        return;

                    UpdateEntrustBasket(info, entrustBasket, msg);
                    // The result collection receives whatever ProxyObject returns for this message
                    // and record, not the record itself.
                    _resultEntrustBlockEntr.Add(ProxyObject(msg, entrustBasket));
                }
                #endregion
                else if (dicPendingOrder.TryGetValue(info.RequestId, out entrustBasket))
                {
                    UpdateEntrustBasket(info, entrustBasket, msg);
                    _resultEntrustBlockEntr.Add(ProxyObject(msg, entrustBasket));

                    // If the key is already in hkEntrustInfos, TryAdd leaves the existing entry in
                    // place, but the pending entry is still removed.
                    hkEntrustInfos.TryAdd(entrustKey, entrustBasket);
                    dicPendingOrder.TryRemove(info.RequestId, out entrustBasket);
                }
            }
            else
            {
                #region 委托处理
                if (entrustInfoDictionary.TryGetValue(entrustKey, out entrustBasket))
                {
                    // TWAP records skip the status guards and are not added to the result
                    // collection here. Each report's entrust number is appended, and the record
                    // and info are passed to HandleBasketEntrustResponse.
                    if (entrustBasket.AlgoType != AlgoTypeEnum.TWAP)
                    {
                        if (EntrustStatus.FinalEntrustStatus.Contains(entrustBasket.EntrustStatus))//目前已知未报、正报、废单不可成交 
                            return;

                        if (msg.EntrustStatus == '5' && msg.BusinessPrice * msg.BusinessBalance * msg.BusinessAmount == 0)
                        {
                            return;
                        }

                        if (entrustBasket.EntrustStatus >= msg.EntrustStatus && !info.WithdrawErrorFlag && entrustBasket.EntrustStatus != 'C' && msg.EntrustStatus != '5' && msg.EntrustStatus != '7')
                            return;

                        UpdateEntrustBasket(info, entrustBasket, msg);
                        _resultEntrustBlockEntr.Add(ProxyObject(msg, entrustBasket));
                    }
                    else
                    {
                        entrustBasket.AlgoEntrustNoList.Add(info.EntrustNo);
                        HandleBasketEntrustResponse(entrustBasket, info);
                    }
                }
                else if (dicPendingOrder.TryGetValue(info.RequestId, out entrustBasket))
                {
                    if (entrustBasket.AlgoType != AlgoTypeEnum.TWAP)
                    {
                        UpdateEntrustBasket(info, entrustBasket, msg);
                        _resultEntrustBlockEntr.Add(ProxyObject(msg, entrustBasket));

                        // The record is added under the account-plus-entrust-number key before it
                        // leaves dicPendingOrder, so later reports for this entrust find it by key
                        // instead of by request id.
                        entrustInfoDictionary.TryAdd(entrustKey, entrustBasket);
                        dicPendingOrder.TryRemove(info.RequestId, out entrustBasket);
                    }
                    else
                    {
                        entrustBasket.AlgoEntrustNoList.Add(info.EntrustNo);
                        HandleBasketEntrustResponse(entrustBasket, info);

                        entrustInfoDictionary.TryAdd(entrustKey, entrustBasket);
                        dicPendingOrder.TryRemove(info.RequestId, out entrustBasket);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 信用交易货币触发
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntrustUpdate_MarginEntrustOnEntrustResp(MarginEntrustUpdateMessage msg)
        {
            // Follows the order branch of the spot handler but keeps its own cache,
            // marginEntrustInfos. Its stale guard has no withdraw-error exemption, and
            // WithdrawErrorInfo is never written.
            var info = msg.EntrustInfo;

            var entrustKey = msg.FundAccount + Constant.StrLinkage + info.EntrustNo;
            BasketImportEntrustInfo entrustBasket;
            if (marginEntrustInfos.TryGetValue(entrustKey, out entrustBasket))
            {
                if (EntrustStatus.FinalEntrustStatus.Contains(entrustBasket.EntrustStatus))//目前已知申报失败、废单不可成交 
                    return;

                if (msg.EntrustStatus == '5' && msg.BusinessPrice * msg.BusinessBalance * msg.BusinessAmount == 0)
                {
                    return;
                }

                // Unlike the spot path, a withdraw-error flag does not let an older or equal
                // status through here.
                if (entrustBasket.EntrustStatus >= msg.EntrustStatus && entrustBasket.EntrustStatus != 'C' && msg.EntrustStatus != '5' && msg.EntrustStatus != '7')
                    return;

                entrustBasket.EntrustNo = info.EntrustNo.ToString();
                entrustBasket.EntrustStatus = msg.EntrustStatus;
                entrustBasket.BusinessAmount = msg.BusinessAmount;
                entrustBasket.BusinessBalance = msg.BusinessBalance;
                entrustBasket.BusinessPrice = msg.BusinessPrice;
                entrustBasket.EntrustTime = info.EntrustTime;
                entrustBasket.EntrustDate = info.InitDate == 0 ? int.Parse(DateTime.Now.ToString("yyyyMMdd")) : info.InitDate;
                entrustBasket.WithdrawAmount = msg.WithdrawAmount;
                entrustBasket.DealFlag = Constant.Yes;
                entrustBasket.EntrustErrInfo = info.EntrustStatus == '9' ? info.CancelInfo : "";
                // OrderAmount is 0 for statuses in EntrustStatus.NoEntrustStatus and otherwise the
                // unfilled rest; for example, 500 entrusted with 200 filled gives 300.
                entrustBasket.OrderAmount = EntrustStatus.NoEntrustStatus.Contains(msg.EntrustStatus) ? 0 : info.EntrustAmount - msg.BusinessAmount;
                _resultEntrustBlockEntr.Add(ProxyObject(msg, entrustBasket));
            }
            else if (dicPendingOrder.TryGetValue(info.RequestId, out entrustBasket))
            {
                entrustBasket.EntrustNo = info.EntrustNo.ToString();
                entrustBasket.EntrustStatus = msg.EntrustStatus;
                entrustBasket.BusinessAmount = msg.BusinessAmount;
                entrustBasket.BusinessBalance = msg.BusinessBalance;
                entrustBasket.BusinessPrice = msg.BusinessPrice;
                entrustBasket.EntrustTime = info.EntrustTime;
                entrustBasket.EntrustDate = info.InitDate == 0 ? int.Parse(DateTime.Now.ToString("yyyyMMdd")) : info.InitDate;
                entrustBasket.WithdrawAmount = msg.WithdrawAmount;
                entrustBasket.DealFlag = Constant.Yes;
                entrustBasket.EntrustErrInfo = info.EntrustStatus == '9' ? info.CancelInfo : "";
                entrustBasket.OrderAmount = EntrustStatus.NoEntrustStatus.Contains(msg.EntrustStatus) ? 0 : info.EntrustAmount - msg.BusinessAmount;
                _resultEntrustBlockEntr.Add(ProxyObject(msg, entrustBasket));
                // If marginEntrustInfos already holds this key, the existing entry is kept and the
                // pending entry is still dropped.
                marginEntrustInfos.TryAdd(entrustKey, entrustBasket);
                dicPendingOrder.TryRemove(info.RequestId, out entrustBasket);
            }
        }

        /// <summary>
        /// 期权交易触发
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntrustUpdate_OptionEntrustOnEntrustResp(OptionEntrustUpdateMessage msg)
        {
            BasketImportEntrustInfo entrustBasket;
            var info = msg.EntrustInfo;

            // The account part of the key comes from info.FundAccount, not from the message as in
            // the spot and margin handlers, so records are found only when that field is filled.
            var entrustKey = info.FundAccount + Constant.StrLinkage + info.EntrustNo;
            if (optionEntrustInfos.TryGetValue(entrustKey, out entrustBasket))
            {
                if (EntrustStatus.FinalEntrustStatus.Contains(entrustBasket.EntrustStatus))//目前已知申报失败、废单不可成交 
                    return;

                if (msg.EntrustStatus == '5' && msg.BusinessPrice * msg.BusinessBalance * msg.BusinessAmount == 0)
                {
                    return;
                }

                if (entrustBasket.EntrustStatus >= msg.EntrustStatus && entrustBasket.EntrustStatus != 'C' && msg.EntrustStatus != '5' && msg.EntrustStatus != '7')
                    return;

                entrustBasket.EntrustNo = info.EntrustNo.ToString();
                entrustBasket.EntrustStatus = msg.EntrustStatus;
                entrustBasket.BusinessAmount = msg.BusinessAmount;
                entrustBasket.BusinessBalance = msg.BusinessBalance;
                entrustBasket.BusinessPrice = msg.BusinessPrice;
                entrustBasket.EntrustDate = info.InitDate == 0 ? int.Parse(DateTime.Now.ToString("yyyyMMdd")) : info.InitDate;
                entrustBasket.EntrustTime = info.EntrustTime;
                entrustBasket.WithdrawAmount = msg.WithdrawAmount;
                entrustBasket.DealFlag = Constant.Yes;
                entrustBasket.EntrustErrInfo = info.EntrustStatus == '9' ? info.CancelInfo : "";
                entrustBasket.OrderAmount = EntrustStatus.NoEntrustStatus.Contains(msg.EntrustStatus) ? 0 : info.EntrustAmount - msg.BusinessAmount;
                _resultEntrustBlockEntr.Add(ProxyObject(msg, entrustBasket));
            }
            else if (dicPendingOrder.TryGetValue(info.RequestId, out entrustBasket))
            {
                entrustBasket.EntrustNo = info.EntrustNo.ToString();
                entrustBasket.EntrustStatus = msg.EntrustStatus;
                entrustBasket.BusinessAmount = msg.BusinessAmount;
                entrustBasket.BusinessBalance = msg.BusinessBalance;
                entrustBasket.BusinessPrice = msg.BusinessPrice;
                entrustBasket.EntrustDate = info.InitDate == 0 ? int.Parse(DateTime.Now.ToString("yyyyMMdd")) : info.InitDate;
                entrustBasket.EntrustTime = info.EntrustTime;
                entrustBasket.WithdrawAmount = msg.WithdrawAmount;
                entrustBasket.DealFlag = Constant.Yes;
                entrustBasket.EntrustErrInfo = info.EntrustStatus == '9' ? info.CancelInfo : "";
                entrustBasket.OrderAmount = EntrustStatus.NoEntrustStatus.Contains(msg.EntrustStatus) ? 0 : info.EntrustAmount - msg.BusinessAmount;
                _resultEntrustBlockEntr.Add(ProxyObject(msg, entrustBasket));
                optionEntrustInfos.TryAdd(entrustKey, entrustBasket);
                dicPendingOrder.TryRemove(info.RequestId, out entrustBasket);
            }
        }

        /// <summary>
        /// 期货委托回调
        /// </summary>
        /// <param name="info"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntrustUpdate_FutuEntrustOnEntrustResp(FutuQryEntrustResponse info)
        {
            // Futures reports arrive as the raw query response, so every field is read from info,
            // and the record itself is added to the results.
            var entrustKey = info.FundAccount + Constant.StrLinkage + info.EntrustNo;
            BasketImportEntrustInfo entrustBasket;
            if (futuEntrustInfos.TryGetValue(entrustKey, out entrustBasket))
            {
                if (EntrustStatus.FinalEntrustStatus.Contains(entrustBasket.EntrustStatus))//目前已知申报失败、废单不可成交 
                    return;

                if (info.EntrustStatus == '5' && info.BusinessPrice * info.BusinessBalance * info.BusinessAmount == 0)
                {
                    return;
                }

                // This guard has no exemption for a stored 'C', only for incoming '5' or '7'.
                if (entrustBasket.EntrustStatus >= info.EntrustStatus && info.EntrustStatus != '5' && info.EntrustStatus != '7')
                    return;

                entrustBasket.EntrustNo = info.EntrustNo.ToString();
                entrustBasket.EntrustStatus = info.EntrustStatus;
                entrustBasket.BusinessAmount = info.BusinessAmount;
                entrustBasket.BusinessBalance = info.BusinessBalance;
                entrustBasket.BusinessPrice = info.BusinessPrice;
                // EntrustTime is converted with Convert.ToInt32, which throws if the value is not
                // a valid integer.
                entrustBasket.EntrustTime = Convert.ToInt32(info.EntrustTime);
                entrustBasket.EntrustDate = info.InitDate == 0 ? int.Parse(DateTime.Now.ToString("yyyyMMdd")) : info.InitDate;
                entrustBasket.DealFlag = Constant.Yes;
                // OrderAmount, WithdrawAmount and EntrustErrInfo are not updated on this path and
                // keep their earlier values.
                _resultEntrustBlockEntr.Add(entrustBasket);
            }
            else if (dicPendingOrder.TryGetValue(info.RequestId, out entrustBasket))
            {
                entrustBasket.EntrustNo = info.EntrustNo.ToString();
                entrustBasket.EntrustStatus = info.EntrustStatus;
                entrustBasket.BusinessAmount = info.BusinessAmount;
                entrustBasket.BusinessBalance = info.BusinessBalance;
                entrustBasket.BusinessPrice = info.BusinessPrice;
                entrustBasket.EntrustTime = Convert.ToInt32(info.EntrustTime);
                entrustBasket.EntrustDate = info.InitDate == 0 ? int.Parse(DateTime.Now.ToString("yyyyMMdd")) : info.InitDate;
                entrustBasket.DealFlag = Constant.Yes;
                _resultEntrustBlockEntr.Add(entrustBasket);
                // After this move, the next report for the same account and entrust number is
                // checked by the guards above instead of being applied directly.
                futuEntrustInfos.TryAdd(entrustKey, entrustBasket);
                dicPendingOrder.TryRemove(info.RequestId, out entrustBasket);
            }
        }

        /// <summary>
        /// 互换委托回调
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntrustUpdate_SwapEntrustOnEntrustResp(SwapEntrustUpdateMessage msg)
        {
            var info = msg.EntrustInfo;
            // Swap records are keyed by contract id and order id, and only records already in
            // entrustInfoDictionary are updated. There is no pending-order lookup, so an unknown
            // report is ignored.
            var entrustKey = info.ContractId + Constant.StrLinkage + info.OrderId;
            BasketImportEntrustInfo entrustBasket;
            if (entrustInfoDictionary.TryGetValue(entrustKey, out entrustBasket))
            {
                // Any report whose order status is 'C' is ignored entirely.
                if (info.OrderStatus == 'C')
                    return;
                // A record in a final status still takes a non-empty CancelInfo, but no other
                // fields change and it is not added to the results again.
                if (EntrustStatus.FinalEntrustStatus.Contains(entrustBasket.EntrustStatus))//目前已知申报失败、废单不可成交 
                {
                    if (!string.IsNullOrEmpty(info.CancelInfo))
                    {
                        entrustBasket.EntrustErrInfo = info.CancelInfo;
                    }
                    return;
                }

                // A report whose status is not above the stored one is dropped unless its status
                // is in Constant.OrderWithdawred.
                if (entrustBasket.EntrustStatus >= info.OrderStatus && !Constant.OrderWithdawred.Contains(info.OrderStatus))
                    return;

                entrustBasket.EntrustNo = info.OrderId.ToString();
                entrustBasket.EntrustStatus = info.OrderStatus;
                entrustBasket.BusinessAmount = info.BusinessAmount;
                entrustBasket.BusinessBalance = info.BusinessBalance;
                entrustBasket.BusinessPrice = info.BusinessPrice;
                entrustBasket.EntrustDate = info.EntrustDate;
                entrustBasket.EntrustTime = info.EntrustTime;
                entrustBasket.WithdrawAmount = info.WithdrawAmount;
                entrustBasket.DealFlag = Constant.Yes;
                // CancelInfo is copied even when it is empty, so an earlier error text on the
                // record is replaced.
                entrustBasket.EntrustErrInfo = info.CancelInfo;
                entrustBasket.OrderAmount = EntrustStatus.NoEntrustStatus.Contains(info.OrderStatus) ? 0 : info.EntrustAmount - info.BusinessAmount;
                _resultEntrustBlockEntr.Add(entrustBasket);
            }
        }

        /// <summary>
        /// 程序化
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AlgoBarSumReturnHandle(AlgoBarSumReturnMessage msg)
        {
            // The key uses the scheme code in place of an entrust number, so only records stored
            // under account plus scheme code receive algorithmic summaries.
            var entrustKey = msg.FundAccount + Constant.StrLinkage + msg.SchemSumReturn.SchemeCode; //资金账户+合同编号-> key
            BasketImportEntrustInfo entrustBasket;
            if (entrustInfoDictionary.TryGetValue(entrustKey, out entrustBasket))
            {
                AlgoBarSchemSumReturn detail = msg.SchemSumReturn;

                entrustBasket.SchemeInsCode = detail.SchemeInsCode;
                entrustBasket.AlgorithmId = detail.SchemeCode.ToString();
                entrustBasket.EntrustPrice = (decimal)detail.EntrustAvgPrice;
                entrustBasket.EntrustAmount = detail.InsAmount;//程序化是委托金额
                entrustBasket.OrderAmount = detail.EntrustAmount;
                entrustBasket.ExchangeType = detail.ExchangeType;
                // Only the first character of EntrustBs is kept, and an empty string would throw
                // IndexOutOfRangeException.
                entrustBasket.EntrustBS = detail.EntrustBs[0];
                entrustBasket.ComponentCode = detail.StockCode;//证券代码
                entrustBasket.BusinessPrice = detail.DealAvgPrice;
                entrustBasket.BusinessAmount = detail.DealAmount;
                entrustBasket.BusinessBalance = detail.DealBalance;
                entrustBasket.AssetProp = detail.AssetProp;    //投票标志 零股录入标志
                // The incomplete amount is the instructed amount minus the dealt amount; for
                // example, 5000 instructed with 1200 dealt leaves 3800.
                entrustBasket.AlgoIncompleteAmount = detail.InsAmount - detail.DealAmount;
                // The result collection receives what Instance returns for the record, not the
                // record itself.
                _resultEntrustBlockEntr.Add(Instance(entrustBasket));
            }
        }

        /// <summary>
        /// 程序化状态信息处理
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AlgoBarStatusHandle(AlgoBarStatusMessage msg)
        {
            var entrustKey = msg.FundAccount + Constant.StrLinkage + msg.SchemeCode; //资金账户+合同编号-> key
            BasketImportEntrustInfo entrustBasket;
            if (entrustInfoDictionary.TryGetValue(entrustKey, out entrustBasket))
            {
                // The scheme status is written without any final-status or ordering guard, so a
                // later message can move the status back.
                entrustBasket.EntrustStatus = msg.SchemeStatus;
                _resultEntrustBlockEntr.Add(Instance(entrustBasket));
            }
        }

        /// <summary>
        /// 错误信息队列毁掉
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void hand_OnErrorMsgReceived(ErrorMessage msg)
        {
            BasketImportEntrustInfo entrustBasket;
            // Only errors whose request id is still pending are handled. Errors for request ids
            // that already received a report, or were never pending, are ignored.
            if (dicPendingOrder.TryGetValue(msg.RequestId, out entrustBasket))
            {
                if (entrustBasket.AlgoType == AlgoTypeEnum.TWAP)
                {
                    // For TWAP, the request id and error number go to HandleBasketEntrustResponse
                    // with no response info, and no error text is written to the record.
                    HandleBasketEntrustResponse(entrustBasket, null, msg.RequestId, msg.ErrorNo);
                    _resultEntrustBlockEntr.Add(entrustBasket);
                    dicPendingOrder.TryRemove(msg.RequestId, out entrustBasket);
                    return;
                }

                if (entrustBasket.EntrustBs == EntrustBsEnum.CrdCollRet)//券报错需要将备注累计添加
                {
                    ReportCrdCollRetErrInfo(entrustBasket);
                }
                // For these two function numbers the error text is also kept as WithdrawErrorInfo.
                if (msg.FunctionNo == 362201 || msg.FunctionNo == 362212)
                {
                    entrustBasket.WithdrawErrorInfo = msg.ErrorInfo;
                }
                // The text combines the error code and message; for example, ErrorNo 123 with
                // ErrorInfo "x" gives "错误代码:123 错误信息:x".
                entrustBasket.EntrustErrInfo = $"错误代码:{msg.ErrorNo} 错误信息:{msg.ErrorInfo}";
                entrustBasket.DealFlag = Constant.Yes;
                _resultEntrustBlockEntr.Add(entrustBasket);
                // Once removed from pending, later reports carrying this request id no longer
                // match the record unless it is found by key.
                dicPendingOrder.TryRemove(msg.RequestId, out entrustBasket);
            }
        }

        /// <summary>
        /// 错误时间处理
        /// </summary>
        /// <param name="code"></param>
        /// <param name="info"></param>
        /// <param name="functionNo"></param>
        /// <param name="requestId"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnErrorResponse(int code, string info, int functionNo, int requestId)
        {
            // The callback only wraps its arguments and queues them, so no record is changed on
            // the UFX callback thread.
            var e = new ErrorMessage()
            {
                ErrorInfo = info,
                ErrorNo = code,
                FunctionNo = functionNo,
                RequestId = requestId
            };
            _updateMessageQueue.Add(e);
        } 
        #endregion
    }
}
