/*
 * Drives the quote side of login by reacting to the quote adapter's callbacks. AuthQuoteStation
 * applies the quote server configuration on a worker task, and the subscribe and unsubscribe
 * methods attach or detach the two handlers. On a status change, a connected server has its
 * address saved and is added to ConnectedServers; a failed one may set BootReply and Message. The
 * first Level2 failure asks the user and then signals level2ChoiceEvent. The initialization
 * handler waits for that answer if the prompt was shown, loads market data only when BootReply has
 * no error, and sets quoteInitializedEvent on every path.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Login.ViewModels;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    public partial class LoginPanel : Plugin, IBoot
    {
        #region 方法
        private async Task<Reply> AuthQuoteStation()
        {

            // The reply is always code 0 with an empty message; if SetQuoteServerConfig throws,
            // the exception surfaces when the task is awaited.
            return await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                SetQuoteServerConfig();
                return new Reply(0, string.Empty);
            });
        }

        /// <summary>
        /// 订阅行情事件
        /// </summary>
        private void SubscribeQuoteEvents()
        {
            QUABERIX.Core.QuaberixContext.QuoteAdapter.OnQuoteInitialized += QuoteAdapter_OnQuoteInitialized;
            QUABERIX.Core.QuaberixContext.QuoteAdapter.OnServerStatusChanged += QuoteAdapter_OnServerStatusChanged;
        }

        /// <summary>
        /// 取消订阅行情事件
        /// </summary>
        private void UnsubscribeQuoteEvents()
        {
            QUABERIX.Core.QuaberixContext.QuoteAdapter.OnQuoteInitialized -= QuoteAdapter_OnQuoteInitialized;
            QUABERIX.Core.QuaberixContext.QuoteAdapter.OnServerStatusChanged -= QuoteAdapter_OnServerStatusChanged;
        }

        private void QuoteAdapter_OnQuoteInitialized(object sender, Adapter adapter, SessionStatus status)
        {
            if (status == SessionStatus.Connected)
            {
                if (level2FailureShown)
                {
                    // Blocks this callback thread until the Level2 prompt is answered, so a "No"
                    // answer has already set BootReply before the HasError check below.
                    level2ChoiceEvent.WaitOne();
                }

                // A prior error skips data initialization but still signals quoteInitializedEvent, so whoever
                // waits on it is always released.
                if (!BootReply.HasError)
                {
                    Message = "正在启动行情……";
                    try
                    {
                        // Passes null to the helper and -1 as the second argument, exactly as
                        // given.
                        QUABERIX.Core.QuaberixContext.QuoteAdapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null)
                                                                  , -1);
                        List<List<MarketInfoKey>> marketCodesList = new List<List<MarketInfoKey>>();
                        // One group holding three blocks; the fund and bond blocks share
                        // HqTypeCode "JJ".
                        marketCodesList.Add(new List<MarketInfoKey>() {
                            new MarketInfoKey(){BlockCode = "1" ,BlockName= "股票行情",HqTypeCode = "SSSSSZ"},
                            new MarketInfoKey(){BlockCode = "4" ,BlockName= "基金行情",HqTypeCode = "JJ"},
                            new MarketInfoKey(){BlockCode = "5" ,BlockName= "债券行情",HqTypeCode = "JJ"}
                        });
                        UserContext.MarketInfoDataOper.SetMarketInfoDataList(marketCodesList);
                        quoteInitializedEvent.Set();
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogException(ex);
                        // A failure while loading market data is recorded in BootReply instead of
                        // thrown, because this runs on the adapter's callback thread.
                        BootReply = new Reply(-1, ex.Message);
                        quoteInitializedEvent.Set();
                    }
                }
                else
                {
                    quoteInitializedEvent.Set();
                    return;
                }
            }
            else
            {
                // Any status other than Connected is logged and recorded as a boot error, and
                // waiters are still released.
                UcfContext.LogException(new Exception($"行情切换服务器：会话状态为：{status}"));
                BootReply = new Reply(-1, $"行情切换服务器：会话状态为：{status}");
                quoteInitializedEvent.Set();
            }
        }

        /// <summary>
        /// 行情服务器状态改变事件
        /// </summary>
        private void QuoteAdapter_OnServerStatusChanged(object sender, ServerInfo serverInfo, SessionStatus status)
        {
            if (status == SessionStatus.Connected)
            {
                // QuoteLevel.Level1 selects the L1 key; any other level selects the L2 key.
                string currentUrlKey = serverInfo.QuoteLevel == QuoteLevel.Level1
                                ? Constant.L1_REAL_CONNECT_QUOTE_STATION : Constant.L2_REAL_CONNECT_QUOTE_STATION;
                // Stores the peer IP and port, formatted with AddressFormat, as the last working
                // address for that level.
                _global.UserConfig.SetItem(currentUrlKey
                                , string.Format(this.AddressFormat, serverInfo.PeerIP, serverInfo.PeerPort));
                QUABERIX.Core.QuaberixContext.QuoteAdapter.ConnectedServers.Add(serverInfo);
            }
            else
            {
                if (serverInfo.QuoteLevel == QuoteLevel.Level2)
                {
                    // Only the first Level2 failure prompts the user; later Level2 failures fall
                    // through without any change.
                    if (!level2FailureShown)
                    {
                        level2FailureShown = true;
                        // Answering No turns the failure into a boot error; any other answer keeps
                        // the login going in view-only mode.
                        if (MessageBox.Confirm("若您要登录交易站点，请先配置Level2专用委托地址，是否继续？", "提示") == MessageBoxResult.No)
                        {
                            string msg = GetStatusInfo(status);
                            Message = msg;
                            BootReply = new Reply(-1, msg);
                        }
                        else
                        {
                            Message = "仅查看Level2行情，不登录交易站点";
                        }
                        // Set in both branches so the wait in the initialization handler always
                        // ends once the user has answered.
                        level2ChoiceEvent.Set();
                        return;
                    }
                }
                else
                {
                    // A non-Level2 failure becomes a boot error only when there are no backup
                    // quote addresses and IsIdle is false.
                    if (!hasBackupQuoteAddresses && !IsIdle)
                    {
                        string msg = GetStatusInfo(status);
                        Message = msg;
                        BootReply = new Reply(-1, msg);
                    }
                }
            }
        }

        private string GetStatusInfo(SessionStatus status)
        {
            string msg = "行情服务器不可用";
            // Shifts the status integer up by one before matching. For example, a status whose
            // integer is 1 becomes 2 and gives the wrong-credentials text.
            var temp = (int)status + 1;
            switch (temp)
            {
                case 0:
                    msg = "行情服务器登录中……";
                    break;
                // Case 1 and any unmatched value keep the default "server unavailable" text.
                case 1:
                    break;
                case 2:
                    msg = "用户名或密码错误，请重试";
                    break;
                case 3:
                    msg = "查下线了，请重新登录";
                    break;
                case 4:
                    msg = "登录数已达上限";
                    break;
                case 5:
                    msg = "正在断开，请稍后";
                    break;
                default:
                    break;

            }
            return msg;
        }

        #endregion
    }
}
