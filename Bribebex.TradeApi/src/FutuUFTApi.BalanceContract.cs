/*
 * Queries a futures trading counter for account funds, tradable contracts and filled trades,
 * turning each request object into one or more packed calls and each returned row into a response
 * item. Every method builds a UfxFunction on the shared DataHandler from four parts: a function
 * number, a packer callback that declares the request fields and then their values, an unpacker
 * callback that walks rows until EOF, and an exception callback that records the message on the
 * reply. The funds query makes one call. The contract and trade queries repeat the call page by
 * page, passing the last row's position string back as a cursor. Each method returns the Reply it
 * filled.
 */
namespace Bribebex.TradeApi
{
    using TORREBEX.Communication;
    using System;
    using System.Threading.Tasks;
    // The field table that this piece names as Resources.UfxField is this namespace's UfxField.
    using Resources = Bribebex.TradeApi;

    public partial class FutuUFTApi : IFutuApi, ITradeApi
    {
        /// <summary>
        /// 资金查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<FutuQryBalanceResponse>> QryBalance(FutuQryBalanceRequest request)
        {
            // The reply gathers every unpacked row and any error message from the callbacks below,
            // and is returned once the awaited call has finished.
            var reply = new Reply<FutuQryBalanceResponse>();
            // There is no paging loop and no position string here, so only the rows in this one
            // response end up in the result.
            await new UfxFunction(this.DataHandler)
            {
                FunctionNo = FutuFunctionKey.FUNC_TRADINGACCOUNT_QRY,
                PackerHandler = packer =>
                {
                    // Field names and types are declared first, each followed by the same two
                    // numeric arguments. AddValue below takes no field name, so values line up
                    // with these fields by position. Adding, removing or reordering a field means
                    // changing both lists together.
                    packer.AddField(Resources.UfxField.OpEntrustWay, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_CHAR), 16000000, 4);
                    packer.AddField(Resources.UfxField.OpStation, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                    packer.AddField(Resources.UfxField.BranchNo, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_INT), 16000000, 4);
                    packer.AddField(Resources.UfxField.ClientId, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                    packer.AddField(Resources.UfxField.FundAccount, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                    packer.AddField(Resources.UfxField.Password, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                    packer.AddField(Resources.UfxField.UserToken, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                    packer.AddField(Resources.UfxField.AssetProp, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_CHAR), 16000000, 4);
                    //value
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                },
                UnPackerHandler = unpacker =>
                {
                    // Next must be called for each row or IsEOF never becomes true. An empty
                    // response leaves Result empty without setting an error.
                    while (!unpacker.IsEOF)
                    {
                        // HSFlag is set to true on every item built here. The other values are
                        // read by field name from the current row.
                        var item = new FutuQryBalanceResponse()
                        {
                            HSFlag = true,
                            MoneyType = unpacker.GetStr(Resources.UfxField.VMoneyType),
                            TotalBalance = unpacker.GetDouble(Resources.UfxField.FundBalance),
                            TotalAsset = unpacker.GetDouble(Resources.UfxField.FundAsset),
                            HoldBanlance = unpacker.GetDouble(Resources.UfxField.HoldBanlance),
                            FundIn = unpacker.GetDouble(Resources.UfxField.FundIn),
                            FundOut = unpacker.GetDouble(Resources.UfxField.FundOut),
                            HoldProfit = unpacker.GetDouble(Resources.UfxField.HoldProfit),
                            DropProfit = unpacker.GetDouble(Resources.UfxField.DropProfit)
                        };
                        reply.Result.Add(item);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception message is kept. Rows already added to Result are not
                    // removed by this handler.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 可交易合约查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<FutuQryContractCodeResponse>> QryContractCode(FutuQryContractCodeRequest request)
        {
            var reply = new Reply<FutuQryContractCodeResponse>();
            // count starts at the page threshold so the loop test holds on the first pass and at
            // least one call is always made.
            var count = Math.Max(1, request.QueryRequestNum);
            // An empty cursor asks for the first page. The unpacker overwrites it with each row's
            // PositionStr, so after a page it holds the last row's value and the next call starts
            // from there.
            var positionStr = "";
            // Paging goes on only while a full page came back and no error was recorded. With a
            // page size of 50, pages of 50, 50 and 12 rows give three calls and 112 results.
            // With a QueryRequestNum of zero or less, paging goes on while pages return rows, so
            // an empty page ends the loop.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so the loop test sees only the rows of the page just
                // read.
                count = 0;
                await new UfxFunction(this.DataHandler)
                {
                    FunctionNo = FutuFunctionKey.FUNC_FUTU_CONTRACTBAIL_QRY,
                    PackerHandler = packer =>
                    {
                        packer.AddField(Resources.UfxField.OpEntrustWay, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_CHAR), 16000000, 4);
                        packer.AddField(Resources.UfxField.OpStation, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.BranchNo, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_INT), 16000000, 4);
                        packer.AddField(Resources.UfxField.ClientId, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.FundAccount, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.Password, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.UserToken, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.AssetProp, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_CHAR), 16000000, 4);
                        packer.AddField(Resources.UfxField.ExchangeType, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.VContractCode, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.ContractType, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        // QueryRequestNum is sent unchanged, even when zero or negative; only the
                        // loop test clamps it to at least 1.
                        packer.AddField(Resources.UfxField.QueryRequestNum, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_INT), 16000000, 4);
                        packer.AddField(Resources.UfxField.PositionStr, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        //value
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        // The request's ContractCode is the value paired with the VContractCode
                        // field declared above, by position.
                        packer.AddValue(request.ContractCode);
                        packer.AddValue(request.ContractType);
                        packer.AddValue(request.QueryRequestNum);
                        // positionStr is a captured local, so each pass sends the value left by
                        // the last row of the previous page.
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var item = new FutuQryContractCodeResponse();
                            // Rows are read with the field names of the reply layout, such as
                            // Contractcode, which differ from the names used when packing.
                            item.ContractCode = unpacker.GetStr(Resources.UfxField.Contractcode);
                            item.ContractCodeName = unpacker.GetStr(Resources.UfxField.Contractcodename);
                            item.ExchangeType = unpacker.GetStr(Resources.UfxField.Exchangetype);
                            item.ContractType = unpacker.GetStr(Resources.UfxField.Contracttype);
                            item.ProductClass = unpacker.GetChar(Resources.UfxField.Productclass);
                            item.Multiplier = unpacker.GetInt(Resources.UfxField.Multiplier);
                            item.PriceTick = unpacker.GetDouble(Resources.UfxField.Pricetick);
                            item.OpenDate = unpacker.GetStr(Resources.UfxField.Opendate);
                            item.ExpireDate = unpacker.GetStr(Resources.UfxField.Expiredate);
                            item.OptionsType = unpacker.GetChar(Resources.UfxField.Optionstype);
                            item.StrikePrice = unpacker.GetDouble(Resources.UfxField.Strikeprice);
                            item.UnderlyingContractCode = unpacker.GetStr(Resources.UfxField.Underlyingcontractcode);
                            // Every row overwrites the cursor, so only the last row's value
                            // reaches the next request.
                            positionStr = unpacker.GetStr(Resources.UfxField.PositionStr);
                            reply.Result.Add(item);
                            unpacker.Next();
                            // This per-page row count is what the outer while compares against the
                            // threshold; a short page ends paging.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The outer loop checks reply.HasError before requesting another page.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // Result holds the rows of every page fetched, in the order they were received.
            return reply;
        }

        /// <summary>
        /// 成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<FutuQryDealResponse>> QryDeal(FutuQryDealRequest request)
        {
            var reply = new Reply<FutuQryDealResponse>();
            // Same paging scheme as the contract query. With QueryRequestNum 20 and exactly 40
            // matching trades, pages of 20, 20 and 0 rows give three calls, and the empty third
            // page ends the loop because 0 is below 20.
            var count = Math.Max(1, request.QueryRequestNum);
            // Starts empty for the first page and is then replaced by the PositionStr of each row
            // read.
            var positionStr = "";
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Counts only the current page, so the loop test never mixes rows from earlier
                // pages.
                count = 0;
                await new UfxFunction(this.DataHandler)
                {
                    FunctionNo = FutuFunctionKey.FUNC_TRADE_QRY,
                    PackerHandler = packer =>
                    {
                        packer.AddField(Resources.UfxField.OpEntrustWay, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_CHAR), 16000000, 4);
                        packer.AddField(Resources.UfxField.OpStation, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.BranchNo, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_INT), 16000000, 4);
                        packer.AddField(Resources.UfxField.ClientId, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.FundAccount, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.Password, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.UserToken, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.AssetProp, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_CHAR), 16000000, 4);
                        packer.AddField(Resources.UfxField.ExchangeType, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.VContractCode, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.EntrustNo, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.QueryRequestNum, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_INT), 16000000, 4);
                        // The cursor field is declared last, matching the last AddValue below.
                        packer.AddField(Resources.UfxField.PositionStr, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        //value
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
                        // Sent as given; the clamp to at least 1 applies only to the loop test.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var item = new FutuQryDealResponse();
                            // As in the balance query, every trade item has HSFlag set to true.
                            item.HSFlag = true;
                            // Unlike the contract query, trade rows are read with the same field
                            // names that the packer declared, such as ExchangeType and
                            // VContractCode.
                            item.ExchangeType = unpacker.GetStr(Resources.UfxField.ExchangeType);
                            item.ContractCode = unpacker.GetStr(Resources.UfxField.VContractCode);
                            item.BusinessId = unpacker.GetStr(Resources.UfxField.BusinessId);
                            item.HedgeType = unpacker.GetChar(Resources.UfxField.HedgeType);
                            item.EntrustBS = unpacker.GetChar(Resources.UfxField.EntrustBS);
                            item.FuturesDirection = unpacker.GetChar(Resources.UfxField.FuturesDirection);
                            item.BusinessPrice = unpacker.GetDouble(Resources.UfxField.BusinessPrice);
                            item.BusinessAmount = unpacker.GetInt(Resources.UfxField.BusinessAmount);
                            item.EntrustNo = unpacker.GetStr(Resources.UfxField.EntrustNo);
                            item.BusinessTime = unpacker.GetInt(Resources.UfxField.BusinessTime);
                            // Every row overwrites the cursor, so the next page starts after the
                            // last trade read here.
                            positionStr = unpacker.GetStr(Resources.UfxField.PositionStr);
                            reply.Result.Add(item);
                            unpacker.Next();
                            // When this reaches the threshold, the outer loop asks for another
                            // page with the updated cursor.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The outer loop checks reply.HasError before requesting another page.
                        // Rows from pages already read are not removed here.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // Result holds the trades of every page fetched, in the order they were received.
            return reply;
        }
    }
}
