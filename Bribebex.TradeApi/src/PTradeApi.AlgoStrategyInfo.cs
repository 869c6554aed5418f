/*
 * Three async queries fetch algorithmic-trading strategy data from a UFX service: strategies
 * grouped by provider, the H5 strategy list, and the parameters of one strategy with their select
 * options and show/edit logic. Each query follows the same path. It returns an error reply at once
 * when ReloginRequired is set. Otherwise it builds a UfxFunction with a function number, declares
 * the fields and then adds the request values in the same order, reads a nested record set from
 * one raw field through a second T2 unpacker, and releases that unpacker. Failures are turned into
 * reply errors. The parameter query also wires ValueChanged handlers so that choosing an option
 * changes the visibility and editability of other parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Newtonsoft.Json;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    partial class PTradeApi
    {
        /// <summary>
        /// 查询策略详细信息
        /// </summary>
        public async Task<Reply<QueryStrategyInfoResponse>> QueryStrategyInfos(QueryStrategyInfoRequest request)
        {
            // The reply is created before the relogin check so that the early return and every
            // handler work on the same object that is returned.
            var reply = new Reply<QueryStrategyInfoResponse>();
            // When a relogin is pending, no service call is made; ReplyWithError marks the reply
            // and it goes straight back to the caller.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // The handlers are closures over reply and request, and Call is awaited, so the reply
            // is filled in before this method returns it.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180332,
                PackerHandler = packer =>
                {
                    // The AddValue calls below follow the order of these AddField calls, with
                    // RequestPacker in the position HeaderPacker holds among the fields.
                    // Reordering only one of the two lists would pair values with the wrong
                    // fields.
                    HeaderPacker(packer);
                    packer.AddField(Fields.OpStation, T2PackerFieldType.PCHAR, 16000000, 4);
                    packer.AddField(Fields.ExchangeType, T2PackerFieldType.PCHAR, 16000000, 4);
                    packer.AddField(Fields.FundAccount, T2PackerFieldType.PCHAR, 16000000, 4);
                    // AssetProp is declared as a single CHAR, while the other request fields are
                    // PCHAR strings.
                    packer.AddField(Fields.AssetProp, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(Fields.AlgoSceneCode, T2PackerFieldType.PCHAR, 16000000, 4);
                    packer.AddField(Fields.Password, T2PackerFieldType.PCHAR, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.AlgoSceneCode);
                    packer.AddValue(request.Password);
                },
                UnPackerHandler = unpacker =>
                {
                    // An empty answer returns here, leaving StrategyProviders and StrategyInfos
                    // unset.
                    if (unpacker.IsEOF)
                    {
                        return;
                    }
                    // 策略组
                    var dict = new Dictionary<int, AlgoStrategyProvider>();
                    // 策略
                    var strategyInfos = new List<AlgoStrategyInfo>();
                    // 获取
                    var algoSceneCode = unpacker.GetStr(Fields.AlgoSceneCode);
                    // The strategy rows come as a nested record set carried raw in one field, so a
                    // second unpacker is opened over it. algoSceneCode is read once from the outer
                    // record and copied onto every strategy.
                    var strategyListReply = unpacker.GetRaw(Fields.StrategyList);
                    var detail = UcfContext.T2.GetT2UnPacker(strategyListReply);
                    while (!detail.IsEOF)
                    {
                        // 策略组
                        var strategyProviderId = detail.GetInt(Fields.StrategyProviderId);
                        var strategyProviderName = detail.GetStr(Fields.StrategyProviderName);
                        // Providers repeat across rows, so they are kept once per id and the first
                        // row's name wins. Example: rows (1, A), (1, B), (2, C) give two providers
                        // and three strategies.
                        if (!dict.ContainsKey(strategyProviderId))
                        {
                            var newStrategyProvider = new AlgoStrategyProvider
                            {
                                StrategyProviderId = strategyProviderId,
                                StrategyProviderName = strategyProviderName
                            };
                            dict.Add(strategyProviderId, newStrategyProvider);
                        }
                        // 策略
                        var info = new AlgoStrategyInfo();
                        info.StrategyId = detail.GetInt(Fields.StrategyId);
                        info.StrategyName = detail.GetStr(Fields.StrategyName);
                        info.AlgoSceneCode = algoSceneCode;
                        info.StrategyProviderId = strategyProviderId;
                        info.AlgoTcaStrategyClass = detail.GetInt(Fields.AlgoTcaStrategyClass);
                        strategyInfos.Add(info);

                        // Next moves to the following row, and the loop ends when IsEOF turns
                        // true.
                        detail.Next();
                    }

                    reply.Response.StrategyProviders = dict.Values.ToList();
                    reply.Response.StrategyInfos = strategyInfos;
                    // The nested unpacker is handed back to UcfContext.T2 after both lists have
                    // been assigned.
                    UcfContext.T2.ReleaseT2UnPacker(detail);
                },
                ExceptionHandler = ex =>
                {
                    // A UfxException keeps its service error code; any other exception records
                    // only its message.
                    var ufxEx = ex as UfxException;
                    if (ufxEx != null)
                    {
                        reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                    // DetectReloginRequired receives the message after the error has been
                    // recorded.
                    DetectReloginRequired(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 查询H5策略下详细信息
        /// </summary>
        public async Task<Reply<QueryH5StrategyInfoResponse>> QueryH5StrategyInfos(QueryH5StrategyInfoRequest request)
        {
            // This follows the same relogin short-circuit as QueryStrategyInfos.
            var reply = new Reply<QueryH5StrategyInfoResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180903,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(Fields.OpStation, T2PackerFieldType.PCHAR, 16000000, 4);
                    packer.AddField(Fields.FundAccount, T2PackerFieldType.PCHAR, 16000000, 4);
                    packer.AddField(Fields.AssetProp, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(Fields.Password, T2PackerFieldType.PCHAR, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                },
                UnPackerHandler = unpacker =>
                {
                    // Each row of the StrategyListByAlgoScene record set becomes its own entry in
                    // reply.Result instead of being placed in reply.Response.
                    var strategyListReply = unpacker.GetRaw(Fields.StrategyListByAlgoScene);
                    var detail = UcfContext.T2.GetT2UnPacker(strategyListReply);
                    while (!detail.IsEOF)
                    {
                        var result = new QueryH5StrategyInfoResponse();
                        result.StrategyId = detail.GetInt(Fields.StrategyId);
                        result.StrategyName = detail.GetStr(Fields.StrategyName);
                        result.AlgoTcaStrategyClass = detail.GetInt(Fields.AlgoTcaStrategyClass);
                        result.ExtendInfo = detail.GetStr(Fields.ExtendInfo);
                        // OpenSet is true when ExtendInfo contains the OpenSetConst text anywhere
                        // inside it.
                        result.OpenSet = result.ExtendInfo.Contains(OpenSetConst);

                        reply.Result.Add(result);
                        detail.Next();
                    }
                    UcfContext.T2.ReleaseT2UnPacker(detail);
                },
                ExceptionHandler = ex =>
                {
                    var ufxEx = ex as UfxException;
                    if (ufxEx != null)
                    {
                        reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                    DetectReloginRequired(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 查询策略参数详细信息以及逻辑详细信息
        /// </summary>
        public async Task<Reply<QueryStrategyParameterResponse>> QueryStrategyParameters(QueryStrategyParameterRequest request)
        {
            // 参数列表
            var reply = new Reply<QueryStrategyParameterResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180333,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(Fields.OpStation, T2PackerFieldType.PCHAR, 16000000, 4);
                    packer.AddField(Fields.ExchangeType, T2PackerFieldType.PCHAR, 16000000, 4);
                    packer.AddField(Fields.FundAccount, T2PackerFieldType.PCHAR, 16000000, 4);
                    packer.AddField(Fields.AssetProp, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(Fields.AlgoSceneCode, T2PackerFieldType.PCHAR, 16000000, 4);
                    packer.AddField(Fields.StrategyProviderId, T2PackerFieldType.LONG, 16000000, 4);
                    packer.AddField(Fields.StrategyId, T2PackerFieldType.LONG, 16000000, 4);
                    packer.AddField(Fields.Password, T2PackerFieldType.PCHAR, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.AlgoSceneCode);
                    packer.AddValue(request.StrategyProviderId);
                    packer.AddValue(request.StrategyId);
                    packer.AddValue(request.Password);
                },
                UnPackerHandler = unpacker =>
                {
                    // 得到参数SELECT映射
                    var dictSelect = LoadAlgoParamSelects(unpacker.GetRaw(Fields.ParamSelectList));
                    // 得到参数逻辑映射
                    var dictLogic = LoadAlgoParamLogics(unpacker.GetRaw(Fields.ParamLogicList));

                    // 策略，参数列表
                    var strategyListReply = unpacker.GetRaw(Fields.StrategyParamList);
                    var detail = UcfContext.T2.GetT2UnPacker(strategyListReply);
                    // The try covers both the row loop and the logic loop, so the nested unpacker
                    // is released even if either one throws.
                    try
                    {
                    // 参数字典
                    var dictParams = new Dictionary<string, QueryStrategyParameterResponse>();
                    while (!detail.IsEOF)
                    {
                        var result = new QueryStrategyParameterResponse();

                        result.ParamName = detail.GetStr(Fields.ParamName);
                        result.DisplayName = detail.GetStr(Fields.DisplayName);
                        result.DefaultValue = detail.GetStr(Fields.DefaultValue);
                        result.LowValue = detail.GetDouble(Fields.LowValue);
                        result.TopValue = detail.GetDouble(Fields.TopValue);
                        result.FieldScale = detail.GetInt(Fields.FieldScale);
                        // For these flag fields, only the character '1' means true; any other
                        // character gives false.
                        result.MandatoryFlag = detail.GetChar(Fields.MandatoryFlag) == '1';
                        result.VisibleFlag = detail.GetChar(Fields.VisibleFlag) == '1';
                        result.EditorFlag = detail.GetChar(Fields.EditorFlag) == '1';
                        result.DisplayOrder = detail.GetDouble(Fields.DisplayOrder);
                        result.Description = detail.GetStr(Fields.Description);
                        // Enum.Parse throws if the ControlDefine text is not an AlgoControlDefine
                        // member name; the finally below still releases the unpacker.
                        result.ControlDefine = (AlgoControlDefine)Enum.Parse(typeof(AlgoControlDefine), detail.GetStr(Fields.ControlDefine));
                        result.AlgoParamCheckMode = detail.GetChar(Fields.AlgoParamCheckMode);
                        result.TopValueDirection = detail.GetChar(Fields.TopValueDirection);
                        result.LowValueDirection = detail.GetChar(Fields.LowValueDirection);

                        // 和时间相关，提取时间提示
                        if (result.ControlDefine == AlgoControlDefine.TimeInputSelect)
                        {
                            // For time inputs, RightDisplayText is not stored. It is turned into
                            // two masks instead, a plain one and an optimized one, and the plain
                            // Mask later converts the default value.
                            var rightDisplayText = detail.GetStr(Fields.RightDisplayText);
                            result.Mask = AlgoUtil.ConvertDateTimeMask(rightDisplayText, false);
                            result.OptimizedMask = AlgoUtil.ConvertDateTimeMask(rightDisplayText, true);
                        }
                        else
                        {
                            result.RightDisplayText = detail.GetStr(Fields.RightDisplayText);   
                        }

                        // 防止linq查询
                        if (dictSelect.ContainsKey(result.ParamName))
                        {
                            // Parameters with no entry in dictSelect keep whatever
                            // AlgoParamSelects holds after construction.
                            result.AlgoParamSelects = dictSelect[result.ParamName];
                        }

                        // Dictionary.Add throws on a repeated ParamName. Keying by name lets the
                        // logic handlers below look up their target parameter directly.
                        dictParams.Add(result.ParamName, result);
                        reply.Result.Add(result);

                        detail.Next();
                    }

                    // 设置逻辑映射和初始值
                    foreach (var param in dictParams.Values)
                    {
                        // 先设置逻辑
                        if (dictLogic.ContainsKey(param.ParamName))
                        {
                            // The handler is attached before the initial value is assigned below.
                            // If assigning Value raises ValueChanged, the defaults already apply
                            // their logic. Because every parameter is already in dictParams, the
                            // targets exist even when they come later in this loop.
                            param.ValueChanged += delegate
                            {
                                var logics = dictLogic[param.ParamName];
                                foreach (var logic in logics)
                                {
                                    // The current Value is matched to a select through
                                    // SelectValue, and only logic entries whose SelectId equals
                                    // that select's id are applied. Example: Value "2" matches a
                                    // select with SelectId 5, so only the logic entries with
                                    // SelectId 5 change their targets.
                                    var value = param.AlgoParamSelects.FirstOrDefault(s => s.SelectValue == param.Value);
                                    if (value == null || value.SelectId != logic.SelectId)
                                    {
                                        continue;
                                    }
                                    // 触发方的设置
                                    var triggered = dictParams[logic.ParamName];
                                    // The target parameter named by the logic entry takes that
                                    // entry's visible and editable flags.
                                    triggered.VisibleFlag = logic.VisibleFlag;
                                    triggered.EditorFlag = logic.EditorFlag;
                                }
                            };
                        }
                       
                        // 设置初始值
                        if (param.ControlDefine == AlgoControlDefine.TimeInputSelect)
                        {
                            // Time defaults are converted with the Mask that was built from
                            // RightDisplayText in the row loop.
                            param.Value = AlgoUtil.ConvertDateTime(param.DefaultValue, param.Mask);
                        }
                        else if (param.ControlDefine == AlgoControlDefine.NumberInput)
                        {
                            // Number inputs with a null or empty default start at StrZero instead
                            // of an empty value.
                            param.Value = string.IsNullOrEmpty(param.DefaultValue) ? StrZero : param.DefaultValue;
                        }
                        else
                        {
                            param.Value = param.DefaultValue;
                        }

                        // 目前OtherPriceCode不知道为什么bug，默认治传000事
                        if (param.ParamName == AlgoParamConst.OtherPriceCode)
                        {
                            // OtherPriceCode is left-padded with '0' to six characters, so "12"
                            // becomes "000012". Values of six or more characters stay unchanged.
                            param.Value = param.Value.PadLeft(6, '0');
                        }
                    }

                    }
                    finally
                    {
                        // The release happens after the logic and default-value loop, and also
                        // runs when an exception is thrown.
                        UcfContext.T2.ReleaseT2UnPacker(detail);
                    }
                },
                ExceptionHandler = ex =>
                {
                    // This handler records the error code or message the same way as the other
                    // queries, but it does not call DetectReloginRequired.
                    var ufxEx = ex as UfxException;
                    if (ufxEx != null)
                    {
                        reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            }.Call();
            // On failure the reply carries the error, and reply.Result holds whatever parameters
            // were added before the exception.
            return reply;
        }
    }
}
