/*
 * Runs two paged queries against a remote system node, one for fixed-income spot trade records and
 * one for agency records, each an explicit ISecuApi member of PTradeApi. Each page is one
 * UfxFunction call that declares a fixed field list, adds values in the same order, then reads
 * rows back into a single reply's Result list. The last row's PositionStr becomes the cursor sent
 * on the next call, so every page lands in the same reply. Paging ends on an error, a page flag
 * other than '1', a page with no rows or an empty cursor. Only the trade query checks
 * ReloginRequired first and passes errors to DetectReloginRequired.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;
#pragma warning disable 618
#pragma warning disable 612

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 7.4.18	固定收益业务现货成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        async Task<Reply<BondTradeBtTransInfoQryResponse>> ISecuApi.BondTradeBtTransInfoQry(BondTradeBtTransInfoQryRequest request)
        {
            // One reply collects the rows of every page, and an error set on it also ends the
            // paging loop.
            Reply<BondTradeBtTransInfoQryResponse> reply = new Reply<BondTradeBtTransInfoQryResponse>();

            // When a relogin is pending, the reply is returned after ReplyWithError and no request
            // is sent.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // Resolved once from ExchangeType and reused unchanged on every page.
            string stockAccount = GetStockAccount(request.ExchangeType);

            // count starts at QueryRequestNum only so that the loop is entered; a value below 1
            // skips the loop and returns an empty reply. Inside the loop it is reset, then counts
            // the rows of the current page, so a page with no rows ends paging.
            int count = request.QueryRequestNum;
            // Cursor sent with each request: empty for the first page, then the PositionStr of the
            // last row read.
            string positionStr = "";
            // Starts at '1' so that the first call is made; after that it holds the flag read from
            // the last row.
            char pageFlag = '1';
            // Example: with QueryRequestNum 50, a first page of 50 rows whose last row has cursor
            // P and flag '1' leads to a second call that sends P. If that page holds 20 rows with
            // flag '1' and a non-empty cursor, a third call follows, so a short page alone does
            // not stop paging.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                count = 0;

                // The handlers below write reply, positionStr, pageFlag and count, and the loop
                // reads them after the awaited call.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362965,
                    PackerHandler = (packer) =>
                    {
                        // 24 fields are declared here and 24 values are added below. Each AddValue
                        // fills the next declared field, so adding, removing or reordering an
                        // entry on one side shifts every later value.
                        HeaderPacker(packer);
                        packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("5540", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("3628", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("142", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("4210", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("11972", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("32830", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("32794", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("26116", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("53516", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("11486", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("1712", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("3536", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("6116", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("8686", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("8712", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("8418", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("8440", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("612", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("4240", T2PackerFieldType.Str, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);

                        packer.AddValue(request.AssetProp);
                        // Account resolved from ExchangeType before the loop, not taken from a
                        // request property.
                        packer.AddValue(stockAccount);
                        packer.AddValue(request.AgencyNo);
                        packer.AddValue(request.TraderId);
                        packer.AddValue(request.BondInvestorId);
                        packer.AddValue(request.EnEntrustProp);
                        packer.AddValue(request.EnBondTradeTransStatus);
                        packer.AddValue(request.CbpConferId);
                        packer.AddValue(request.StockCode);
                        // Current cursor, empty on the first page.
                        packer.AddValue(positionStr);
                        // The same QueryRequestNum is sent on every page.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);

                    } ,
                    UnPackerHandler = (unpacker) =>
                    {
                        // Each row on this page becomes one response added to the reply.
                        while (!unpacker.IsEOF)
                        {
                            // Read from every row, so the last row's value decides whether another
                            // page is requested; '1' is the default passed to GetChar.
                            pageFlag = unpacker.GetChar("17582", '1');
                            BondTradeBtTransInfoQryResponse response = new BondTradeBtTransInfoQryResponse
                            {
                                InitDate = unpacker.GetInt("1356", 0),
                                ExecId = unpacker.GetStr("32978", ""),
                                OrderId = unpacker.GetStr("1790", ""),
                                TradeId = unpacker.GetStr("33562", ""),
                                StockAccount = unpacker.GetStr("4210", ""),
                                ExchangeType = unpacker.GetStr("1002", ""),
                                EntrustProp = unpacker.GetStr("1328", ""),
                                EntrustBalance = unpacker.GetDouble("9556", 0.0),
                                EntrustPrice = unpacker.GetDouble("488", 0.0),
                                EntrustAmount = unpacker.GetInt("456", 0),
                                EntrustBS = unpacker.GetChar("394", '1'),
                                StockCode = unpacker.GetStr("1712", ""),
                                StockName = unpacker.GetStr("1736", ""),
                                StockNameLong = unpacker.GetStr("53570", ""),
                                BondTradeTransStatus = unpacker.GetChar("53604"),
                                Remark = unpacker.GetStr("3612", ""),
                                AgencyNo = unpacker.GetStr("11972", ""),
                                BondInvestorType = unpacker.GetStr("33204", ""),
                                BondInvestorId = unpacker.GetStr("32794", ""),
                                BrpInvestorName = unpacker.GetStr("32710", ""),
                                TraderId = unpacker.GetStr("32830", ""),
                                OppoAgency = unpacker.GetStr("31796", ""),
                                OppoBondInvestorType = unpacker.GetStr("31854", ""),
                                OppoBondInvestorId = unpacker.GetStr("31904", ""),
                                OppoBrpInvestorName = unpacker.GetStr("31950", ""),
                                OppoTraderId = unpacker.GetStr("31822", ""),
                                SettleType = unpacker.GetStr("31678", ""),
                                SettlePeriod = unpacker.GetStr("53282", ""),
                                CbpConferId = unpacker.GetStr("11486", ""),
                                EntrustNo = unpacker.GetStr("346", ""),
                                BondInvestorName = unpacker.GetStr("53378", ""),
                                PositionStr = unpacker.GetStr("3536", ""),
                                QuoteId = unpacker.GetStr("53262", ""),
                                QuoteReqId = unpacker.GetStr("53090", ""),
                                HSQuoteReqId = unpacker.GetStr("53036", "")
                            };
                            // Overwritten for each row, so after the page the cursor is the last
                            // row's position.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // The message goes onto the reply, which stops the loop at its next check,
                        // and is also passed to DetectReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty cursor, including after a first page with no rows, ends paging even
                // when the flag asks for more. After a later page with no rows the cursor keeps
                // its earlier value, and count 0 ends the loop instead.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Returns every page gathered; after an error, rows from earlier pages stay in Result
            // next to it.
            return reply;
        }

        /// <summary>
        /// 固定收益业务机构查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        async Task<Reply<ExtuserAgencyQryResponse>> ISecuApi.ExtuserAgencyQry(ExtuserAgencyQryRequest request)
        {
            // Unlike the trade query, no ReloginRequired check is made before sending.
            Reply<ExtuserAgencyQryResponse> reply = new Reply<ExtuserAgencyQryResponse>();

            // Because the loop is do-while, one call is always made, even when QueryRequestNum is
            // below 1; count only matters as the row count checked at the bottom.
            int count = request.QueryRequestNum;
            string positionStr = "";
            char pageFlag = '1';
            do
            {
                count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362986,
                    PackerHandler = (packer) =>
                    {
                        // 17 fields are declared and 17 values are added below, paired by position
                        // as in the trade query.
                        HeaderPacker(packer);
                        packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("5540", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("3628", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("142", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("11972", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("3536", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("6116", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("8686", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("8712", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("8418", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("8440", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("612", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("4240", T2PackerFieldType.Str, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);

                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.AgencyNo);
                        // Cursor: empty on the first call, then the last row's PositionStr.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The last row's flag decides the loop condition, with '1' as the
                            // default passed to GetChar.
                            pageFlag = unpacker.GetChar("17582", '1');
                            ExtuserAgencyQryResponse response = new ExtuserAgencyQryResponse
                            {
                                AgencyNo = unpacker.GetStr("11972"),
                                AgencyName = unpacker.GetStr("34078"),
                                ShortName = unpacker.GetStr("53652"),
                                ExchangeType = unpacker.GetStr("1002"),
                                WorkCompany = unpacker.GetStr("53676"),
                                PositionStr = unpacker.GetStr("3536"),
                            };
                            // This cursor is carried into the next iteration's request. An empty
                            // cursor ends paging after this call, as do the flag, the row count
                            // and errors.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Only the reply is marked here; DetectReloginRequired is not called.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                // An empty cursor ends paging after this call even when the flag asks for more.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            } while (!reply.HasError && pageFlag == '1' && count >= 1);
            // Returns every page gathered, with any error set alongside the rows from earlier
            // pages.
            return reply;
        }
    }
}
