/*
 * Sends two option-trading requests to a backend through UfxFunction: a paged query of option
 * contract codes and the placing of an option order. Each call declares a field list on the
 * packer, then adds values in the same positional order, runs Call, and reads rows from the
 * unpacker into a Reply. Exceptions in either call are stored on the Reply with SetError. The
 * query repeats the call page by page and carries a position string between pages. The order call
 * reformats the returned entrust number and passes a locally built order record to
 * UfxCallback.HandleEntrustReply.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        #region 期权代码表
        /// <summary>
        /// 1-期权查询证券代码表
        /// </summary>
        public async Task<Reply<OptionQryOptionCodeResponse>> OptionQryOptionCode(OptionQryOptionCodeRequest request)
        {
            // Rows from every page accumulate in this single Reply, so the caller gets the whole
            // list at once.
            var rec = new Reply<OptionQryOptionCodeResponse>();

            // Starts as '1' and count starts at the threshold so the loop condition holds for the
            // first page.
            char pageFlag = '1';
            // The page-size threshold is at least 1, so a QueryRequestNum of 0 or less still means
            // one row is enough to ask for another page.
            int count = Math.Max(1, request.QueryRequestNum);
            // Empty on the first page; after each page it holds the entrustNo of the last row
            // read, which the next request sends back to resume after that row.
            string positionStr = "";
            //分页查询
            while (!rec.HasError && (pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum)))
            {
                // Reset per page so the loop condition only sees the row count of the page just
                // received. With QueryRequestNum 100, a page of 100 rows and pageflag '1' fetches
                // another page, while a page of 37 rows ends the loop. A page with no rows leaves
                // count at 0 and also ends it.
                count = 0;
                await new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362843,
                    PackerHandler = packer =>
                    {
                        // Values are matched to declared fields by position, so any field added or
                        // moved here needs the same change in the value list below.
                        packSender(packer);
                        packer.AddField("entrustType", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("orgCode", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("shareholderIDIn", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branchNo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("userToken", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("assetProp", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("stockCode", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("optionCode", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("optionType", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("exerciseMonth", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("entrustNo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("moduleClass", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("exchangeType", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fundAccount", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("passwordType", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("clientGuid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("clientInfo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("clientIP", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("clientMAC", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("accountCode", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("assetNo", T2PackerFieldType.String, 16000000, 4);
                        // From here values follow the declared field order; for example the
                        // eleventh value, positionStr, lands in the entrustNo slot.
                        packRequestSender(packer, request);

                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.OptionType);
                        packer.AddValue(request.ExerciseMonth);


                        // Sends the resume position from the previous page, or an empty string on
                        // the first page.
                        packer.AddValue(positionStr);



                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // Fixed value for the passwordType slot, the sixteenth field and sixteenth
                        // value.
                        packer.AddValue('2');

                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row in the returned page; each row is one option code entry.
                        while (!unpacker.IsEOF)
                        {
                            // Read from every row, so the flag that decides whether to continue is
                            // the one on the last row; a missing field counts as '1', meaning more
                            // pages.
                            pageFlag = unpacker.GetChar("pageflag", '1');
                            {
                                var param = new OptionQryOptionCodeResponse();
                                param.ExchangeType = unpacker.GetStr("exchangeType", "");
                                param.OptionCode = unpacker.GetStr("optionCode", "");
                                param.ContractCode = unpacker.GetStr("contractCode", "");
                                param.OptionName = unpacker.GetStr("optionName", "");
                                param.OptionType = unpacker.GetChar("optionType", '0');
                                param.StockType = unpacker.GetStr("stockType", "");
                                param.StockCode = unpacker.GetStr("stockCode", "");
                                param.MoneyType = unpacker.GetStr("moneyType", "");
                                param.AmountPerHand = unpacker.GetInt("amountPerHand", 0);
                                param.OptionMode = unpacker.GetChar("optionMode", '0');
                                param.ExercisePrice = unpacker.GetDouble("exercisePrice", 0);
                                param.PriceStep = unpacker.GetDouble("priceStep", 0);
                                param.BeginDate = unpacker.GetInt("beginDate", 0);
                                param.EndDate = unpacker.GetInt("endDate", 0);
                                param.ExeBeginDate = unpacker.GetInt("exeBeginDate", 0);
                                param.ExeEndDate = unpacker.GetInt("exeEndDate", 0);
                                // Overwritten on each row, so after the page only the last row's
                                // entrustNo remains as the next position.
                                positionStr = unpacker.GetStr("entrustNo", "");
                                rec.Result.Add(param);
                            }
                            unpacker.Next();
                            // Counts rows in this page only, for the loop's page-full test.
                            count++;
                        }

                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Only the message is kept. The loop condition checks HasError before each
                        // further page.
                        rec.SetError(ex.Message);
                    }
                }.Call();
            }
            // Returned after the last page, holding every row gathered so far and any error set on
            // the way.
            return rec;
        }
        #endregion
        #region 期权委托
        /// <summary>
        /// 2-期权委托
        /// </summary>
        public async Task<Reply<OptionEntrustResponse>> OptionEntrust(OptionEntrustRequest request)
        {
            // Holds a single order result in Response rather than a list.
            var rec = new Reply<OptionEntrustResponse>();

            // Looked up by exchange type and sent in the shareholderID slot, the eleventh field
            // and eleventh value.
            string stockAccount = this.GetMalorneVexAccount(request.ExchangeType);

            // One call, no paging.
            await new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362400,
                PackerHandler = packer =>
                {
                    // As in the query, values pair with declared fields by position, so the two
                    // lists must change together.
                    packSender(packer);
                    packer.AddField("entrustType", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("orgCode", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("shareholderIDIn", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("optAssetNoIn", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("branchNo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fundAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("passwordType", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("userToken", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("assetProp", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("shareholderID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchangeType", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stockCode", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("optionCode", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrustAmount", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrustPrice", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("entrustBS", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrustOC", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("optionType", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("coveredFlag", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrustProp", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("clientGuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("clientInfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("clientIP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("clientMAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("accountCode", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("assetNo", T2PackerFieldType.String, 16000000, 4);
                    packRequestSender(packer, request);

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);

                    // BranchNo is sent twice: first among the leading values, then here in the
                    // fourth position.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // Fixed value for the passwordType slot, the eighth field and eighth value.
                    packer.AddValue('2');

                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.EntrustOC);
                    packer.AddValue(request.OptionType);
                    packer.AddValue(request.CoveredFlag);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
                    {
                        // Writes straight into rec.Response. Only the current row is read, with no
                        // IsEOF loop.
                        var param = rec.Response;
                        param.InitDate = unpacker.GetInt("initDate", 0);
                        // EntrustNo takes whatever ReadErrorMessage returns for this unpacker,
                        // before it is reformatted below.
                        param.EntrustNo = this.ReadErrorMessage(unpacker);
                        param.ReportNo = unpacker.GetInt("reportNo", 0);
                        param.BatchNo = unpacker.GetInt("batchNo", 0);
                        // The fallback is evaluated on every call, even when entrustTime is
                        // present. It turns the local clock into an HHmmssfff integer, e.g.
                        // 14:05:09.123 gives 140509123. The largest possible value, 235959999,
                        // fits in an int.
                        param.EntrustTime = unpacker.GetInt("entrustTime", int.Parse(DateTime.Now.ToString("HHmmssfff")));

                        // Reformatted with the exchange type, so the value returned to the caller
                        // and the one passed to the callback are the same formatted number.
                        param.EntrustNo = this.FormatEntrustNo(param.EntrustNo, request.ExchangeType);
                        // Builds an entrust record from the request's own values plus InitDate,
                        // BatchNo, EntrustNo and EntrustTime from the reply. Status and type are
                        // fixed at '0', and ReportNo is not passed on. The record goes to the
                        // shared callback handler along with a true flag.
                        UfxCallback.HandleEntrustReply(new OptionQryEntrustResponse
                        {
                            InitDate = param.InitDate,
                            BatchNo = param.BatchNo,
                            EntrustNo = param.EntrustNo,
                            ExchangeType = request.ExchangeType,
                            FundAccount = request.FundAccount,
                            StockCode = request.StockCode,
                            OptionCode = request.OptionCode,
                            EntrustBS = request.EntrustBS,
                            EntrustOC = request.EntrustOC,
                            CoveredFlag = request.CoveredFlag,
                            EntrustAmount = request.EntrustAmount,
                            EntrustPrice = request.EntrustPrice,
                            EntrustStatus = '0',
                            EntrustType = '0',
                            EntrustTime = param.EntrustTime,
                            EntrustProp = request.EntrustProp,
                            AccountCode = request.AccountCode
                        },true);
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the exception message is kept on the Reply; the callback above does not
                    // run when this path is taken during unpacking.
                    rec.SetError(ex.Message);
                }
            }.Call();
            // Returns the Reply with the filled Response, or with an error when an exception was
            // reported.
            return rec;
        }
        #endregion
    }
}
