using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 查询策略方案明细信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<StrategySchemeDetailQryResponse>> QueryStrategySchemeDetail(
            StrategySchemeDetailQryRequest request)
        {
            // Every call in this class follows the same shape. The request supplies its guid,
            // title and packed parameters, and the function id selects the server operation. The
            // selector hands the packed ResultSet to FromDynamic only when the reply is an
            // IT2ResultSet; any other reply yields null data.
            return await ExecAsync(StrategySchemeDetailQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.QueryStrategySchemeDetail, UcfFunctionID.StrategySchemeDetailQry, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Withdraws one detail line of a scheme. The reply is shaped like the other calls here,
        /// with data only when the server answers with a result set.
        /// </summary>
        public async Task<Reply<StrategySchemeDetailWithdrawResponse>> StrategySchemeDetailWithdraw(
            StrategySchemeDetailWithdrawRequest request)
        {
            return await ExecAsync(StrategySchemeDetailWithdrawResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySchemeDetailWithdraw, UcfFunctionID.StrategySchemeDetailWithdraw,
                request.ToIT2Packer(), (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Queries day-trade income per scheme. The request's own packer decides the filter fields
        /// sent.
        /// </summary>
        public async Task<Reply<DayTradeStrategySchemeIncomeQryResponse>> QueryDayTradeStrategySchemeIncome(
            DayTradeStrategySchemeIncomeQryRequest request)
        {
            return await ExecAsync(DayTradeStrategySchemeIncomeQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.QueryDayTradeStrategySchemeIncome, UcfFunctionID.DayTradeStrategySchemeIncomeQry,
                request.ToIT2Packer(), (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Queries the floating income of day-trade strategies for the current session. The
        /// historical variant below uses a separate function id.
        /// </summary>
        public async Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QueryDayTradeStrategyFloatIncome(
            DayTradeStrategyFloatIncomeQryRequest request)
        {
            return await ExecAsync(DayTradeStrategyFloatIncomeQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.QueryDayTradeStrategyFloatIncome, UcfFunctionID.DayTradeStrategyFloatIncomeQry,
                request.ToIT2Packer(), (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Reads the risk settings of day-trade strategies. DayTradeStrategyRiskSet below writes
        /// them.
        /// </summary>
        public async Task<Reply<DayTradeStrategyRiskInfoQryResponse>> QueryDayTradeStrategyRiskInfo(
            DayTradeStrategyRiskInfoQryRequest request)
        {
            return await ExecAsync(DayTradeStrategyRiskInfoQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.QueryDayTradeStrategyRiskInfo, UcfFunctionID.DayTradeStrategyRiskInfoQry,
                request.ToIT2Packer(), (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Sets day-trade strategy risk parameters. The outcome is carried in the Reply, not
        /// thrown.
        /// </summary>
        public async Task<Reply<DayTradeStrategyRiskSetResponse>> DayTradeStrategyRiskSet(
            DayTradeStrategyRiskSetRequest request)
        {
            return await ExecAsync(DayTradeStrategyRiskSetResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.DayTradeStrategyRiskSet, UcfFunctionID.DayTradeStrategyRiskSet, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Queries the strategies available to build schemes from.
        /// </summary>
        public async Task<Reply<StrategyInfoQryResponse>> StrategyInfoQry(
            StrategyInfoQryRequest request)
        {
            return await ExecAsync(StrategyInfoQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategyInfoQry, UcfFunctionID.StrategyInfoQry, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Queries managed strategy signals.
        /// </summary>
        public async Task<Reply<StrategySignalmngQryResponse>> StrategySignalMngQry(
            StrategySignalmngQryRequest request)
        {
            return await ExecAsync(StrategySignalmngQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySignalMngQry, UcfFunctionID.StrategySignalMngQry, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Queries the stocks attached to strategy signals.
        /// </summary>
        public async Task<Reply<StrategySignalStockQryResponse>> StrategySignalStockQry(
            StrategySignalStockQryRequest request)
        {
            return await ExecAsync(StrategySignalStockQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySignalStockQry, UcfFunctionID.StrategySignalStockQry, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// 方案定制查询接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<StrategySchemeInfoQryResponse>> QueryStrategySchemeInfo(
            StrategySchemeInfoQryRequest request)
        {
            // Queries customised scheme information, as opposed to per-detail rows.
            return await ExecAsync(StrategySchemeInfoQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.QueryStrategySchemeInfo, UcfFunctionID.StrategySchemeInfoQry, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Pauses a whole scheme. StrategySchemeDetailPause acts on a single detail line instead.
        /// </summary>
        public async Task<Reply<StrategySchemePauseResponse>> StrategySchemePause(
            StrategySchemePauseRequest request)
        {
            return await ExecAsync(StrategySchemePauseResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySchemePause, UcfFunctionID.StrategySchemePause, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Builds, that is starts, a whole scheme.
        /// </summary>
        public async Task<Reply<StrategySchemeBuildResponse>> StrategySchemeBuild(
            StrategySchemeBuildRequest request)
        {
            return await ExecAsync(StrategySchemeBuildResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySchemeBuild, UcfFunctionID.StrategySchemeBuild, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }


        /// <summary>
        /// Deletes a scheme on the server. Nothing is cached locally here, so there is nothing else
        /// to clear.
        /// </summary>
        public async Task<Reply<StrategySchemeDeleteResponse>> StrategySchemeDelete(
            StrategySchemeDeleteRequest request)
        {
            return await ExecAsync(StrategySchemeDeleteResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySchemeDelete, UcfFunctionID.StrategySchemeDelete, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Withdraws a whole scheme.
        /// </summary>
        public async Task<Reply<StrategySchemeWithdrawResponse>> StrategySchemeWithdraw(
            StrategySchemeWithdrawRequest request)
        {
            return await ExecAsync(StrategySchemeWithdrawResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySchemeWithdraw, UcfFunctionID.StrategySchemeWithdraw, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Pauses one detail line of a scheme.
        /// </summary>
        public async Task<Reply<StrategySchemeDetailPauseResponse>> StrategySchemeDetailPause(
            StrategySchemeDetailPauseRequest request)
        {
            return await ExecAsync(StrategySchemeDetailPauseResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySchemeDetailPause, UcfFunctionID.StrategySchemeDetailPause, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Builds one detail line of a scheme.
        /// </summary>
        public async Task<Reply<StrategySchemeDetailBuildResponse>> StrategySchemeDetailBuild(
            StrategySchemeDetailBuildRequest request)
        {
            return await ExecAsync(StrategySchemeDetailBuildResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySchemeDetailBuild, UcfFunctionID.StrategySchemeDetailBuild, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// Queries historical floating income. It passes the same ApiFunctionName as the
        /// current-day query, while the function id differs.
        /// </summary>
        public async Task<Reply<DayTradeStrategyHisFloatIncomeQryResponse>> QueryDayTradeStrategyHisFloatIncome(
            DayTradeStrategyHisFloatIncomeQryRequest request)
        {
            return await ExecAsync(DayTradeStrategyHisFloatIncomeQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.QueryDayTradeStrategyFloatIncome, UcfFunctionID.DayTradeStrategyHisFloatIncomeQry,
                request.ToIT2Packer(), (rep, pck) => (rep is TORREBEX.Communication.IT2ResultSet) ? pck.ResultSet : null);
        }

        /// <summary>
        /// 查询方案明细委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<StrategySchemeEntrustQryResponse>> QueryStrategySchemeEntrust(
            StrategySchemeEntrustQryRequest request)
        {
            // Returns the entrusts placed under scheme detail lines.
            return await ExecAsync(StrategySchemeEntrustQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.QueryStrategySchemeEntrust, UcfFunctionID.StrategySchemeEntrustQry, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// 查询方案明细成交
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<StrategySchemeDealQryResponse>> QueryStrategySchemeDeal(
            StrategySchemeDealQryRequest request)
        {
            // Returns the deals filled under scheme detail lines.
            return await ExecAsync(StrategySchemeDealQryResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.QueryStrategySchemeDeal, UcfFunctionID.StrategySchemeDealQry, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// 更新策略方案
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<StrategySchemeUpdateResponse>> StrategySchemeUpdate(
            StrategySchemeUpdateRequest request)
        {
            // Sends updated scheme parameters. The reply data is present only for a result-set
            // answer.
            return await ExecAsync(StrategySchemeUpdateResponse.FromDynamic, request.guid, request.title,
                ApiFunctionName.StrategySchemeUpdate, UcfFunctionID.StrategySchemeUpdate, request.ToIT2Packer(),
                (rep, pck) => rep is TORREBEX.Communication.IT2ResultSet ? pck.ResultSet : null);
        }

        /// <summary>
        /// 委托回报
        /// </summary>
        /// <param name="data"></param>
        public SchemeEntrustReturn OnSchemeEntrustReturn(byte[] data)
        {
            // Stays null when the pushed message carries no rows, so callers must handle a null
            // return.
            SchemeEntrustReturn entrustReturn = null;
            // The unpacker is taken from the shared T2 context and has to be handed back to it
            // further down; every path through this method reaches that release.
            var unpacker = UcfContext.T2.GetT2UnPacker(data);
            // This is a plain cast, so if the unpacker returned for this data is not an
            // IT2ResultSet it throws InvalidCastException before any field is read.
            var info = (IT2ResultSet)unpacker;
            // An empty result set produces no record at all, rather than a record filled with
            // default values.
            if (!info.IsEmpty)
            {
                // Each field id is read with the default given beside it, so missing fields become
                // empty strings, 0 or '0'. StockType falls back to the A-share type constant
                // instead. FundAccount, StockCode, EntrustPrice and EntrustStatus are read without
                // an explicit default.
                entrustReturn = new SchemeEntrustReturn()
                {
                    SchemeNo = info.GetStr(151246288659, ""),
                    SchemeDetailNo = info.GetStr(151246438985, ""),
                    StrategyNo = info.GetInt(151246728961, 0),
                    InitDate = info.GetInt(151246296297, 0),
                    BatchNo = info.GetInt(151246103185, 0),
                    BranchNo = info.GetInt(151246548509, 0),
                    FundAccount = info.GetStr(151246160963),
                    ExchangeType = info.GetStr(151246133788, ""),
                    StockCode = info.GetStr(151246744961),
                    StockName = info.GetStr(151246844711, ""),
                    StockType = info.GetStr(151246812330, ApiDefines.PSTR_STOCK_TYPE_AG),
                    EntrustBS = info.GetChar(151246050649, '0'),
                    EntrustAmount = info.GetInt(151246078795, 0),
                    EntrustPrice = info.GetDouble(151246579866),
                    EntrustType = info.GetChar(151246166743, '0'),
                    EntrustProp = info.GetStr(151246654154, ""),
                    EntrustStatus = info.GetChar(151246530182),
                    BusinessAmount = info.GetInt(151246260779, 0),
                    EntrustTime = info.GetInt(151246163929, 0) == 0
                        ? info.GetInt(151246015792, 0)
                        : info.GetInt(151246163929, 0),
                    ReportNo = info.GetInt(151246484272, 0),
                    OrderId = info.GetStr(151246765654, ""),
                    OrigOrderId = info.GetStr(151246960935, ""),
                    AccountCode = info.GetStr(151246234441, ""),
                    BusinessBalance = info.GetDouble(151246343611, 0.0),
                    BusinessPrice = info.GetDouble(151246802938, 0.0),
                    CancelInfo = info.GetStr(151246534617, "")
                };

                // The entrust number is not in the initializer because it comes from a separate
                // extraction over the whole unpacker. FormatMessage then rewrites it using
                // ExchangeType. That makes the order matter: ExchangeType must already be set, and
                // the formatted value replaces the raw one.
                entrustReturn.EntrustNo = ExtractEntrustNo(unpacker);
                entrustReturn.EntrustNo = FormatMessage(entrustReturn.EntrustNo,entrustReturn.ExchangeType);
            }

            // The unpacker is released before returning, whether or not a record was built. The
            // returned object holds only copied values, not the unpacker.
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            return entrustReturn;
        }
    }
}
