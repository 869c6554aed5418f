/*
 * Pages through two query functions, one for historical entrusts over a date range and one for
 * online vote information, and gathers every returned row into a single Reply. Each method calls
 * its UFX function once per page, awaiting each call. The packer callback declares the request
 * fields, then supplies values in the same order. The unpacker callback turns each row into a
 * response item, remembers the last row's Position_Str as the cursor for the next request, and
 * counts the rows. The loop ends on a recorded error, a Page_Flag other than '1', an empty page or
 * an empty cursor.
 */
using System;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///  恒生电子
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 查询某段时间的委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuprtHisEntrustQryResponse>> QuerySecuprtHisEntrust(SecuprtHisEntrustQryRequest request)
        {
            var reply = new Reply<SecuprtHisEntrustQryResponse>();
            // When a relogin is already flagged, the reply gets its error from ReplyWithError and
            // returns without sending any request.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // Starts at '1' so the first request is always sent; after that it holds the Page_Flag
            // of the last row received.
            var pageFlag = '1';
            // Seeded with the page size only so the loop can start; each pass resets it and counts
            // rows. A QueryRequestNum of 0 or less skips the loop and returns an empty reply.
            int count = request.QueryRequestNum;
            // An empty cursor asks for the first page. The packer lambda captures this variable,
            // so later requests send whatever value the previous page left here.
            string positionStr = "";

            // Example: QueryRequestNum = 50. Page one returns 50 rows, the last with Page_Flag '1'
            // and Position_Str "A", so the next request sends "A". Page two returns 12 rows with
            // Page_Flag '0', so the loop ends holding 62 rows. A short page flagged '1' still
            // leads to another request.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                //初始化计数
                count = 0;

                // The call is awaited before the loop tests pageFlag, count and positionStr,
                // because the unpacker callback sets all three.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362911,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        // Each AddField declares one request column. The AddValue calls below fill
                        // the columns in the same order, so adding, removing or moving a field
                        // here needs the matching change among the values.
                        packer.AddField(@"Entrust_Way", TORREBEX.Communication.T2PackerFieldType.CharField, 16000000, 4);//【ch】【idx】委托方式 是
                        packer.AddField(@"Op_Station", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】操作站点 是
                        packer.AddField(@"Branch_No", TORREBEX.Communication.T2PackerFieldType.IntField, 16000000, 4);//【int】【idx】营业部代码 是
                        packer.AddField(@"Client_Id", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】客户代码 是
                        packer.AddField(@"Fund_Account", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】资金帐号 是
                        packer.AddField(@"Password", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】密码 是
                        packer.AddField(@"UserToken", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】设备唯一标识码 是
                        packer.AddField(@"Asset_Prop", TORREBEX.Communication.T2PackerFieldType.CharField, 16000000, 4);//【ch】【idx】资产属性 是
                        packer.AddField(@"Start_Date", TORREBEX.Communication.T2PackerFieldType.IntField, 16000000, 4);//【int】【idx】起始日期 是
                        packer.AddField(@"End_Date", TORREBEX.Communication.T2PackerFieldType.IntField, 16000000, 4);//【int】【idx】终止日期 是
                        packer.AddField(@"Position_Str", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】定位串 是
                        packer.AddField(@"Query_Request_Num", TORREBEX.Communication.T2PackerFieldType.IntField, 16000000, 4);//【int】【idx】本次需要请求记录数 是
                        packer.AddField(@"En_Entrust_Prop", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】委托类型 是
                        packer.AddField(@"Client_Guid", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】客户端guid 是
                        packer.AddField(@"Client_Info", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】客户端信息 是
                        packer.AddField(@"Client_IP", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】客户端IP 是
                        packer.AddField(@"Client_MAC", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】CLIENT_MAC 是
                        //请求字段
                        RequestPacker(packer, request);
                        //请求段设置值
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        // On the first pass this is empty; afterwards it is the last Position_Str
                        // from the previous page.
                        packer.AddValue(positionStr);
                        // Every request asks for the same page size; count only records how many
                        // rows the latest page held.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.EnEntrustProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Reads every row of the page; an empty result leaves count at 0, which
                        // stops the loop.
                        while (!unpacker.IsEOF)
                        {
                            // Read on every row, so only the last row's flag counts. A missing
                            // flag is taken as '1', which leaves the stop decision to count and
                            // positionStr.
                            pageFlag = unpacker.GetChar(@"Page_Flag", '1');
                            var item = new SecuprtHisEntrustQryResponse
                            {
                                BusinessAmount = unpacker.GetInt(@"Business_Amount"),//【num】√【idx】成交数量 否
                                EntrustAmount = unpacker.GetInt(@"Entrust_Amount"),//【num】√【idx】委托数量 否
                                EntrustBS = unpacker.GetChar(@"Entrust_Bs"),//【char】√【idx】买卖方向 否
                                EntrustNo = unpacker.GetStr(@"Entrust_No"),// 【str】√【idx】委托编号 否
                                EntrustPrice = unpacker.GetDouble(@"Entrust_Price"),//【num】√【idx】委托价格 否
                                EntrustProp = unpacker.GetStr(@"Entrust_Prop"),// 【str】√【idx】委托类别 否
                                EntrustStatus = unpacker.GetChar(@"Entrust_Status"),// 【char】√【idx】委托状态 否
                                EntrustType = unpacker.GetChar(@"Entrust_Type"),// 【char】√【idx】委托方式 否
                                ExchangeType = unpacker.GetStr(@"Exchange_Type"),//【str】√【idx】交易市场 否
                                FundAccount = unpacker.GetStr(@"Fund_Account"),// 【str】√【idx】资金帐号 否
                                InitDate = unpacker.GetInt("Init_Date"),//委托日期
                                RelationName = unpacker.GetStr(@"Relation_Name"),//【str】√【idx】联系人姓名 否
                                RelationTel = unpacker.GetStr(@"Relation_Tel"),//【str】√【idx】联系人电话 否
                                StockAccount = unpacker.GetStr(@"Stock_Account"),//【str】√【idx】股东帐号 否
                                StockCode = unpacker.GetStr(@"Stock_Code"),// 【str】√【idx】证券代码 否
                                StockName = unpacker.GetStr(@"Stock_Name"),// 【str】√【idx】证券名称 否
                                PositionStr = unpacker.GetStr(@"Position_Str")// 【str】√【idx】定位串 否
                            };
                            // Overwritten on each row, so after the page it holds the last row's
                            // cursor.
                            positionStr = item.PositionStr;
                            // Rows from all pages go into one list. Rows added before a later
                            // failure stay in the result alongside the error.
                            reply.Result.Add(item);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Once the error is recorded, the loop test on reply.HasError stops
                        // further pages.
                        reply.SetError(ex.Message);
                        // The message is also handed to DetectReloginRequired, the counterpart of
                        // the ReloginRequired check at the top of this method.
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // Without a cursor the next page cannot be positioned, so the loop stops even when
                // Page_Flag was '1'.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // Holds every row from every page, and carries an error if a call failed.
            return reply;
        }


        /// <summary>
        ///  查询投票信息
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<SecuVoteInfoResponse>> QueryOnlineVoteInfo(SecuVoteInfoRequest request)
        {
            var pageFlag = '1';
            // Same paging scheme as the entrust query, but no ReloginRequired check runs before
            // the first request.
            Reply<SecuVoteInfoResponse> reply = new Reply<SecuVoteInfoResponse>();
            // A QueryRequestNum of 0 or less means no request is sent and an empty reply is
            // returned.
            int count = request.QueryRequestNum;
            string positionStr = "";
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                //初始化计数
                count = 0;

                // Function 362897 is sent once per page. Its fields are packed and its rows read
                // the same way as in the entrust query.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362897,
                    PackerHandler = (packer) => {
                        HeaderPacker(packer);
                        // The value order below mirrors these declarations, from Entrust_Way to
                        // Client_MAC; a change on one side needs the same change on the other.
                        packer.AddField("Entrust_Way", TORREBEX.Communication.T2PackerFieldType.CharField, 16000000, 4);//【ch】【idx】委托方式 是
                        packer.AddField("Op_Station", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】操作站点 是
                        packer.AddField("Branch_No", TORREBEX.Communication.T2PackerFieldType.IntField, 16000000, 4);//【int】【idx】营业部代码 是
                        packer.AddField("Client_Id", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】客户代码 是
                        packer.AddField("Fund_Account", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】资金帐号 是
                        packer.AddField("Password", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】密码 是
                        packer.AddField("UserToken", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】设备唯一标识码 是
                        packer.AddField("Asset_Prop", TORREBEX.Communication.T2PackerFieldType.CharField, 16000000, 4);//【ch】【idx】资产属性 O
                        packer.AddField("Company_Code", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】上市公司代码 是
                        packer.AddField("Meeting_Seq", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】股利 O
                        packer.AddField("Exchange_Type", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】交易市场 否
                        packer.AddField("Init_Date", TORREBEX.Communication.T2PackerFieldType.IntField, 16000000, 4);//【int】【idx】委托日期 是
                        packer.AddField("Position_Str", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】定位串 O
                        packer.AddField("Query_Request_Num", TORREBEX.Communication.T2PackerFieldType.IntField, 16000000, 4);//【int】【idx】本次需要请求记录数 是
                        packer.AddField("Client_Guid", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】客户端guid 是
                        packer.AddField("Client_Info", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】设备唯一标识码 是
                        packer.AddField("Client_IP", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】CLIENT_IP 是
                        packer.AddField("Client_MAC", TORREBEX.Communication.T2PackerFieldType.StringField, 16000000, 4);//【str】【idx】CLIENT_MAC 是
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.CompanyCode);
                        packer.AddValue(request.MeetingSeq);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.InitDate);
                        // Empty on the first request, then the Position_Str of the previous page's
                        // last row, read through the captured variable.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // An empty page leaves count at 0 and ends paging after this call.
                        while (!unpacker.IsEOF)
                        {
                            // Only the last row's flag survives the page; a missing flag defaults
                            // to '1'.
                            pageFlag = unpacker.GetChar("Page_Flag", '1');
                            // Each read names its own default: an empty string, 0 or '\0' when a
                            // column is absent.
                            var item = new SecuVoteInfoResponse {
                                InitDate = unpacker.GetInt("Init_Date", 0),
                                CompanyName = unpacker.GetStr("Company_Name",""),
                                CompanyCode = unpacker.GetStr("Company_Code",""),
                                BeginDate = unpacker.GetInt("Begin_Date",0),
                                EndDate = unpacker.GetInt("End_Date",0),
                                MeetingType = unpacker.GetChar("Meeting_Type", '\0'),
                                MeetingName = unpacker.GetStr("Meeting_Name",""),
                                MeetingSeq = unpacker.GetStr("Meeting_Seq",""),
                                CompanyNameLong = unpacker.GetStr("Company_Name_L",""),
                                ExchangeType = unpacker.GetStr("Exchange_Type",""),
                                PositionStr = unpacker.GetStr("Position_Str",""),
                                StockCode = unpacker.GetStr("Stock_Code",""),
                                StockName = unpacker.GetStr("Stock_Name",""),
                                SType = unpacker.GetStr("S_type",""),
                                RegDate = unpacker.GetInt("Reg_Date",0),
                            };

                            // Because Position_Str defaults to "", a last row without it empties
                            // the cursor and the check after the call ends paging.
                            positionStr = item.PositionStr;
                            reply.Result.Add(item);
                            unpacker.Next();

                            // A nonzero count, together with Page_Flag '1', lets the loop request
                            // another page.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Only the message is recorded here; the HasError test then ends the loop.
                        // DetectReloginRequired is not called in this method.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                // An empty cursor stops paging even if Page_Flag was '1'.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // Returns the rows from all pages, with any error recorded along the way.
            return reply;
        }
    }
}
