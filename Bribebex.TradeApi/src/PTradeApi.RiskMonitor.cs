/*
 * Three asynchronous risk-monitor calls to a remote service share one shape: each builds a
 * UfxFunction on SysNodeId with a function number, a packer handler that writes the request, an
 * unpacker handler that fills a Reply, and an exception handler that records errors on that Reply.
 * The call is then awaited and the Reply is returned. In each packer handler, HeaderPacker runs
 * first, then the method's own field declarations, then RequestPacker, then the values in the same
 * order as the fields. The save call also packs a nested multi-row packet and sends its buffer as
 * a single CLOB field.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        /// <summary>
        /// 风险监测股票查询
        /// </summary>
        public async Task<Reply<RiskMonitorStockQryResponse>> QueryRiskMonitorStock(RiskMonitorStockQryRequest request)
        {
            // The reply is created before the function so the unpacker and exception handlers can
            // write into it; the caller receives this same instance after the call finishes.
            Reply<RiskMonitorStockQryResponse> reply = new Reply<RiskMonitorStockQryResponse>();
            // Function number 362642 chooses the stock-list query on the node given by SysNodeId.
            var response = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362642,
                PackerHandler = packer =>
                {
                    // All fields must be declared before any value is added, so the header, this
                    // method's fields and RequestPacker all come before the first AddValue.
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    // The sfp5_account_num field is filled from request.FundAccount further down,
                    // so keep the field name and the property paired when editing.
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("sfp5_account_num", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    // RequestPacker sits between the field declarations and the values, so the
                    // values that follow still start with the first field declared above.
                    RequestPacker(packer, request);

                    //请求参数
                    packer.AddValue(request.OpEntrustWay);//委托方式
                    // Values are positional: the n-th AddValue fills the n-th declared field. Here
                    // client_guid comes before client_info, which is the reverse of the save call,
                    // so reordering one list without the other misaligns the data.
                    packer.AddValue(request.OpStation);//站点地址
                    packer.AddValue(request.BranchNo);//分支机构
                    packer.AddValue(request.ClientId);//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.AssetProp);//产品属性
                    packer.AddValue(request.ClientGuid);//客户端标识
                    packer.AddValue(request.ClientInfo);//客户端信息
                    packer.AddValue(request.ClientIP);//客户端IP
                    packer.AddValue(request.ClientMAC);//客户端MAC
                },
                UnPackerHandler = unpacker =>
                {
                    // Each returned row becomes one result in server order. Three rows give three
                    // entries, and zero rows leave Result empty without setting an error.
                    while (!unpacker.IsEOF)
                    {
                        reply.Result.Add(new RiskMonitorStockQryResponse
                        {
                            //响应，对应字段
                            StockCode = unpacker.GetStr("stock_code"),//证券代码
                            StockName = unpacker.GetStr("stock_name"),//证券名称
                            ExchangeType = unpacker.GetStr("exchange_type"),//交易市场

                        });
                        // Without advancing, IsEOF would never become true and the loop would not
                        // end.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the message is kept here; any error code on the exception is not copied
                    // into the reply.
                    reply.SetError(ex.Message);
                }
            };
            // The reply is returned only after Call completes, so both the handlers and the error
            // state have run by then.
            await response.Call();
            return reply;
        }

        /// <summary>
        /// 异常证券风控监测
        /// </summary>
        public async Task<Reply<RiskTriggerInfoSaveResponse>> SaveRiskTriggerInfo(RiskTriggerInfoSaveRequest request)
        {
            Reply<RiskTriggerInfoSaveResponse> reply = new Reply<RiskTriggerInfoSaveResponse>();

            // A separate packer builds the table of trigger records that is later embedded as one
            // field of the main request.
            var clobPacker = new T2Packer { };
            clobPacker.BeginPack();
            // Fourteen fields are declared: six identifying and descriptive ones, then four DOUBLE
            // risk parameters A–D and four DOUBLE trigger values A–D. Each record below must add
            // exactly fourteen values in this order.
            clobPacker.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);//证券代码
            clobPacker.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);//交易市场
            clobPacker.AddField("risk_index_type", T2PackerFieldType.CHAR, 16000000, 4);//风险指标类型
            clobPacker.AddField("risk_index_id", T2PackerFieldType.STRING, 16000000, 4);//风险指标ID
            clobPacker.AddField("risk_index_detail_id", T2PackerFieldType.STRING, 16000000, 4);//风险指标明细ID
            clobPacker.AddField("risk_index_description", T2PackerFieldType.STRING, 16000000, 4);//风险摘要
            clobPacker.AddField("risk_parameter_a", T2PackerFieldType.DOUBLE, 16000000, 4);//风险参数A
            clobPacker.AddField("risk_parameter_b", T2PackerFieldType.DOUBLE, 16000000, 4);//风险参数B
            clobPacker.AddField("risk_parameter_c", T2PackerFieldType.DOUBLE, 16000000, 4);//风险参数C
            clobPacker.AddField("risk_parameter_d", T2PackerFieldType.DOUBLE, 16000000, 4);//风险参数D
            clobPacker.AddField("parameter_a_trigger", T2PackerFieldType.DOUBLE, 16000000, 4);//风险触发参数A
            clobPacker.AddField("parameter_b_trigger", T2PackerFieldType.DOUBLE, 16000000, 4);//风险触发参数B
            clobPacker.AddField("parameter_c_trigger", T2PackerFieldType.DOUBLE, 16000000, 4);//风险触发参数C
            clobPacker.AddField("parameter_d_trigger", T2PackerFieldType.DOUBLE, 16000000, 4);//风险触发参数D

            // Each trigger info becomes one row. For two entries the packet holds 2 × 14 = 28
            // values, and an empty list yields the field header with no rows. A null list throws
            // here, before the remote call and outside ExceptionHandler.
            foreach (var type in request.AbnormalBehaviorRiskTriggerInfos)
            {
                clobPacker.AddValue(type.StockCode);
                clobPacker.AddValue(type.ExchangeType);
                clobPacker.AddValue(type.RiskIndexType);
                clobPacker.AddValue(type.RiskIndexId);
                clobPacker.AddValue(type.RiskIndexDetailId);
                clobPacker.AddValue(type.RiskIndexDescription);
                clobPacker.AddValue(type.RiskParameterA);
                clobPacker.AddValue(type.RiskParameterB);
                clobPacker.AddValue(type.RiskParameterC);
                clobPacker.AddValue(type.RiskParameterD);
                clobPacker.AddValue(type.ParameterATrigger);
                clobPacker.AddValue(type.ParameterBTrigger);
                clobPacker.AddValue(type.ParameterCTrigger);
                clobPacker.AddValue(type.ParameterDTrigger);
            }
            // EndPack has to finish the nested packet before its PackerBuffer is read in the
            // packer handler below.
            clobPacker.EndPack();
            // Function number 362643 submits the abnormal-behaviour trigger records.
            var response = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362643,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("sfp5_account_num", T2PackerFieldType.STRING, 16000000, 4);//资金账号
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);//产品属性
                    // The CLOB type lets this field carry the whole nested packet as one value.
                    packer.AddField("abnormal_trigger_info", T2PackerFieldType.CLOB, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker(packer, request);

                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.AssetProp);//产品属性
                    // The finished nested buffer fills the abnormal_trigger_info slot, the third
                    // field declared above.
                    packer.AddValue(clobPacker.PackerBuffer);//异常触发信息
                    packer.AddValue(request.ClientInfo);//客户端信息
                    // client_info is declared before client_guid in this call, and these values
                    // follow that same order.
                    packer.AddValue(request.ClientGuid);//客户端标识
                    packer.AddValue(request.ClientIP);//客户端IP
                    packer.AddValue(request.ClientMAC);//客户端MAC
                },
                UnPackerHandler = unpacker =>
                {
                    // GroupNo is read from the current row only, and only when no error has been
                    // recorded on the reply.
                    if (!reply.HasError)
                        reply.Response.GroupNo = unpacker.GetInt("group_no");

                },
                ExceptionHandler = ex =>
                {
                    // A UfxException keeps its code along with its message on the reply. Any other
                    // exception records the message alone.
                    var uEx = ex as UfxException;
                    if (uEx != null)
                        reply.SetError(uEx.ExceptionCode, uEx.Message);
                    else reply.SetError(ex.Message);
                }
            };
            await response.Call();
            return reply;
        }

        /// <summary>
        /// 异常交易行为查询
        /// </summary>
        public async Task<Reply<RiskTriggerInfoQryResponse>> RiskTriggerInfoQry(RiskTriggerInfoQryRequest request)
        {
            // The locator starts at "0", and this value is what the position_str request field
            // carries.
            string positionStr = "0";//定位串
            // pageFlag starts at '1' and is overwritten from each returned row.
            char pageFlag = '1';//翻页标记
            Reply<RiskTriggerInfoQryResponse> reply = new Reply<RiskTriggerInfoQryResponse>();
            // count is incremented once per returned row.
            int count = 0;

            // Function number 362644 queries recorded abnormal-trading triggers, one page per
            // call.
            var response = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362644,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("sfp5_account_num", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                    // query_request_num takes request.QueryRequestNum and sets how many rows the
                    // server may return in this page.
                    packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker(packer, request);

                    //请求
                    packer.AddValue(request.OpEntrustWay);//委托方式
                    packer.AddValue(request.OpStation);//站点地址
                    packer.AddValue(request.BranchNo);//分支机构
                    packer.AddValue(request.ClientId);//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.AssetProp);//产品属性
                    // The locator value fills position_str, between asset_prop and
                    // query_request_num, matching the declaration order.
                    packer.AddValue(positionStr);//定位串
                    packer.AddValue(request.QueryRequestNum);//请求数量
                    packer.AddValue(request.ClientGuid);//客户端标识
                    packer.AddValue(request.ClientInfo);//客户端信息
                    packer.AddValue(request.ClientIP);//客户端IP
                    packer.AddValue(request.ClientMAC);//客户端MAC
                },
                UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        // If a row has no pageup_flag, '1' is used. Each row overwrites the value,
                        // so the last row's flag is what remains.
                        pageFlag = unpacker.GetChar("pageup_flag", '1');

                        // Char and double fields get explicit defaults ('0' and 0.0) when absent.
                        // The string and int getters take no default argument.
                        var result = new RiskTriggerInfoQryResponse
                        {
                            InitDate = unpacker.GetInt("init_date"),
                            OccurTime = unpacker.GetInt("occur_time"),
                            FundAccount = unpacker.GetStr("sfp5_account_num"),
                            AssetProp = unpacker.GetChar("asset_prop", '0'),
                            StockCode = unpacker.GetStr("stock_code"),
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            RiskIndexType = unpacker.GetChar("risk_index_type", '0'),
                            RiskIndexId = unpacker.GetStr("risk_index_id"),
                            RiskIndexDetailId = unpacker.GetStr("risk_index_detail_id"),
                            RiskIndexDescription = unpacker.GetStr("risk_index_description"),
                            RiskParameterA = unpacker.GetDouble("risk_parameter_a", 0.0),
                            RiskParameterB = unpacker.GetDouble("risk_parameter_b", 0.0),
                            RiskParameterC = unpacker.GetDouble("risk_parameter_c", 0.0),
                            RiskParameterD = unpacker.GetDouble("risk_parameter_d", 0.0),
                            ParameterATrigger = unpacker.GetDouble("parameter_a_trigger", 0.0),
                            ParameterBTrigger = unpacker.GetDouble("parameter_b_trigger", 0.0),
                            ParameterCTrigger = unpacker.GetDouble("parameter_c_trigger", 0.0),
                            ParameterDTrigger = unpacker.GetDouble("parameter_d_trigger", 0.0),
                            PositionStr = unpacker.GetStr("position_str"),
                            GroupNo = unpacker.GetInt("group_no"),
                        };
                        // Each row overwrites the locator, so after the loop positionStr holds the
                        // last returned row's position_str.
                        positionStr = result.PositionStr;
                        reply.Result.Add(result);
                        unpacker.Next();
                        // For a page of five rows, count ends at 5.
                        count++;
                    }
                },
                ExceptionHandler = ex =>
                {
                    // As in the stock query, only the message is recorded and any error code is
                    // not kept.
                    reply.SetError(ex.Message);
                }
            };


            // Rows gathered before an exception stay in Result, alongside the error recorded by
            // the handler.
            await response.Call();
            return reply;
        }
    }
}
