/*
 * Wraps several swap-product counter calls: a paged deal-history query, order entry, order
 * amendment and split declaration. Each is built as a UfxFunction with a function number, a packer
 * that declares typed fields and then adds values in that order, an unpacker that copies tagged
 * reply fields, and an exception handler that stores the message on the Reply. Every method
 * creates its Reply first, lets the handlers fill it while awaiting Call, and then returns it. The
 * order number that entry reads from tag 1790 is the value amendment sends in the same tag, and
 * entry also passes the new order to UfxCallback.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class SwapApi : ISwapApi, ITradeApi
    {
        /// <summary>
        /// 互换产品历史成交查询
        /// 注意：一个请求过来，如果有存在多个分单记录，且某次请求返回行数低于限制行数，则只返回当次请求结果；当次请求行数高于限制行数（则内部循环迭代取出所有记录），返回的结果包含本次及下次请求记录，即返回多个请求结果的合集
        /// </summary>
        /// <param name="request">请求参数</param>
        public async Task<Reply<SwapDealQryResponse>> QueryPTradeSwapDeal(SwapDealQryRequest request)
        {
            // One reply is shared by every round of the loop below, so rows from all rounds end up
            // in a single result.
            Reply<SwapDealQryResponse> reply = new Reply<SwapDealQryResponse>();

            // Seeding count with the page size lets the while test pass on the first round.
            // Math.Max turns a zero or negative QueryRequestNum into 1, so any round that returns
            // at least one row counts as a full page.
            int count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";

            // Another round runs only after a full page. For example, with QueryRequestNum 50, a
            // round of 50 rows loops again, while a following round of 20 rows ends the loop.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset so that count measures only the rows of the round about to run.
                count = 0;

                // Each round sends the same function number, and its packer adds no fields. Await
                // finishes the whole round, unpacking included, before positionStr is tested
                // below.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = PTradeFunctionKey.FUNC_SWAP_PTRADE_DEAL_QRY,
                    PackerHandler = packer =>
                      {
                      },
                    UnPackerHandler = unpacker =>
                      {
                          // Reads every row the counter returned in this round. An empty reply
                          // leaves count at 0, which ends the outer loop.
                          while (!unpacker.IsEOF)
                          {
                              // Rows are appended to reply.Result, the collection carried across
                              // rounds, rather than to a per-round list.
                              var response = reply.Result;
                              // Some tags are read twice with different types: 40040 fills both
                              // InitDate and EntrustDate, and 40060 fills BusinessAmount as an int
                              // and BusinessAmountDouble as a double. Absent tags fall back to the
                              // defaults given in each call.
                              var entrust = new SwapDealQryResponse
                              {
                                  FundAccount = unpacker.GetStr("40302", ""),                //资产账户
                                  ContractId = unpacker.GetStr("48038", ""),                 //合约编号
                                  InitDate = unpacker.GetInt("40040", 0),                //业务发生日期
                                  RealType = unpacker.GetChar("40350", '0'),                  //实时状态 H-已申报;N-未申报;W-已申报待审核;1-二次申报过程中;X-已申报已审批;Y-已申报未审批;2-分单申报失败;C-已分单;P-已分单一部分;J-已分单待审核;R-已分单已审核;D-已分单已审核未申报;M-已分单未申报
                                  RealStatus = unpacker.GetChar("40372", '0'),                //委托实时状态 1-已产生 2-NA 3-已申报 4-正报 5-已报 6-场内废单 7-已成 E-部成 8-已撤 9-部撤 A-已报待撤 B-余废 C-待二次 D-已二次 F-无效 J-核对中 M-已核准;Z通用
                                  ExchangeType = unpacker.GetStr("40200", ""),             //市场类型
                                  AssetType = unpacker.GetChar("48104", ' '),                 //资产类型 e 权益互换 f 期权互换 R 收益互换
                                  SecurityCode = unpacker.GetStr("48118", ""),              //证券代码
                                  OrderSide = unpacker.GetInt("48064", 0),                //证券买卖方向 0-买入 1-卖出 3-担保品买入 4-担保品卖出 7-持有(期权业务时使用)(期权行权时使用，表示持有标的，新版中为7-主动行权) 8-弃权操作(期权行权时使用，一般为系统自动操作) 9-自动行权(期权行权时使用) B-部分行权(期权行权时使用，部分行权后自动生成) C-强制行权(期权行权时使用)
                                  BusinessPrice = unpacker.GetDouble("40450", 0D),             //成交均价
                                  BusinessAmount = unpacker.GetInt("40060", 0),              //本次成交数量
                                  BusinessTime = unpacker.GetInt("40068", 0),               //成交时间 YYYYMMDD
                                  BusinessId = unpacker.GetStr("40122", ""),              //成交编号
                                  BusinessBalance = unpacker.GetDouble("40205", 0D),             //成交金额
                                  OrderId = unpacker.GetStr("40012", ""),                //委托单号
                                  PositionStr = unpacker.GetStr("48112", ""),                //定位串
                                  ClientId = unpacker.GetStr("40541", ""),                 //客户代码
                                  OrderStatus = unpacker.GetChar("40307", ' '),               //委托状态 1-已产生 2-NA 3-已申报 4-正报 5-已报 6-场内废单 7-已成 E-部成 8-已撤 9-部撤 A-已报待撤 B-余废 C-待二次 D-已二次 J-核对中 F-无效 M-已核准 Z-柜台拒单 V-场内拒单
                                  EntrustReference = unpacker.GetStr("48132", ""),         //委托参考
                                  EntrustDate = unpacker.GetInt("40040", 0),             //委托日期 YYYYMMDD
                                  SecurityName = unpacker.GetStr("48140", ""),              //证券名称
                                  BusinessAmountDouble = unpacker.GetDouble("40060", 0D),        //成交数量
                                  CompoFlag = unpacker.GetStr("48152", "")                   //成分标识位 通过：0x30
                              };

                              // Overwritten on every row, including rows filtered out below, so
                              // after a round it holds the last row's position string. It is never
                              // cleared between rounds.
                              positionStr = entrust.PositionStr;
                              // Drops rows whose RealType or RealStatus is '2', which the field
                              // notes describe as a failed split declaration and NA. Such rows are
                              // still counted and still update positionStr.
                              if ((entrust.RealType != '2') && (entrust.RealStatus != '2'))
                              {
                                  response.Add(entrust);
                              }
                              // Advance before counting, so the IsEOF test sees the next row.
                              unpacker.Next();
                              // Counts raw rows, not kept rows, so filtering cannot make a full
                              // page look short and stop paging early.
                              count++;
                          }
                      },
                    ExceptionHandler = ex =>
                      {
                          // Records the exception message on the reply. Rows already added in
                          // earlier rounds stay in the result.
                          reply.SetError(ex.Message);
                      }
                }.Call();

                // A last row with an empty position string ends paging even after a full page.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // Returns all kept rows from all rounds, together with any recorded error.
            return reply;
        }

        /// <summary>
        /// 互换产品竞价提交
        /// </summary>
        /// <param name="request">请求参数</param>
        public async Task<Reply<SwapSecuEntrustResponse>> SwapSecuEntrust(SwapSecuEntrustRequest request)
        {
            // Created before the call so that the unpacker and exception handler below write into
            // this instance.
            var reply = new Reply<SwapSecuEntrustResponse>();

            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_SECU_ENTRUST,
                PackerHandler = packer =>
                {
                    // All eighteen fields are declared with the same size arguments. The declared
                    // type of each must match the value added at the same position further down.
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3160", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3440", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                    // OrderSide, OrderType and EntrustAmount go out as Int fields, while
                    // EntrustPrice and StopPrice at the next two positions go out as Double
                    // fields.
                    packer.AddField("3272", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3330", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("456", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("488", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("56094", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("3564", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3588", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3612", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2790", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("56118", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3650", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("56038", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3758", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("56000", T2PackerFieldType.String, 16000000, 4);

                    // Eighteen values for the eighteen declared fields, in declaration order.
                    packer.AddValue(request.UserToken);             //交易密钥
                    packer.AddValue(request.ContractId);            //合约编号
                    packer.AddValue(request.SecurityCode);          //证券代码
                    packer.AddValue(request.ExchangeType);          //交易市场
                    packer.AddValue(request.OrderSide);             //交易方向
                    packer.AddValue(request.OrderType);             //委托类别 0限价委托 P竞价触发 1FOK触发 2FAK触发 3市价转限价触发(互换业务新增，卖盘撮合时，使用对手方最优价格，扫吃最优价格的下单数量；未匹配部分，以对手方最优价格挂单，其他部分撤销(QFII策略，境外更优价格HK使用))
                    packer.AddValue(request.EntrustAmount);         //委托数量
                    packer.AddValue(request.EntrustPrice);          //委托价格
                    packer.AddValue(request.StopPrice);             //触发价格 触发委托（止盈、止损）场景中，对应的触发价格
                    packer.AddValue(request.AlgoParam);               //算法参数信息 算法委托触发条件的相关参数信息，REDIS查询：TRD-algo-param，参考:IPV_LIV_IT_北交所交易接口
                    packer.AddValue(request.TouchMode);             //触发形式 0-立即触发(算法委托交易，即下单时条件满足) 1-价格到达指定价触发(算法委托交易) 2-推迟时间(算法委托交易) 3-固定时长(算法委托交易) 4-时间片(算法委托交易) 5-数量条件(算法委托交易)
                    packer.AddValue(request.Remark);                //备注
                    packer.AddValue(request.EntrustReference);        //客户委托参考 委托参考
                    packer.AddValue(request.ProductionName);        //产品名称
                    packer.AddValue(request.MoneyType);             //产品币种 RMB-人民币 USD-美元 HKD-港币
                    packer.AddValue(request.PreTrade);              //先成交标志 0-正常委托 1-互换业务先成交 2-期权先成交
                    packer.AddValue(request.CompoFlag);               //成分标识位 成分标志：0-不返回成分（默认）1-返回成分
                    packer.AddValue(request.UltraContractId);               //超级合约编号 算法委托相关字段，如果是交易超级算法合约，则该字段值为原子算法合约的编号，algoparam需要填写具体的算法参数信息
                },

                UnPackerHandler = unpacker =>
                {
                    // The reply carries only the order number, stored on reply.Response.
                    var response = reply.Response;
                    // Tag 1790 is the same tag SwapUpdateEntrust uses to name the order it amends.
                    // When the tag is absent, OrderId is the empty string and the callback below
                    // still runs with that empty number.
                    response.OrderId = unpacker.GetStr("1790", "");    //委托序号
                    // The new order is handed to the entrust-reply listeners as an open order right
                    // after the counter returns its number, with the whole requested amount still
                    // outstanding (EntrustingAmount equals EntrustAmount), and with fields taken
                    // from the request rather than the reply.
                    UfxCallback.HandleEntrustReply(new EntrustQryResponse
                    {
                        EntrustNo = response.OrderId,
                        ExchangeType = request.ExchangeType,
                        StockCode = request.SecurityCode,
                        FundAccount = request.FundAccount,
                        OrderSide = request.OrderSide,
                        EntrustAmount = request.EntrustAmount,
                        EntrustingAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustProp = request.OrderType.ToString(),
                        QuoteNo = request.QuoteNo,
                        ContractId = request.ContractId,
                        OrderType = request.OrderType
                    }, false);
                },

                ExceptionHandler = ex =>
                {
                    // The message goes onto the reply. Only the unpacker calls the entrust
                    // callback.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // On success the reply holds the order number read from tag 1790.
            return reply;
        }

        /// <summary>
        /// 互换产品委托更新
        /// </summary>
        /// <param name="request">请求参数</param>
        public async Task<Reply<SwapUpdateEntrustResponse>> SwapUpdateEntrust(SwapUpdateEntrustRequest request)
        {
            // Filled by the handlers during the awaited call.
            Reply<SwapUpdateEntrustResponse> reply = new Reply<SwapUpdateEntrustResponse>();

            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_UPDATE_ENTRUST,
                PackerHandler = packer =>
                {
                    // The order is identified by token, contract and the order number in tag 1790.
                    // No amount field is sent, so the call carries only type, price, algo
                    // parameters, reference and touch mode.
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3160", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1790", T2PackerFieldType.String, 16000000, 4);
                    // OrderType is packed as Int and EntrustPrice as Double here, the same types
                    // SwapSecuEntrust uses for them.
                    packer.AddField("3330", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("488", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("3564", T2PackerFieldType.String, 16000000, 4);
                    // In this request the entrust reference goes in tag 56152, whereas entry and
                    // split send their reference in tag 2790.
                    packer.AddField("56152", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3588", T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.UserToken);             //交易密钥
                    packer.AddValue(request.ContractId);            //合约编号
                    packer.AddValue(request.OrderId);               //委托序号
                    packer.AddValue(request.OrderType);             //委托类别 0限价委托 P竞价触发 1FOK触发 2FAK触发 3市价转限价触发(互换业务新增，卖盘撮合时，使用对手方最优价格，扫吃最优价格的下单数量；未匹配部分，以对手方最优价格挂单，其他部分撤销(QFII策略，境外更优价格HK使用))
                    packer.AddValue(request.EntrustPrice);          //委托价格
                    packer.AddValue(request.AlgoParam);             //算法参数
                    packer.AddValue(request.EntrustReference);      //委托参考 算法委托相关字段，用来传入json字符串，其中字段描述参考：IPV_LIV_IT_北交所交易接口
                    packer.AddValue(request.TouchMode);             //触发形式 0-立即触发(算法委托交易，即下单时条件满足) 1-价格到达指定价触发(算法委托交易) 2-推迟时间(算法委托交易) 3-固定时长(算法委托交易) 4-时间片(算法委托交易) 5-数量条件(算法委托交易)
                },

                UnPackerHandler = unpacker =>
                {
                    var response = reply.Response;
                    // The counter's result code and text are read from the reply body. -1 and the
                    // empty string appear only when those tags are absent.
                    response.ErrorNo = unpacker.GetInt("838", -1);
                    // These values are stored on the response only. They are not copied into the
                    // reply's error state here.
                    response.ErrorInfo = unpacker.GetStr("858", "");
                },

                ExceptionHandler = ex =>
                {
                    // A call-level failure is recorded separately from the ErrorNo/ErrorInfo pair
                    // above.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

        /// <summary>
        /// 互换产品拆分申报提交
        /// </summary>
        /// <param name="request">请求参数</param>
        public async Task<Reply<SwapSplitEntrustResponse>> SwapSplitEntrust(SwapSplitEntrustRequest request)
        {
            // Filled by the handlers during the awaited call.
            Reply<SwapSplitEntrustResponse> reply = new Reply<SwapSplitEntrustResponse>();

            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_SPLIT_ENTRUST,
                PackerHandler = packer =>
                {
                    // All five split fields are declared as strings, including the list fields, so
                    // counts and prices travel inside the pipe-separated text rather than as typed
                    // values.
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("56198", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("56218", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("56254", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2790", T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.UserToken);             //交易密钥 互换业务：合同编号|证券代码|交易市场|交易方向|委托价格|委托数量|委托类别|一个空格|……|合同编号|证券代码|交易市场|交易方向|委托价格|委托数量|委托类别|一个空格(合同编号:互换业务：该参数必填,话务业务可以不输入|证券代码|交易市场为下拉式必输项|交易方向|委托价格|委托数量|委托类别|)
                    packer.AddValue(request.SplitId);               //拆分标识 互换业务：填写资产编号
                    packer.AddValue(request.SplitCountList);        //拆分成分证券数量列表 互换业务不使用
                    packer.AddValue(request.SplitContractList);     //拆分申报列表 互换业务：最多支持拆分100笔，格式：资产编号(必填本次拆分申报中最后一笔的资产编号)|证券代码|交易市场|交易方向|委托价格|委托数量|委托类别|空格|(如果1笔的话此时格式可以如下：资产编号（必填本次拆分申报中最后一笔的资产编号）|证券代码|交易市场|交易方向|委托价格|委托数量|委托类别|空格)......
                    packer.AddValue(request.EntrustReference);      //委托参考
                },

                UnPackerHandler = unpacker =>
                {
                    // Both values returned by the split call are copied into reply.Response.
                    var response = reply.Response;
                    // Read from tag 2790, the same tag the request used to send EntrustReference,
                    // so this field can return either that reference or a batch number, as its
                    // note describes.
                    response.EntrustReference = unpacker.GetStr("2790", "");  //处理不成功时，该字段返回委托参考，客户侧使用该委托参考向UFX平台发起撤单等操作处理； 处理成功时，该字段返回拆分批号 拆分批号
                    // Read from its own tag 56296, alongside the value in 2790.
                    response.SplitSerialNo = unpacker.GetStr("56296", "");    //拆分批号
                },

                ExceptionHandler = ex =>
                {
                    // Only the message is kept, and the response fields stay at whatever the
                    // unpacker had set.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // The reply carries the reference and batch number, or the recorded error.
            return reply;
        }
    }
}
