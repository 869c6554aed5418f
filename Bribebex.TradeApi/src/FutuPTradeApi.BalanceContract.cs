/*
 * Sends three queries through UfxFunction calls and gathers their rows into a Reply: account
 * balances, contract codes, and deals. Each query builds its request in a packer handler, which
 * declares fields and then appends values in the same order. An unpacker handler turns each
 * returned row into a response object added to reply.Result. An exception handler records failures
 * on the same reply. The contract and deal queries are paged: the last row's vPositionStr is fed
 * back into the next request, and calls repeat until an error, the "[F]" marker, an empty page or
 * a short page.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class FutuPTradeApi : IFutuApi, ITradeApi
    {
        /// <summary>
        /// 查询资金
        /// </summary>
        public async Task<Reply<FutuQryBalanceResponse>> QryBalance(FutuQryBalanceRequest request)
        {
            // The reply is created before the local handlers so they can all capture it. The
            // unpacker fills it and the exception handler marks it, both during the awaited Call,
            // and it is returned only after that call completes.
            var reply = new Reply<FutuQryBalanceResponse>();

            // AddValue takes no field name, so values line up with the declared fields purely by
            // position. Adding, removing or reordering a field needs the same change in the value
            // list below, or every later value lands in the wrong field.
            void packetHandler(IT2Packer packer)
            {
                packer.AddField("chOpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("chOpStation", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vBranchNo", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("chClientId", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vFundAccount", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("chPassword", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vUserToken", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("chAssetProp", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("vAccountCode", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vAssetNo", T2PackerFieldType.String, 16000000, 4);
                // Values are appended in exactly the order of the ten AddField calls above,
                // starting with OpEntrustWay and ending with AssetNo.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
            }

            // Reads rows until IsEOF, building one FutuQryBalanceResponse per row, which can yield
            // several balance rows, for example one per MoneyType. Any field absent from a row
            // takes the given default of "" or 0. An answer with no rows leaves Result empty
            // without setting an error.
            void unpacketHandler(IT2UnPacker unpacker)
            {
                while (!unpacker.IsEOF)
                {
                    var result = new FutuQryBalanceResponse
                    {
                        HSFlag = true,
                        MoneyType = unpacker.GetStr("vMoneyType", ""),
                        TotalBalance = unpacker.GetDouble("vTotalBalance", 0),
                        TotalAsset = unpacker.GetDouble("vTotalAsset", 0),
                        HoldBanlance = unpacker.GetDouble("vHoldBanlance", 0),
                        FundIn = unpacker.GetDouble("vFundIn", 0),
                        FundOut = unpacker.GetDouble("vFundOut", 0),
                        HoldProfit = unpacker.GetDouble("vHoldProfit", 0),
                        DropProfit = unpacker.GetDouble("vDropProfit", 0),
                        CurrentBalance = unpacker.GetDouble("vCurrentBalance", 0),
                        EnableBalance = unpacker.GetDouble("vEnableBalance", 0),
                        BeginBalance = unpacker.GetDouble("vBeginBalance", 0),
                        NetAsset = unpacker.GetDouble("vNetAsset", 0),
                        FutuAsset = unpacker.GetDouble("vFutuAsset", 0),
                        StockAsset = unpacker.GetDouble("vStockAsset", 0),
                        BondAsset = unpacker.GetDouble("vBondAsset", 0),
                        FundAsset = unpacker.GetDouble("vFundAsset", 0),
                        RepoAsset = unpacker.GetDouble("vRepoAsset", 0),
                        OptionAsset = unpacker.GetDouble("vOptionAsset", 0),
                        OtherAsset = unpacker.GetDouble("vOtherAsset", 0),
                        AccountCode = unpacker.GetStr("vAccountCode", ""),
                        AssetNo = unpacker.GetStr("vAssetNo", ""),
                    };
                    // Next must follow each Add; without it IsEOF never changes and the loop
                    // repeats the same row forever.
                    reply.Result.Add(result);
                    unpacker.Next();
                }
            }

            // The exception message is stored on the reply, which is still returned, so callers
            // learn of the failure by checking HasError on the result.
            void exceptionHandler(Exception ex)
            {
                reply.SetError(ex.Message);
            }

            // Awaiting Call is what guarantees the handlers have run before the reply is returned.
            // Only the function number and the handlers differ from the other two queries in this
            // file.
            await new UfxFunction(Transport, SysNodeId)
            {
                FunctionNo = 362861,
                PackerHandler = packetHandler,
                UnPackerHandler = unpacketHandler,
                ExceptionHandler = exceptionHandler
            }.Call();

            return reply;
        }

        /// <summary>
        /// 查询合约
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<FutuQryContractCodeResponse>> QryContractCode(FutuQryContractCodeRequest request)
        {
            // Rows from every page are appended to this single reply, so the caller receives the
            // full list in one Result.
            var reply = new Reply<FutuQryContractCodeResponse>();

            // This starting value is overwritten with 0 at the top of each pass, so count only
            // ever holds the number of rows in the current page.
            var count = request.QueryRequestNum;
            // An empty position string makes the first request start from the beginning. After
            // each page it holds the last row's vPositionStr, which becomes the resume point of
            // the next request.
            var positionStr = "";
            // The loop continues only while there is no error, the position is not "[F]", the page
            // had rows, and the page had at least QueryRequestNum rows. For example, with
            // QueryRequestNum 50, a first page of 50 rows loops again and a second page of 20 rows
            // stops, giving 70 rows in total. If QueryRequestNum is 0, any non-empty page
            // satisfies count >= 0, so paging ends only on an empty page, "[F]" or an error.
            do
            {
                count = 0;
                await new UfxFunction(Transport, SysNodeId)
                {
                    FunctionNo = 362858,
                    PackerHandler = (packer) =>
                    {
                        packer.AddField("chOpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("chOpStation", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vBranchNo", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("chClientId", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vFundAccount", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("chPassword", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vUserToken", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("chAssetProp", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("chExchangeType", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vContractCode", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("chProductClass", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vQueryRequestNum", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("vPositionStr", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vAccountCode", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vAssetNo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.ContractCode);
                        packer.AddValue(request.ContractType);
                        packer.AddValue(request.QueryRequestNum);
                        // The lambda captures positionStr, so each pass sends the value left by
                        // the previous page rather than the one current when the lambda was
                        // written.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Every row of this page is read; the trailing comments give each field's
                        // meaning.
                        while (!unpacker.IsEOF)
                        {
                            var result = new FutuQryContractCodeResponse();
                            result.ContractCode = unpacker.GetStr("vContractCode", ""); //合约代码
                            result.ContractCodeName = unpacker.GetStr("vContractCodeName", ""); //合约名称
                            result.ExchangeType = unpacker.GetStr("chExchangeType", ""); //交易市场
                            result.ContractType = unpacker.GetStr("vContractType", ""); //合约类型
                            result.ProductClass = unpacker.GetChar("chProductClass", '0'); //合约类别
                            result.Multiplier = unpacker.GetInt("vMultiplier", 0); //合约数量乘数
                            result.PriceTick = unpacker.GetDouble("vPriceTick", 0); //最小变动价位
                            result.OpenDate = unpacker.GetStr("vOpenDate", ""); //开始交易日
                            result.ExpireDate = unpacker.GetStr("vExpireDate", ""); //到期日期
                            result.OptionsType = unpacker.GetChar("chOptionsType", '0'); //看涨看跌标志
                            result.StrikePrice = unpacker.GetDouble("vStrikePrice", 0); //行权价格
                            result.UnderlyingContractCode = unpacker.GetStr("vUnderlyingContractCode", ""); //标的合约代码
                            // Overwritten on every row, so after the page it holds the last row's
                            // position. A row without vPositionStr yields "[F]", which ends the
                            // paging loop.
                            positionStr = unpacker.GetStr("vPositionStr", "[F]");

                            reply.Result.Add(result);
                            unpacker.Next();
                            // Counts only this page's rows; the loop condition compares it to
                            // QueryRequestNum to detect the final, short page.
                            ++count;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Setting the error stops the loop after this pass. Rows added by earlier
                        // pages stay in Result alongside the error.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            } while (!reply.HasError && positionStr != "[F]" && count > 0 && count >= request.QueryRequestNum);

            // Returns after the last page, holding all accumulated rows and possibly an error
            // message.
            return reply;
        }

        /// <summary>
        /// 查询成交
        /// </summary>
        public async Task<Reply<FutuQryDealResponse>> QryDeal(FutuQryDealRequest request)
        {
            // One reply collects the deal rows from every page.
            var reply = new Reply<FutuQryDealResponse>();

            // As in QryContractCode, this value is replaced by 0 before it is ever tested.
            var count = request.QueryRequestNum;
            // Starts empty so the first page begins at the start; later pages resume from the last
            // row's vPositionStr.
            var positionStr = "";
            // Same stopping rule as QryContractCode: no error, position not "[F]", and a non-empty
            // page at least QueryRequestNum rows long.
            do
            {
                count = 0;
                // Each pass creates a fresh UfxFunction with the same handlers; only positionStr
                // changes between requests.
                await new UfxFunction(Transport, SysNodeId)
                {
                    FunctionNo = 362860,
                    PackerHandler = (packer) =>
                    {
                        packer.AddField("chOpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("chOpStation", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vBranchNo", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("chClientId", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vFundAccount", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("chPassword", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vUserToken", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("chAssetProp", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("chExchangeType", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vContractCode", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vEntrustNo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vQueryRequestNum", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("vPositionStr", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vAccountCode", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("vAssetNo", T2PackerFieldType.String, 16000000, 4);

                        // Fifteen values, in the same order as the fifteen AddField calls above;
                        // EntrustNo sits between ContractCode and QueryRequestNum in both lists.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.ContractCode);
                        packer.AddValue(request.EntrustNo);
                        packer.AddValue(request.QueryRequestNum);
                        // Read at packing time, so it carries the position left by the previous
                        // page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Builds one FutuQryDealResponse per row of the current page.
                        while (!unpacker.IsEOF)
                        {
                            var result = new FutuQryDealResponse();
                            result.EntrustNo = unpacker.GetStr("vEntrustNo", ""); //委托号
                            // The buy/sell direction defaults to '1' when missing, unlike the
                            // other char fields here, which default to '0'.
                            result.EntrustBs = unpacker.GetChar("chEntrustBs", '1'); //买卖方向
                            result.EntrustOc = unpacker.GetChar("chEntrustOc", '0'); //开平仓方向
                            result.ExchangeType = unpacker.GetStr("chExchangeType", ""); //交易市场
                            result.MoneyType = unpacker.GetStr("chMoneyType", ""); //货币类型
                            result.ContractCode = unpacker.GetStr("vContractCode", ""); //合约代码
                            result.ContractCodeName = unpacker.GetStr("vContractCodeName", ""); //合约名称
                            result.ProductClass = unpacker.GetChar("chProductClass", '0'); //合约类别
                            result.ContractClassCode = unpacker.GetStr("vContractClassCode", ""); //交易单元
                            result.EntrustAmount = unpacker.GetInt("vEntrustAmount", 0); //委托数量
                            result.BusinessPrice = unpacker.GetDouble("vBusinessPrice", 0); //成交价格
                            result.BusinessAmount = unpacker.GetInt("vBusinessAmount", 0); //成交数量
                            result.BusinessBalance = unpacker.GetDouble("vBusinessBalance", 0); //成交金额
                            // EntrustProp is read as a string with default "0", while the other
                            // flag fields are single chars.
                            result.EntrustProp = unpacker.GetStr("chEntrustProp", "0"); //委托属性
                            result.BusinessFlag = unpacker.GetChar("chBusinessFlag", '0'); //成交标志
                            result.ReportTime = unpacker.GetStr("chReportTime", ""); //成交时间
                            result.EntrustStatus = unpacker.GetChar("chEntrustStatus", '0'); //委托状态
                            // InitDate is read as an integer, unlike ReportTime, which stays a
                            // string.
                            result.InitDate = unpacker.GetInt("vInitDate", 0); //委托日期
                            result.TransactionType = unpacker.GetChar("chTransactionType", '0'); //成交类型
                            result.OptionsType = unpacker.GetChar("chOptionsType", '0'); //看涨看跌标志
                            result.StrikePrice = unpacker.GetDouble("vStrikePrice", 0); //行权价格
                            result.UnderlyingContractCode = unpacker.GetStr("vUnderlyingContractCode", ""); //标的合约代码
                            // A missing position in the last row gives "[F]", which stops further
                            // paging.
                            positionStr = unpacker.GetStr("vPositionStr", "[F]");

                            reply.Result.Add(result);
                            unpacker.Next();
                            // Page row count, reset to 0 at the start of the next pass.
                            ++count;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // An error keeps the rows already gathered and ends the loop after this
                        // pass.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            } while (!reply.HasError && positionStr != "[F]" && count > 0 && count >= request.QueryRequestNum);

            // Returns every deal row from all pages fetched, together with any error recorded
            // along the way.
            return reply;
        }
    }
}
