/*
 * Sends three requests through UfxFunction objects and turns their answers into Reply objects for
 * the ISecuApi interface: a real-time deal query, a historical entrust query and a fund
 * subscription. Each method builds a fresh reply, sets a function number, then gives the call
 * three callbacks. One packs the request's fields, one reads the answer into the reply, and one
 * records an exception's message as the reply's error. The callbacks close over that same reply,
 * so whatever they write is what the method returns once the awaited Call finishes. Nothing is
 * shared between the methods or between calls.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using System;
using System.Threading.Tasks;
using System.Windows;
using TORREBEX.WPF.Core;
using System.Runtime.CompilerServices;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 恒生UF20接口实现
    /// </summary>
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Explicit interface implementation, so it can only be called through an ISecuApi
        /// reference; NoInlining stops the JIT from inlining it into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<Reply<SecuprtDealQryResponse>> ISecuApi.QuerySecuprtDeal(SecuprtDealQryRequest request)
        {
            // The reply is created before the call so both the unpacking callback and the
            // exception callback can write into it; rows added before a failure are not removed
            // here.
            var reply = new Reply<SecuprtDealQryResponse>();

            // The function number picks the real-time deal query; the three callbacks are handed
            // to Call, which is awaited before the reply is returned.
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_ASSET_SECUPRT_REALTIME_QRY,
                PackerHandler = packer =>
                {
                    // Nine fields are declared, each as a parameter with the same size argument
                    // 16000000; AddValue below takes no field name, so the nth value goes with the
                    // nth field declared here.
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, PackerValueType.Param);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, PackerValueType.Param);

                    // Values follow the field list one for one; adding or removing a field means
                    // editing both lists at the same position, or every later value shifts onto
                    // the wrong field, e.g. dropping ClientId alone would send FundAccount as
                    // client_id.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows go into reply.Result, which must already exist when the reply is built,
                    // since Add is called on it directly; an answer with no rows leaves it as it
                    // was created.
                    var respone = reply.Result;
                    // Reads one row per pass until IsEOF; each row is copied field by field into a
                    // new response object, with the Get call (int, string, char, double) matching
                    // the type of the property it fills.
                    while (!unpacker.IsEOF)
                    {
                        var rsp = new SecuprtDealQryResponse()
                        {
                            InitDate = unpacker.GetInt("init_date"),
                            BusinessId = unpacker.GetStr("business_id"),
                            EntrustNo = unpacker.GetStr("entrust_no"),        //我方委托编号
                            FundAccount = unpacker.GetStr("fund_account"),      //资金账号
                            ExchangeType = unpacker.GetStr("exchange_type"),    //交易市场
                            StockAccount = unpacker.GetStr("stock_account"),    //股东代码
                            StockCode = unpacker.GetStr("stock_code"),      //证券代码
                            StockName = unpacker.GetStr("stock_name"),//证券名称
                            EntrustBS = unpacker.GetChar("entrust_bs"),//买卖方向
                            EntrustType = unpacker.GetChar("entrust_type"),//委托类型
                            EntrustProp = unpacker.GetStr("entrust_prop"),//委托属性
                            EntrustPrice = unpacker.GetDouble("entrust_price"),//委托价格
                            EntrustAmount = unpacker.GetInt("entrust_amount"),//委托数量
                            BusinessAmount = unpacker.GetInt("business_amount"),//成交数量
                            BusinessPrice = unpacker.GetDouble("business_price"),//成交价格
                            RealType = unpacker.GetChar("real_type"),//成交类型
                            RealStatus = unpacker.GetChar("real_status"),//成交状态
                            BusinessBalance = unpacker.GetDouble("business_balance"),//成交金额
                            PositionStr = unpacker.GetStr("position_str")
                        };
                        respone.Add(rsp);
#pragma warning disable CS0618 // 类型或成员已过时
                        unpacker.Next();
#pragma warning restore CS0618 // 类型或成员已过时
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            // The reply is returned whether it holds rows, an error message set by the exception
            // callback, or neither.
            return reply;
        }

        /// <summary>
        /// Same shape as the deal query, but the function number selects the historical entrust
        /// query and the request adds a date range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<Reply<SecuprtHisEntrustQryResponse>> ISecuApi.QuerySecuprtHisEntrust(SecuprtHisEntrustQryRequest request)
        {
            var reply = new Reply<SecuprtHisEntrustQryResponse>();

            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_HIS_SECUPRT_TRADE_QRY,
                PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, PackerValueType.Param);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    // start_date and end_date are declared as Int, so the dates are sent as
                    // integers; they sit between user_token and position_str, and their values
                    // below are added at the same positions.
                    packer.AddField("start_date", T2PackerFieldType.Int, 16000000, PackerValueType.Param);
                    packer.AddField("end_date", T2PackerFieldType.Int, 16000000, PackerValueType.Param);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, PackerValueType.Param);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = unpacker =>
                {
                    // Unlike the deal query, each row here carries entrust_status, relation_name
                    // and relation_tel but no business price, balance or real type and status, so
                    // the two response types have separate mappings.
                    var respone = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        var rsp = new SecuprtHisEntrustQryResponse()
                        {
                            EntrustBS = unpacker.GetChar("entrust_bs"),//买卖方向
                            BusinessAmount = unpacker.GetInt("business_amount"),//成交数量
                            EntrustAmount = unpacker.GetInt("entrust_amount"),//委托数量
                            EntrustNo = unpacker.GetStr("entrust_no"),//我方委托编号
                            EntrustPrice = unpacker.GetDouble("entrust_price"),//委托价格
                            EntrustProp = unpacker.GetStr("entrust_prop"),//委托属性
                            EntrustStatus = unpacker.GetChar("entrust_status"),//委托状态
                            EntrustType = unpacker.GetChar("entrust_type"),//委托类型
                            ExchangeType = unpacker.GetStr("exchange_type"),//交易市场
                            FundAccount = unpacker.GetStr("fund_account"),//资金账号
                            InitDate = unpacker.GetInt("init_date"),//委托日期
                            RelationName = unpacker.GetStr("relation_name"),
                            RelationTel = unpacker.GetStr("relation_tel"),
                            StockAccount = unpacker.GetStr("stock_account"),//股东代码
                            StockCode = unpacker.GetStr("stock_code"),//证券代码
                            StockName = unpacker.GetStr("stock_name"),//证券名称
                            PositionStr = unpacker.GetStr("position_str")
                        };
                        respone.Add(rsp);
#pragma warning disable CS0618 // 类型或成员已过时
                        // As in the deal query, Next must run once per row or the loop never
                        // reaches the end.
                        unpacker.Next();
#pragma warning restore CS0618 // 类型或成员已过时
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            return reply;
        }

        /// <summary>
        /// Submits a single fund subscription; its answer is one value read into the reply's
        /// Response, not a list of rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<Reply<InsideFundSubcribeResponse>> ISecuApi.InsideFundSubcribe(InsideFundSubcribeRequest request)
        {
            var reply = new Reply<InsideFundSubcribeResponse>();

            // The function number is written as a literal here, whereas the two queries take
            // theirs from UFTFunctionKey.
            await new UfxFunction()
            {
                FunctionNo = 362204,
                PackerHandler = packer =>
                {
                    // op_entrust_way is declared as Char here, while the two queries declare it as
                    // String; the value packed is request.OpEntrustWay in all three. Twelve fields
                    // are declared and twelve values follow in the same order.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, PackerValueType.Param);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, PackerValueType.Param);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, PackerValueType.Param);
                    // entrust_price is the only Double field, so EntrustPrice must stay the last
                    // value added, right after the Int EntrustAmount.
                    packer.AddField("entrust_price", T2PackerFieldType.Double, 16000000, PackerValueType.Param);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads entrust_no from the current row only, with no loop and no Next call,
                    // and writes it into reply.Response rather than the Result collection the
                    // queries fill.
                    reply.Response.EntrustNo = unpacker.GetStr("entrust_no");
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            // If the exception callback ran, the reply carries its message and EntrustNo keeps
            // whatever value the response held before.
            return reply;
        }
    }
}
