// Members of FileExportService that another version repeats; the built version holds each of them
// once (see the README's "Left out" list). Not compiled.
using System.Collections.Concurrent;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        // From FileExportService.12.cs: the main piece declares and creates this map as _charMap.
        private Dictionary<char, char> charMap;

        // From FileExportService.13.cs: the main piece declares and creates both queues.
        private readonly BlockingCollection<MessageBase> _messageQueue = new BlockingCollection<MessageBase>();
        private readonly BlockingCollection<NotifyMessage> _notifyQueue = new BlockingCollection<NotifyMessage>();

        // From FileExportService.13.cs: the version's OnUserLogin (FileExportService.3.cs) stores
        // the five users; this one hands on to a LoginInitWork that no piece holds.
        private void OnUserLogin(UserLoginMessage msg)
        {
            LoginInitWork(msg);
        }

        // From FileExportService.13.cs: the main piece declares these as _text01 (default folder),
        // _text05/_text06/_text07 (daily-stock name, folder, default name) and _text08/_text09/_text10
        // (deal-log name, folder, default name).
        private string _path = "";
        private string _securuDate = "";
        private string _entrustDate = "";
        private string _endDate = "";
        private string _creditDate = "";
        private string _endNotifyDate = "";
        private string _endEntrustDate = "";
        // From FileExportService.13.cs: the main piece reads these four trading-window times as
        // _settingTime1.._settingTime4.
        private DateTime _morning;
        private DateTime _morningend;
        private DateTime _afternoon;
        private DateTime _afternoonend;

        // From FileExportService.13.cs: another version's option pre-pay exports, called by nothing
        // here; they query through a RequestAsync base and Option*Qry types that no part holds.
        private async Task<Reply<SwapDealDetailQryResponse>> SwapTradeMenuItem_SwapDealDetailQryResponse(SwapUser swaUser)
        {
            // OptionType 1 and SearchState 0 match the filter used by the export queries, so these
            // results line up with what gets exported.
            SwapDealDetailQryRequest request = new SwapDealDetailQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            // ConfigureAwait(false) keeps the continuation off the UI thread, since the caller
            // does not need the WPF context.
            return await RequestAsync<Bribebex.TradeApi.SwapDealDetailQryResponse, SwapDealDetailQryRequest>(request, swaUser).ConfigureAwait(false);

        }


        private async Task<Reply<SwapOptiPrePayQryResponse>> SwapMenuItem_SwapOptiPrePayQryResponse(SwapUser swaUser)
        {


            SwapOptiPrePayQryRequest request = new SwapOptiPrePayQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            return await RequestAsync<Bribebex.TradeApi.SwapOptiPrePayQryResponse, SwapOptiPrePayQryRequest>(request, swaUser).ConfigureAwait(false);
        }


        private async Task<Reply<SwapOptiPrepayFlowQryResponse>> SwapMenuItem_SwapOptiPrepayFlowQryResponse(SwapUser swaUser)
        {

            SwapOptiPrepayFlowQryRequest request = new SwapOptiPrepayFlowQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            return await RequestAsync<Bribebex.TradeApi.SwapOptiPrepayFlowQryResponse, SwapOptiPrepayFlowQryRequest>(request, swaUser).ConfigureAwait(false);
        }


        private async Task<Reply<SwapOptiStruDetailQryResponse>> SwapMenuItem_SwapOptiStruDetailQryResponse(SwapUser swaUser)
        {
            SwapOptiStruDetailQryRequest request = new SwapOptiStruDetailQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            return await RequestAsync<Bribebex.TradeApi.SwapOptiStruDetailQryResponse, SwapOptiStruDetailQryRequest>(request, swaUser).ConfigureAwait(false);
        }


        /// <summary>
        /// Exports only when the exchange's current init date matches the user's init date, i.e.
        /// the user's data belongs to the current trading day.
        /// </summary>
        private bool IsOptionEntrustExport(OptionUser optionUser)
        {
            // Passing null asks the cached trade data for the exchange date entry with no request
            // filter; an absent entry means no export.
            ExchangeDateQryResponse response = optionUser.TradeDataDic.Get<ExchangeDateQryRequest, ExchangeDateQryResponse>(null) as ExchangeDateQryResponse;
            if (response == null)
            {
                return false;
            }
            return response.InitDate == optionUser.InitDate;
        }


        private async Task SwapGoOnSave()
        {
            bool flag = false;
            // Rechecked before every query, because the awaited requests can run long enough for
            // the export window to close in between.
            flag = this.IsSave() && this.IsOptionEntrustExport(this._creditSecuUser as OptionUser);
            if (flag)
            {
                // The delegate fills in the request before sending, with OptionType 1 and
                // SearchState 0, the same values the swap query requests use.
                List<Bribebex.TradeApi.OptionPrePayQryResponse> result = await base.RequestAsync<Bribebex.TradeApi.OptionPrePayQryResponse>(delegate (Bribebex.TradeApi.OptionPrePayQryRequest m)
                {
                    m.OptionType = 1;
                    m.SearchState = 0;
                    return true;
                }, this._creditSecuUser, "OptionPrePayQryResponse").ConfigureAwait(false);
                // The same setting is read again as the last argument below, so this standalone
                // call only repeats that lookup.
                ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0");
                // Results are added to or replace the export for the current session under this
                // title.
                GoOnAddOrCover(result, this._creditSecuUser, "垫资委托查询(委外版", SearchScope.CurrentSession, ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0"));
            }
            flag = this.IsSave() && this.IsOptionEntrustExport(this._creditSecuUser as OptionUser);
            if (flag)
            {
                List<Bribebex.TradeApi.OptionPrepayFlowQryResponse> result2 = await base.RequestAsync<Bribebex.TradeApi.OptionPrepayFlowQryResponse>(delegate (Bribebex.TradeApi.OptionPrepayFlowQryRequest m)
                {
                    m.OptionType = 1;
                    m.SearchState = 0;
                    return true;
                }, this._creditSecuUser, "OptionPrepayFlowQryResponse").ConfigureAwait(false);
                ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0");
                GoOnAddOrCover(result2, this._creditSecuUser, "垫资流水查询(委外版", SearchScope.CurrentSession, ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0"));
            }
            flag = this.IsSave() && this.IsOptionEntrustExport(this._creditSecuUser as OptionUser);
            if (flag)
            {
                List<Bribebex.TradeApi.OptionStruDetailQryResponse> result3 = await base.RequestAsync<Bribebex.TradeApi.OptionStruDetailQryResponse>(delegate (Bribebex.TradeApi.OptionStruDetailQryRequest m)
                {
                    m.OptionType = 1;
                    m.SearchState = 0;
                    return true;
                }, this._creditSecuUser, "OptionStruDetailQryResponse").ConfigureAwait(false);
                ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0");
                GoOnAddOrCover(result3, this._creditSecuUser, "垫资不计提成交查询(委外版", SearchScope.CurrentSession, ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0"));
            }
        }
    }
}
