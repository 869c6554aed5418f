/*
 * Sends swap trading requests to the back end through UfxFunction calls and turns the answers into
 * Reply objects. It covers four requests: a batch order submission, a history query for structured
 * products, a split-completion status query and a batch cancellation. Each method follows the same
 * pattern. It creates an empty reply and configures a function with a function number and three
 * callbacks: a packer that declares typed fields and then fills values in the same order, an
 * unpacker that copies answer fields into the reply, and an exception handler that records the
 * message. The method then awaits the call and returns the reply that the callbacks filled.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 互换交易相关接口
    /// </summary>
    public partial class SwapApi : ISwapApi, ITradeApi
    {

        /// <summary>
        /// 互换证券类委托(多条委托)
        /// </summary>
        /// <param name="request"><see cref="SwapSecuBatchEntrustRequest"/></param>
        /// <returns>
        /// <see cref="SwapSecuBatchEntrustResponse"/>
        /// </returns>
        public async Task<Reply<SwapSecuBatchEntrustResponse>> SwapSecuBatchEntrust(SwapSecuBatchEntrustRequest request)
        {
            // The reply is created before the function so that the unpacker and exception
            // callbacks can both write into it through the closure. The same object is returned
            // whether rows were added or an error was set.
            Reply<SwapSecuBatchEntrustResponse> reply = new Reply<SwapSecuBatchEntrustResponse>();

            // dataHandler is the shared handler passed to every function object in this class.
            // FunctionNo selects which back-end service the call invokes.
            UfxFunction function = new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_BATCH_ENTRUST,
                PackerHandler = (packer) =>
                {
                    // Field declarations and the AddValue calls below are matched by position. The
                    // sixteen fields here pair one to one with the sixteen values, so inserting,
                    // removing or reordering a field needs the same change to the values.
                    packer.AddField("资金账户", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("用户token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("证券代码", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("交易市场", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("委托方向", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("委托类型", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("委托价格", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("止损价格", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("算法参数", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("触发模式", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("备注说明", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("币种", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("使用补偿", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("拆分标志", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("预审", T2PackerFieldType.STRING, 16000000, 4);
                    // This is the only field in this request declared RAW. Its value is whatever
                    // CreateBatchEntrustClob builds from the request's entrust list.
                    packer.AddField("撤单表达式", T2PackerFieldType.RAW, 16000000, 4);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.SecurityCode);
                    packer.AddValue(request.ExchangeType);
                    // SwapOrderSide and SwapOrderType fill the two INT fields, and EntrustPrice
                    // and StopPrice fill the two DOUBLE fields. All other values fill STRING
                    // fields.
                    packer.AddValue(request.SwapOrderSide);
                    packer.AddValue(request.SwapOrderType);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.StopPrice);
                    packer.AddValue(request.AlgoParam);
                    packer.AddValue(request.TouchMode);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.CompoFlag);
                    packer.AddValue(request.SplitFlag);
                    packer.AddValue(request.PreTrade);

                    // Added last because the RAW field was declared last. All orders in
                    // SwapEntrustClob travel in this single value rather than as repeated rows.
                    packer.AddValue(CreateBatchEntrustClob(request.SwapEntrustClob));

                },
                UnPackerHandler = (unpack) =>
                {

                    // The per-order results are not top-level fields of the answer. They sit
                    // inside this one raw field, which must be opened with a second unpacker
                    // before any row can be read.
                    byte[] param = unpack.GetRaw("应答内容文本srvCont");

                    IT2UnPacker contract =  TORREBEX.WPF.Core.UcfContext.T2.GetT2UnPacker(param);

                    // Each nested row becomes one response item. An empty nested result leaves
                    // reply.Result empty, and a missing column yields an empty string for that
                    // property.
                    while (!contract.IsEOF)
                    {
                        var item = new SwapSecuBatchEntrustResponse();
                        item.BatchNo = contract.GetStr("批次号", "");
                        item.ContractId = contract.GetStr("交易需求书编号", "");
                        item.EntrustNo = contract.GetStr("委托编号", "");
                        reply.Result.Add(item);
                        // Advancing the cursor is what ends the loop. Without Next, IsEOF would
                        // never change and the same row would be added again and again.
                        contract.Next();
                    }

                },
                ExceptionHandler = (ex) =>
                {
                    // The error message is recorded on the reply instead of being rethrown here,
                    // so callers check the reply to detect failure.
                    reply.SetError(ex.Message);
                }
            };
            // Awaited before returning, so the reply is handed back only after the call completes
            // rather than while it is still pending.
            await function.Call();
            return reply;
        }



        /// <summary>
        /// 结构商品历史明细查询
        /// </summary>
        /// <param name="request"><see cref="SwapOptiStruDetailQryRequest"/></param>
        /// <returns>
        /// <see cref="SwapOptiStruDetailQryResponse"/>
        /// </returns>
        public async Task<Reply<SwapOptiStruDetailQryResponse>> SwapOptiStruDetailQry(SwapOptiStruDetailQryRequest request)
        {
            Reply<SwapOptiStruDetailQryResponse> reply = new Reply<SwapOptiStruDetailQryResponse>();
            UfxFunction function = new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_OPTI__STRU_DETAIL_QRY,
                PackerHandler = (packer) =>
                {
                    // Four fields, matched by position with the four values below. ValueDate fills
                    // the INT field.
                    packer.AddField("用户token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("交易需求书编号", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("交易单位", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("估值日期", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ContractId);
                    packer.AddValue(request.TradeUnit);
                    packer.AddValue(request.ValueDate);
                },
                UnPackerHandler = (unpack) =>
                {
                    // Unlike the batch entrust answer, these rows are read straight from the
                    // top-level unpacker, with one SwapOptiStruDetailQryResponse per row.
                    var list = reply.Result;
                    while (!unpack.IsEOF)
                    {
                        // Missing string columns default to an empty string and missing numeric
                        // columns to 0. A zero balance, price or date can therefore mean the
                        // column was absent. ContractId is copied from the request rather than
                        // read from the row, so every item carries the contract that was queried.
                        SwapOptiStruDetailQryResponse o = new SwapOptiStruDetailQryResponse()
                        {
                            MoneyType = unpack.GetStr("币种", ""),
                            TradeUnit = unpack.GetStr("交易单位", ""),
                            CallableTriggeredBarrierLevel = unpack.GetStr("可赎回触发水平", ""),
                            CompactBalance = unpack.GetDouble("契约余额", 0),
                            BeginPrice = unpack.GetDouble("起始价格", 0),
                            EndDate = unpack.GetInt("到期日", 0),
                            LzdKoRebateRate = unpack.GetStr("饺子敲出赔付率", ""),
                            StartDate = unpack.GetInt("起始日", 0),
                            StockCode = unpack.GetStr("证券代码", ""),
                            StrikePrice = unpack.GetStr("执行价格", ""),
                            UpperLeverageRatio = unpack.GetStr("最大杠杆比例", ""),
                            CallCap = unpack.GetStr("封顶因子", ""),
                            CallLeverageRatio = unpack.GetStr("看涨杠杆比例", ""),
                            CallPut = unpack.GetStr("看涨看跌", ""),
                            Haski = unpack.GetStr("赎回价格", ""),
                            KiBarrierLevel = unpack.GetStr("实际触发水平", ""),
                            KoEnhanceCoefficient = unpack.GetStr("增强型障碍调节系数", ""),
                            KoEnhanceStrike = unpack.GetStr("增强型障碍敲出价格", ""),
                            CallStrikePrice = unpack.GetStr("看涨执行价格", ""),
                            KoObservDateList = unpack.GetStr("观察日敲出报价", ""),
                            KoObservDateNext = unpack.GetStr("当前观察日敲出报价", ""),
                            KoRebateNextAbs = unpack.GetStr("当前观察日敲出赔付率", ""),
                            KoRebateNextAnn = unpack.GetStr("当前观察日敲出赔付金额", ""),
                            LizardOutBarrierLevel = unpack.GetStr("蜥蜴范围下沿赔付率", ""),
                            LizardOutNextObsdate = unpack.GetStr("蜥蜴范围下沿下一观察日", ""),
                            LowerLeverageRatio = unpack.GetStr("下跌杠杆比率", ""),
                            LzdKoRebateRateNextObsDate = unpack.GetStr("饺子敲出赔付率下一观察日", ""),
                            OptionsTypeName = unpack.GetStr("期权类型名称", ""),
                            PortfolioWeight = unpack.GetStr("持仓份额", ""),
                            PrincipalProtectedFloor = unpack.GetStr("保本下沿", ""),
                            PutLeverageRatio = unpack.GetStr("看跌杠杆比率", ""),
                            UpperBarrierNextLevel = unpack.GetStr("执行价格", ""),
                            ClientId = unpack.GetStr("客户编号", ""),
                            ContractId = request.ContractId,
                        };
                        list.Add(o);

                        // Moves to the next row. The loop stops once IsEOF becomes true, and an
                        // answer with no rows leaves the list empty.
                        unpack.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Failures are recorded on the same reply, so a caller can receive rows from a
                    // partial read together with an error message.
                    reply.SetError(ex.Message);
                }
            };
            await function.Call();
            return reply;
        }



        /// <summary>
        /// 获取拆分处理完成状态
        /// </summary>
        /// <param name="request"><see cref="SwapGetSplitFinishRequest"/></param>
        /// <returns>
        /// <see cref="SwapGetSplitFinishResponse"/>
        /// </returns>
        public async Task<Reply<SwapGetSplitFinishResponse>> SwapGetSplitFinishQry(SwapGetSplitFinishRequest request)
        {
            Reply<SwapGetSplitFinishResponse> reply = new Reply<SwapGetSplitFinishResponse>();
            UfxFunction function = new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_SPLIT_FINISH_QRY,
                PackerHandler = (packer) =>
                {
                    // Four fields, paired by position with the values below. OrderDate fills the
                    // INT field and the other three fill STRING fields.
                    packer.AddField("用户token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("交易需求书编号", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("产品子类别", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("委托日期", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ContractId);
                    packer.AddValue(request.PDSubClass);
                    packer.AddValue(request.OrderDate);
                },
                UnPackerHandler = (unpack) =>
                {
                    // Only one value is read here, into reply.Response rather than a list, with no
                    // row loop. When the field is absent, the status defaults to the string 否
                    // ("no").
                    reply.Response.FinishedStatus = unpack.GetStr("委托处理完成状态", "否");
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                }
            };
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 互换证券类委托批量撤单
        /// </summary>
        /// <param name="request"><see cref="SwapBatchWithdrawRequest"/></param>
        /// <returns>
        /// <see cref="SwapBatchWithdrawResponse"/>
        /// </returns>
        public async Task<Reply<SwapBatchWithdrawResponse>> SwapBatchWithdraw(SwapBatchWithdrawRequest request)
        {
            Reply<SwapBatchWithdrawResponse> reply = new Reply<SwapBatchWithdrawResponse>();
            UfxFunction function = new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_BATCH_WITHDRAW,
                PackerHandler = (packer) =>
                {
                    // Three fields, paired by position with the three values below. The
                    // cancellation expression is RAW, like the last field of the batch entrust.
                    packer.AddField("用户token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("资金账户", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("撤单表达式", T2PackerFieldType.RAW, 16000000, 4);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    // All entrust numbers to cancel go into this single value, built by
                    // CreateBatchWithdrawClob from EntrustNoList.
                    packer.AddValue(CreateBatchWithdrawClob(request.EntrustNoList));
                },
                UnPackerHandler = (unpack) =>
                {
                    
                },
                ExceptionHandler = (ex) =>
                {
                    // No answer fields are read for a cancellation, so the returned reply carries
                    // nothing beyond what SetError records here.
                    reply.SetError(ex.Message);
                }
            };
            await function.Call();
            return reply;
        }



    }
}
