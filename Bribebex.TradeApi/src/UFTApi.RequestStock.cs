/*
 * Exposes stock-system operations of UFTApi (bank and capital transfers, fund and position
 * queries, repo orders, fund subscription, margin trading) as async methods that return a Reply.
 * Each method with a body follows one sequence: build a Reply from the request, return it at once
 * with ErrorCode.Disable when Enable is false, otherwise await RequestStock. RequestStock gets an
 * input block filled from the request, a fresh converter for the response, the stock system code,
 * and two callbacks. The record callback copies converter fields into reply.Proto, either
 * appending to a list or overwriting scalar fields. The error callback stores the code and text
 * through reply.Error and returns false, and the same Reply is returned after the await.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;

#pragma warning disable 4014

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        #region 资金证券接口

        #region 融资融券

        /// <summary>
        /// This method and the next complete with null rather than a Reply; neither checks Enable
        /// nor calls RequestStock, so callers must handle a null result.
        /// </summary>
        public async Task<Reply<AHFundHisEntrustQryResponse>> QueryAHFundHisEntrust(AHFundHisEntrustQryRequest request) { return null; }

        public async Task<Reply<FundMergeSplitAmountQryResponse>> QueryFundMergeSplitAmount(FundMergeSplitAmountQryRequest request) { return null; }
        #endregion

        #region 银衡转账
        /// <summary>
        /// Sends only the user info and gathers one bank entry per delivered record into BankList;
        /// nothing in this method marks an error when no records arrive, so that case yields an
        /// empty list on a reply without an error.
        /// </summary>
        public async Task<Reply<BankInfoQryResponse>> QueryBankInfo(BankInfoQryRequest request)
        {
            // The reply is created from the request before the Enable check, so even the disabled
            // path hands back a reply built for this request.
            Reply<BankInfoQryResponse> reply = new Reply<BankInfoQryResponse>(request);

            // When the API is disabled, no input block is built and nothing is sent; the caller
            // gets the reply carrying ErrorCode.Disable and ErrorText.Disable.
            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            // Arguments are evaluated left to right, so BuildStockInputBlock receives the filling
            // lambda before the converter and callbacks are created and before RequestStock runs;
            // the fifth argument is an array holding the same field name used for the user-info
            // slot.
            await RequestStock(BuildStockInputBlock(() =>
            {
                // The lambda dereferences request, so a null request throws from here instead of
                // being reported through the error callback.
                request.UserInfo.AssignTo(BankInfoQryConst.UserInfo);
            }),
            new BankInfoQryFileConverter(), Constant.StockSystemCode, null, new string[] { BankInfoQryConst.UserInfo },
            (BackRecord) =>
            {
                // Relies on the record's Converter being a BankInfoQryFileConverter; the as-cast
                // yields null for any other type, and reading DataBank on the next line would then
                // throw a NullReferenceException.
                BankInfoQryFileConverter converter = BackRecord.Converter as BankInfoQryFileConverter;
                // Each callback invocation appends one DataBank entry, so a multi-record response
                // becomes a list in the order the callbacks are made.
                reply.Proto.Proto.BankList.Add(converter.DataBank);
            },
            (errCode, errText) =>
            {
                // Stores the failure on the reply; the false result goes back to RequestStock, and
                // the method still returns this same reply once the await completes.
                reply.Error(errCode, errText);
                return false;
            });

            return reply;
        }
        /// <summary>
        /// Same shape as QueryBankInfo with the SerialNo types: user info is the only input, and
        /// each record appends one DataBank entry to Body.Data.
        /// </summary>
        public async Task<Reply<SerialNoQryResponse>> QuerySerialNo(SerialNoQryRequest request)
        {
            Reply<SerialNoQryResponse> reply = new Reply<SerialNoQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }
            // As in QueryBankInfo, the user-info slot name is also handed to RequestStock as the
            // fifth argument.
            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(SerialNoQryConst.UserInfo);
            }),
            new SerialNoQryFileConverter(), Constant.StockSystemCode, null, new string[] { SerialNoQryConst.UserInfo },
            (BackRecord) =>
            {
                SerialNoQryFileConverter converter = BackRecord.Converter as SerialNoQryFileConverter;
                reply.Proto.Proto.Body.Data.Add(converter.DataBank);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Sends the user info, a date range and the FundReq code; results come from the
        /// converter's ResultInfo rather than a DataBank field.
        /// </summary>
        public async Task<Reply<BankTransferQryResponse>> QueryBankTransfer(BankTransferQryRequest request)
        {
            Reply<BankTransferQryResponse> reply = new Reply<BankTransferQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
             {
                 request.UserInfo.AssignTo(BankTransferQryConst.UserInfo);
                 // The begin and end dates are passed as the request holds them; no ordering or
                 // format check is made before sending.
                 request.BeginDate.AssignTo(BankTransferQryConst.BeginDate);
                 request.EndDate.AssignTo(BankTransferQryConst.EndDate);
                 request.FundReq.AssignTo(BankTransferQryConst.FundReq); // 0–全部; 1–证到银; 2–银到证
             }),
            new BankTransferQryFileConverter(), Constant.StockSystemCode, null, new string[] { BankTransferQryConst.UserInfo },
            (BackRecord) =>
            {
                BankTransferQryFileConverter converter = BackRecord.Converter as BankTransferQryFileConverter;
                // One ResultInfo entry is appended per record, in callback order.
                reply.Proto.Proto.Body.Data.Add(converter.ResultInfo);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }

        /// <summary>
        /// Sends the fund password and the bank password together with serial number, fund account,
        /// bank code, market, currency, FundReq and amount, and reports back an entrust number.
        /// </summary>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            Reply<BankSecuTransferResponse> reply = new Reply<BankSecuTransferResponse>(request);
            // Enable is checked before any field, including either password, is read from the
            // request.
            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }
            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(BankSecuTransferConst.UserInfo);
                request.SerialNo.AssignTo(BankSecuTransferConst.SerialNo);
                request.Password.AssignTo(BankSecuTransferConst.Password);
                request.BankPasswd.AssignTo(BankSecuTransferConst.BankPasswd);
                request.FundAccount.AssignTo(BankSecuTransferConst.FundAccount);
                request.BankCode.AssignTo(BankSecuTransferConst.BankCode);
                request.MarketNo.AssignTo(BankSecuTransferConst.MarketNo);
                request.CurrencyCode.AssignTo(BankSecuTransferConst.CurrencyCode);
                request.FundReq.AssignTo(BankSecuTransferConst.FundReq);
                // Amt is read through its Value member before assignment, whereas every other
                // field in this block is assigned as the request property itself.
                request.Amt.Value.AssignTo(BankSecuTransferConst.FundAmout);
            }),
            new BankSecuTransferFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                BankSecuTransferFileConverter converter = BackRecord.Converter as BankSecuTransferFileConverter;
                // A scalar field: if RequestStock delivers several records, each overwrites
                // EntrustNo and the last one remains.
                reply.Proto.Proto.EntrustNo = converter.OutEntntrustno;
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }

        /// <summary>
        /// Sends business flag, user info, market, fund account and currency type; one Data entry
        /// is appended to Body.Data per record, and null goes in the fifth argument.
        /// </summary>
        public async Task<Reply<ClientCapitalQryResponse>> QueryClientCapital(ClientCapitalQryRequest request)
        {
            Reply<ClientCapitalQryResponse> reply = new Reply<ClientCapitalQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.BusinessFlag.AssignTo(ClientCapitalQryConst.BusinessFlag);
                request.UserInfo.AssignTo(ClientCapitalQryConst.UserInfo);
                request.MarketNo.AssignTo(ClientCapitalQryConst.MarketNo);
                request.FundAccout.AssignTo(ClientCapitalQryConst.FundAccout);
                request.CuryType.AssignTo(ClientCapitalQryConst.CuryType);
            }),
            new ClientCapitalQryFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                ClientCapitalQryFileConverter converter = BackRecord.Converter as ClientCapitalQryFileConverter;
                // Appends the converter's Data object, so the list length equals the number of
                // record callbacks.
                reply.Proto.Proto.Body.Data.Add(converter.Data);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Sends out and in fund ids, currency, amount and a flag along with both passwords and the
        /// fund account, and reports an entrust number just like BankSecuTransfer.
        /// </summary>
        public async Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request)
        {
            Reply<CapitalTransferResponse> reply = new Reply<CapitalTransferResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(CapitalTransferConst.UserInfo);
                request.SerialNo.AssignTo(CapitalTransferConst.SerialNo);
                request.Password.AssignTo(CapitalTransferConst.Password);
                request.BankPasswd.AssignTo(CapitalTransferConst.BankPasswd);
                request.FundAccount.AssignTo(CapitalTransferConst.FundAccount);
                request.MarketNo.AssignTo(CapitalTransferConst.MarketNo);
                request.OutFundId.AssignTo(CapitalTransferConst.OutFundId);
                request.InFundId.AssignTo(CapitalTransferConst.InFundId);
                request.CurrencyCode.AssignTo(CapitalTransferConst.CurrencyCode);
                // Both Amt and Flag are unwrapped through Value here, while the other fields go in
                // as the request properties.
                request.Amt.Value.AssignTo(CapitalTransferConst.Amout);
                request.Flag.Value.AssignTo(CapitalTransferConst.Flag);
            }),
            new CapitalTransferFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                CapitalTransferFileConverter converter = BackRecord.Converter as CapitalTransferFileConverter;
                // Last record wins: each callback overwrites EntrustNo with that record's
                // OutEntntrustno.
                reply.Proto.Proto.EntrustNo = converter.OutEntntrustno;
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        #endregion

        #region 新股中签
        /// <summary>
        /// Completes with null like the other bodiless methods in this file; no Enable check and no
        /// stock request take place.
        /// </summary>
        public async Task<Reply<HisLuckyInfoQryResponse>> QueryHisLuckyInfo(HisLuckyInfoQryRequest request) { return null; }

        public async Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request) { return null; }

        public async Task<Reply<HisPurchaseMatchQryResponse>> QueryHisPurchaseMatch(HisPurchaseMatchQryRequest request) { return null; }
        #endregion

        #region 查询可申购额度
        /// <summary>
        /// Sends market and user info only; each record appends the converter's OutData to
        /// Body.Data.
        /// </summary>
        public async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuota(PurchaseQuotaQryRequest request)
        {
            Reply<PurchaseQuotaQryResponse> reply = new Reply<PurchaseQuotaQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.MarketNo.AssignTo(PurchaseQuotaQryConst.MarketNo);
                request.UserInfo.AssignTo(PurchaseQuotaQryConst.UserInfo);
            }),
            new PurchaseQuotaQryFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                PurchaseQuotaQryFileConverter converter = BackRecord.Converter as PurchaseQuotaQryFileConverter;
                reply.Proto.Proto.Body.Data.Add(converter.OutData);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        #endregion

        #region 国债质押式逆回购
        /// <summary>
        /// Appends to reply.Proto.AvailableBalanceList, one level shallower than the Proto.Proto
        /// paths most methods here write to; the input slot is UserInfoCode, and that same name is
        /// the fifth argument.
        /// </summary>
        public async Task<Reply<SecuprtEnableBalanceResponse>> QuerySecuprtEnableBalance(SecuprtEnableBalanceRequest request)
        {
            Reply<SecuprtEnableBalanceResponse> reply = new Reply<SecuprtEnableBalanceResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(SecuprtEnableBalanceConst.UserInfoCode);
            }),
            new SecuprtEnableBalanceFileConverter(), Constant.StockSystemCode, null, new string[] { SecuprtEnableBalanceConst.UserInfoCode },
            (BackRecord) =>
            {
                SecuprtEnableBalanceFileConverter converter = BackRecord.Converter as SecuprtEnableBalanceFileConverter;
                // One OutData entry per record callback.
                reply.Proto.AvailableBalanceList.Add(converter.OutData);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Sends fund account, seat, password, market, security id, order number, user info and
        /// remark; the response rows are collected as list entries rather than a single result.
        /// </summary>
        public async Task<Reply<SecuprtWithdrawResponse>> SecuprtWithdraw(SecuprtWithdrawRequest request)
        {
            Reply<SecuprtWithdrawResponse> reply = new Reply<SecuprtWithdrawResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.FundAccout.AssignTo(SecuprtWithdrawConst.FundAccout);
                request.SeatNumber.AssignTo(SecuprtWithdrawConst.SeatNumber);
                request.Password.AssignTo(SecuprtWithdrawConst.Password);
                request.MarketNo.AssignTo(SecuprtWithdrawConst.MarketNo);
                request.SecuId.AssignTo(SecuprtWithdrawConst.SecuId);
                request.OrderNum.AssignTo(SecuprtWithdrawConst.OrderNum);
                request.UserInfo.AssignTo(SecuprtWithdrawConst.UserInfo);
                request.Remark.AssignTo(SecuprtWithdrawConst.Remark);
            }),
            new SecuprtWithdrawFileConverter(), Constant.StockSystemCode, null, new string[] { SecuprtWithdrawConst.UserInfo },
            (BackRecord) =>
            {
                SecuprtWithdrawFileConverter converter = BackRecord.Converter as SecuprtWithdrawFileConverter;

                reply.Proto.Proto.Body.Data.Add(converter.DataBank);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Returns the shared EntrustResponse type; five numeric inputs (Amt, CuryAmt, StdPrice,
        /// EnsureProfitDay, StdDate) are unwrapped through Value, and the request's StdPrice lands
        /// in the slot named Price.
        /// </summary>
        public async Task<Reply<EntrustResponse>> SecuprtEntrust(SecuprtEntrustRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }
            await RequestStock(BuildStockInputBlock(() =>
            {
                request.BusinessFlag.AssignTo(SecuprtEntrustConst.BusinessFlag);
                request.UserInfo.AssignTo(SecuprtEntrustConst.UserInfo);
                request.FundAccount.AssignTo(SecuprtEntrustConst.FundAccount);
                request.Password.AssignTo(SecuprtEntrustConst.Password);
                request.MarketNo.AssignTo(SecuprtEntrustConst.MarketNo);
                request.StockAccount.AssignTo(SecuprtEntrustConst.StockAccount);
                request.StockCode.AssignTo(SecuprtEntrustConst.StockCode);
                request.CuryNo.AssignTo(SecuprtEntrustConst.CuryNo);
                request.Amt.Value.AssignTo(SecuprtEntrustConst.Amt);
                request.CuryAmt.Value.AssignTo(SecuprtEntrustConst.CuryAmt);
                request.StdPrice.Value.AssignTo(SecuprtEntrustConst.Price);
                request.EnsureProfitDay.Value.AssignTo(SecuprtEntrustConst.EnsureProfitDay);
                request.StdDate.Value.AssignTo(SecuprtEntrustConst.StdDate);
                request.SeatNumber.AssignTo(SecuprtEntrustConst.SeatNumber);
                request.AfterCurry.AssignTo(SecuprtEntrustConst.AfterCurry);
                request.Remark.AssignTo(SecuprtEntrustConst.Remark);
            }),
            new SecuprtEntrustFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                SecuprtEntrustFileConverter converter = BackRecord.Converter as SecuprtEntrustFileConverter;
                // All three scalar fields are set together in each callback, so with several
                // records the reply holds the last record's values for all three.
                reply.Proto.Proto.ContractNum = converter.ContractNum;
                reply.Proto.Proto.CurrencyNum = converter.CurrencyNum;
                reply.Proto.Proto.EntrustBalance = converter.EntrustBalance;
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Sends fund account, stock type and market besides user info; one DataBank entry per
        /// record goes into Body.Data.
        /// </summary>
        public async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(SecuprtEntrustQryRequest request)
        {
            Reply<SecuprtEntrustQryResponse> reply = new Reply<SecuprtEntrustQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(SecuprtEntrustQryConst.UserInfo);
                request.FundAccout.AssignTo(SecuprtEntrustQryConst.FundAccout);
                request.StockType.AssignTo(SecuprtEntrustQryConst.StockType);
                request.MarketNo.AssignTo(SecuprtEntrustQryConst.MarketNo);
            }),
            new SecuprtEntrustQryFileConverter(), Constant.StockSystemCode, null, new string[] { SecuprtEntrustQryConst.UserInfo },
            (BackRecord) =>
            {
                SecuprtEntrustQryFileConverter converter = BackRecord.Converter as SecuprtEntrustQryFileConverter;
                reply.Proto.Proto.Body.Data.Add(converter.DataBank);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Sends only user info and appends results to Proto.Proto.DealList instead of Body.Data.
        /// </summary>
        public async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(SecuprtDealQryRequest request)
        {
            Reply<SecuprtDealQryResponse> reply = new Reply<SecuprtDealQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(SecuprtDealQryConst.UserInfo);
            }),
            new SecuprtDealQryFileConverter(), Constant.StockSystemCode, null, new string[] { SecuprtDealQryConst.UserInfo },
            (BackRecord) =>
            {
                SecuprtDealQryFileConverter converter = BackRecord.Converter as SecuprtDealQryFileConverter;
                reply.Proto.Proto.DealList.Add(converter.DataBank);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Sends user info plus a begin and end date; each record appends one DataBank entry to
        /// Body.Data.
        /// </summary>
        public async Task<Reply<SecuprtHisEntrustQryResponse>> QuerySecuprtHisEntrust(SecuprtHisEntrustQryRequest request)
        {
            Reply<SecuprtHisEntrustQryResponse> reply = new Reply<SecuprtHisEntrustQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(SecuprtHisEntrustQryConst.UserInfo);
                request.BeginDate.AssignTo(SecuprtHisEntrustQryConst.BeginDate);
                request.EndDate.AssignTo(SecuprtHisEntrustQryConst.EndDate);
            }),
            new SecuprtHisEntrustQryFileConverter(), Constant.StockSystemCode, null, new string[] { SecuprtHisEntrustQryConst.UserInfo },
            (BackRecord) =>
            {
                SecuprtHisEntrustQryFileConverter converter = BackRecord.Converter as SecuprtHisEntrustQryFileConverter;
                reply.Proto.Proto.Body.Data.Add(converter.DataBank);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Completes with null; no stock request is made.
        /// </summary>
        public async Task<Reply<SecuETFWithdrawResponse>> SecuETFWithdraw(SecuETFWithdrawRequest request) { return null; }
        #endregion

        #region 场内基金认购
        /// <summary>
        /// Submits a subscription with market, user info, fund account, code, password, amount and
        /// business flag. The record callback copies nothing into the reply, so on success the
        /// reply carries only what its constructor set, and only a failure changes it.
        /// </summary>
        public async Task<Reply<InsideFundSubcribeResponse>> InsideFundSubcribe(InsideFundSubcribeRequest request)
        {
            Reply<InsideFundSubcribeResponse> reply = new Reply<InsideFundSubcribeResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.MarketNo.AssignTo(InsideFundSubcribeConst.MarketNo);
                request.UserInfo.AssignTo(InsideFundSubcribeConst.UserInfo);
                request.FundAccout.AssignTo(InsideFundSubcribeConst.FundAccout);
                request.StockCode.AssignTo(InsideFundSubcribeConst.StockCode);
                request.Password.AssignTo(InsideFundSubcribeConst.Password);
                // Amount is unwrapped through Value; the remaining fields are assigned directly.
                request.Amount.Value.AssignTo(InsideFundSubcribeConst.Amount);
                request.BusinessFlag.AssignTo(InsideFundSubcribeConst.BusinessFlag);
            }),
            new InsideFundSubcribeFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                InsideFundSubcribeFileConverter converter = BackRecord.Converter as InsideFundSubcribeFileConverter;
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        #endregion

        #region 国债回购质押池
        /// <summary>
        /// Like QuerySecuprtEnableBalance, writes to a list placed directly on reply.Proto
        /// (ImpawnList) and uses UserInfoCode both as the input slot and as the fifth argument; a
        /// begin and end date are sent as well.
        /// </summary>
        public async Task<Reply<BondImpawnQryResponse>> QueryBondImpawn(BondImpawnQryRequest request)
        {
            Reply<BondImpawnQryResponse> reply = new Reply<BondImpawnQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(BondImpawnQryConst.UserInfoCode);
                request.BeginDate.AssignTo(BondImpawnQryConst.BeginDate);
                request.EndDate.AssignTo(BondImpawnQryConst.EndDate);
            }),
            new BondImpawnQryFileConverter(), Constant.StockSystemCode, null, new string[] { BondImpawnQryConst.UserInfoCode },
            (BackRecord) =>
            {
                BondImpawnQryFileConverter converter = BackRecord.Converter as BondImpawnQryFileConverter;
                // One OutData entry per record callback.
                reply.Proto.ImpawnList.Add(converter.OutData);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        #endregion

        #region 密码保护回输
        /// <summary>
        /// Sends a record id, a phone code, user info and a destination department id; the record
        /// callback stores nothing, so success shows only as the absence of an error on the
        /// InputConfirmResponse reply.
        /// </summary>
        public async Task<Reply<InputConfirmResponse>> SecuCodeEnter(SecuCodeEnterRequest request)
        {
            Reply<InputConfirmResponse> reply = new Reply<InputConfirmResponse>(request);


            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.RecId.AssignTo(SecuCodeEnterConst.RecId);
                request.PhoneCode.AssignTo(SecuCodeEnterConst.PhoneCode);
                request.UserInfo.AssignTo(SecuCodeEnterConst.UserInfo);
                request.DepartmentIdDest.AssignTo(SecuCodeEnterConst.DepartmentIdDest);
            }),
            new SecuCodeEnterFileConverter(), Constant.StockSystemCode, null, null,
              (BackRecord) =>
              {
                  SecuCodeEnterFileConverter converter = BackRecord.Converter as SecuCodeEnterFileConverter;
              },
              (errCode, errText) =>
              {
                  reply.Error(errCode, errText);
                  return false;
              });
            return reply;
        }
        #endregion

        /// <summary>
        /// Takes a SecuMaxBuyQryRequest but answers with an EnableBuyQryResponse; price is
        /// unwrapped through Value, and the four scalar results are overwritten on each record
        /// callback.
        /// </summary>
        public async Task<Reply<EnableBuyQryResponse>> QuerySecuMaxBuy(SecuMaxBuyQryRequest request)
        {
            Reply<EnableBuyQryResponse> reply = new Reply<EnableBuyQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.MarketNo.AssignTo(SecuMaxBuyQryConst.MarketNo);
                request.UserInfo.AssignTo(SecuMaxBuyQryConst.UserInfo);
                request.BackUserInfoType.AssignTo(SecuMaxBuyQryConst.BackUserInfoType);
                request.FundAccount.AssignTo(SecuMaxBuyQryConst.FundAccount);
                request.StockCode.AssignTo(SecuMaxBuyQryConst.StockCode);
                request.CuryNo.AssignTo(SecuMaxBuyQryConst.CuryNo);
                request.Price.Value.AssignTo(SecuMaxBuyQryConst.Price);
            }),
            new SecuMaxBuyQryFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                SecuMaxBuyQryFileConverter converter = BackRecord.Converter as SecuMaxBuyQryFileConverter;

                // BuyAmt, EntrustLimitAmt, FundBalance and RealBuyAmt all come from the same
                // record, the last one delivered.
                reply.Proto.Proto.BuyAmt = converter.BuyAmt;
                reply.Proto.Proto.EntrustLimitAmt = converter.EntrustLimitAmt;
                reply.Proto.Proto.FundBalance = converter.FundBalance;
                reply.Proto.Proto.RealBuyAmt = converter.RealBuyAmt;
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }

        #endregion

        #region 两融接口

        /// <summary>
        /// Unlike SecuprtEntrust, Amt and StdPrice are assigned as the request properties
        /// themselves without Value, and the reply additionally receives SNo and Rates from the
        /// converter.
        /// </summary>
        public async Task<Reply<EntrustResponse>> MarginEntrust(MarginEntrustRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>(request);
            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }
            await RequestStock(BuildStockInputBlock(() =>
            {
                request.BusinessFlag.AssignTo(MarginEntrustConst.BusinessFlag);
                request.UserInfo.AssignTo(MarginEntrustConst.UserInfo); // 用户信息
                request.FundAccount.AssignTo(MarginEntrustConst.FundAccount); // 资金账户
                request.Password.AssignTo(MarginEntrustConst.Password); // 资金密码
                request.MarketNo.AssignTo(MarginEntrustConst.MarketNo); // 市场代码
                request.StockAccount.AssignTo(MarginEntrustConst.StockAccount); // 股东账户
                request.StockCode.AssignTo(MarginEntrustConst.StockCode); // 证券代码
                request.CuryNo.AssignTo(MarginEntrustConst.CuryNo);
                request.Amt.AssignTo(MarginEntrustConst.Amt); // 委托数量
                request.StdPrice.AssignTo(MarginEntrustConst.StdPrice); // 委托出价  市价时传0
                request.SeatNumber.AssignTo(MarginEntrustConst.SeatNumber); // 席位
                request.StkBiz.AssignTo(MarginEntrustConst.StkBiz); // 委托方式        41：普通公允价格类，42：费率类合约公允价格类        41：买入       43：卖出       30：专用       45：担保品卖出       46：直接还款       47：担保品买入       48：卖券还款  
                request.IsCare.AssignTo(MarginEntrustConst.IsCare); // 融资融券是否关怀（0：不关怀；1：关怀）
                request.MarginSNo.AssignTo(MarginEntrustConst.MarginSNo); // 序号
                request.IsSla.AssignTo(MarginEntrustConst.IsSla); // 是否协议交易（0：否-不走协议 1：是-走协议）
                request.Remark.AssignTo(MarginEntrustConst.Remark); // 委托备注
                request.CalculaRemark.AssignTo(MarginEntrustConst.CalculaRemark); // 测算备注
            }),
            new MarginEntrustFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                MarginEntrustFileConverter converter = BackRecord.Converter as MarginEntrustFileConverter;
                // Every field written here comes from a single record; a second record callback
                // would overwrite all five.
                reply.Proto.Proto.ContractNum = converter.ContractNum;      //合同
                reply.Proto.Proto.CurrencyNum = converter.CurrencyNum;      //出价币种
                reply.Proto.Proto.EntrustBalance = converter.EntrustBalance;    //委托金额（可选）
                reply.Proto.Proto.SNo = converter.OutSerialNo;      //序号
                reply.Proto.Proto.Rates = converter.OutRates;   //委托费率
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Identifies the order by entrust number and batch number together with account, seat,
        /// market and security; the record callback is empty, so the WithdrawResponse carries no
        /// data from the response, only an error when one is reported.
        /// </summary>
        public async Task<Reply<WithdrawResponse>> MarginWithdraw(MarginWithdrawRequest request)
        {
            Reply<WithdrawResponse> reply = new Reply<WithdrawResponse>(request);
            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }
            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(MarginWithdrawConst.UserInfo);// 用户信息
                request.FundAccount.AssignTo(MarginWithdrawConst.FundAccount);// 资金账户
                request.Password.AssignTo(MarginWithdrawConst.Password); // 资金密码
                request.SeatNumber.AssignTo(MarginWithdrawConst.SeatNumber); // 席位
                request.MarketNo.AssignTo(MarginWithdrawConst.MarketNo); // 市场代码
                request.EntrustNo.AssignTo(MarginWithdrawConst.EntrustNo); // 委托编号
                request.StockAccount.AssignTo(MarginWithdrawConst.StockAccount);// 股东账户
                request.StockCode.AssignTo(MarginWithdrawConst.StockCode); // 证券代码
                request.BatchNo.AssignTo(MarginWithdrawConst.BatchNo); // 委托批号

            }),
            new MarginWithdrawFileConverter(), Constant.StockSystemCode, null, null, (BackRecord) =>
            {
            }, (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }

        /// <summary>
        /// Sends cash amount, the all-amount flag, a reason and the market with the account
        /// credentials; only the serial number is copied back.
        /// </summary>
        public async Task<Reply<EntrustResponse>> MarginCashReturn(MarginCashReturnRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>(request);
            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }
            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(MarginCashReturnConst.UserInfo);// 用户信息
                request.FundAccount.AssignTo(MarginCashReturnConst.FundAccount);// 资金账户
                request.Password.AssignTo(MarginCashReturnConst.Password); // 资金密码
                request.CashAsset.AssignTo(MarginCashReturnConst.CashAsset); // 还款金额
                request.IsAll.AssignTo(MarginCashReturnConst.IsAll); // 是否全额（当为True时,压制金额同时会做压制）
                request.ReasonInfo.AssignTo(MarginCashReturnConst.ReasonInfo); // 原因
                request.MarketNo.AssignTo(MarginCashReturnConst.MarketNo); // 市场代码
            }),
            new MarginCashReturnFileConverter(), Constant.StockSystemCode, null, null,
              (BackRecord) =>
              {
                  MarginCashReturnFileConverter converter = BackRecord.Converter as MarginCashReturnFileConverter;

                  // Overwritten per record, so the last OutSerialNo delivered is the one returned.
                  reply.Proto.Proto.SNo = converter.OutSerialNo; // 序号
              }, (errCode, errText) =>
              {
                  reply.Error(errCode, errText);
                  return false;
              });
            return reply;

        }

        /// <summary>
        /// Counterpart of MarginCashReturn with a quantity and a stock account and code instead of
        /// a cash amount; again only OutSerialNo is copied into the reply.
        /// </summary>
        public async Task<Reply<EntrustResponse>> MarginSecuReturn(MarginSecuReturnRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>(request);
            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }
            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(MarginSecuReturnConst.UserInfo);// 用户信息
                request.FundAccount.AssignTo(MarginSecuReturnConst.FundAccount);// 资金账户
                request.Password.AssignTo(MarginSecuReturnConst.Password); // 资金密码
                request.MarketNo.AssignTo(MarginSecuReturnConst.MarketNo); // 市场代码
                request.StockAccount.AssignTo(MarginSecuReturnConst.StockAccount);//股东账户
                request.StockCode.AssignTo(MarginSecuReturnConst.StockCode); // 证券代码
                request.Qty.AssignTo(MarginSecuReturnConst.Qty);//还券数量
                request.IsAll.AssignTo(MarginSecuReturnConst.IsAll); // 是否全额（当为True时,压制金额同时会做压制）
                request.ReasonInfo.AssignTo(MarginSecuReturnConst.ReasonInfo);//原因

            }),
            new MarginSecuReturnFileConverter(), Constant.StockSystemCode, null, null,
              (BackRecord) =>
              {
                  MarginSecuReturnFileConverter converter = BackRecord.Converter as MarginSecuReturnFileConverter;

                  reply.Proto.Proto.SNo = converter.OutSerialNo; // 序号

              }, (errCode, errText) =>
              {
                  reply.Error(errCode, errText);
                  return false;
              });
            return reply;
        }
        /// <summary>
        /// Sends stock account, code, quantity, an ExposedSNo number, market and remark, with no
        /// seat or business flag; the reply's SNo is taken from OutSerialNo.
        /// </summary>
        public async Task<Reply<EntrustResponse>> MarginAssureCommit(MarginAssureCommitRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>(request);
            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }
            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(MarginAssureCommitConst.UserInfo);// 用户信息
                request.FundAccount.AssignTo(MarginAssureCommitConst.FundAccount);// 资金账户
                request.Password.AssignTo(MarginAssureCommitConst.Password); // 资金密码
                request.StockAccount.AssignTo(MarginAssureCommitConst.StockAccount);//股东账户
                request.StockCode.AssignTo(MarginAssureCommitConst.StockCode); // 标的证券代码
                request.Qty.AssignTo(MarginAssureCommitConst.Qty);// 数量
                request.ExposedSNo.AssignTo(MarginAssureCommitConst.ExposedSNo);// 序号
                request.MarketNo.AssignTo(MarginAssureCommitConst.MarketNo); // 市场
                request.Remark.AssignTo(MarginAssureCommitConst.Remark);//备注
            }),
            new MarginAssureCommitFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                MarginAssureCommitFileConverter converter = BackRecord.Converter as MarginAssureCommitFileConverter;

                reply.Proto.Proto.SNo = converter.OutSerialNo;
            }, (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Builds its input from PositionQryConst slot names but decodes with
        /// MarginPositionQryFileConverter; each record appends one Data entry to Body.Data.
        /// </summary>
        public async Task<Reply<PositionQryResponse>> QueryMarginPosition(PositionQryRequest request)
        {
            Reply<PositionQryResponse> reply = new Reply<PositionQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.FundAccount.AssignTo(PositionQryConst.FundAccount);// 资金账户
                request.UserInfo.AssignTo(PositionQryConst.UserInfo);// 用户信息
                request.MarketNo.AssignTo(PositionQryConst.MarketNo);// 市场代码
            }),
            new MarginPositionQryFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                MarginPositionQryFileConverter converter = BackRecord.Converter as MarginPositionQryFileConverter;
                reply.Proto.Proto.Body.Data.Add(converter.Data);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Queries margin orders. The input block carries the user info from the request.
        /// </summary>
        public async Task<Reply<MarginEntrustQryResponse>> QueryMarginEntrust(MarginEntrustQryRequest request)
        {
            // No other filter is sent, and null is the fifth argument, unlike the user-info-only
            // queries in the repo region, which pass the user-info slot name there.
            Reply<MarginEntrustQryResponse> reply = new Reply<MarginEntrustQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(MarginEntrustQryConst.UserInfo);// 用户信息
            }),
            new MarginEntrustQryFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                MarginEntrustQryFileConverter converter = BackRecord.Converter as MarginEntrustQryFileConverter;
                reply.Proto.Proto.Body.Data.Add(converter.Data);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Sends stock code and market in addition to user info; each record appends one Data
        /// entry.
        /// </summary>
        public async Task<Reply<MarginDealQryResponse>> QueryMarginDeal(MarginDealQryRequest request)
        {
            Reply<MarginDealQryResponse> reply = new Reply<MarginDealQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.UserInfo.AssignTo(MarginDealQryConst.UserInfo);// 用户信息
                request.StockCode.AssignTo(MarginDealQryConst.StockCode);// 证券代码
                request.MarketNo.AssignTo(MarginDealQryConst.MarketNo); ;//市场代码
            }),
            new MarginDealQryFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                MarginDealQryFileConverter converter = BackRecord.Converter as MarginDealQryFileConverter;
                reply.Proto.Proto.Body.Data.Add(converter.Data);
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        /// <summary>
        /// Writes balances directly onto reply.Proto rather than Proto.Proto; three are converted
        /// to double, while ShareBalance is copied as it is.
        /// </summary>
        public async Task<Reply<CreditAssetQryResponse>> QueryCreditAsset(CreditAssetQryRequest request)
        {
            Reply<CreditAssetQryResponse> reply = new Reply<CreditAssetQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.FundAccount.AssignTo(CreditAssetQryConst.FundAccount);// 资金账户
                request.UserInfo.AssignTo(CreditAssetQryConst.UserInfo);// 用户信息
            }),
            new CreditAssetQryFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                CreditAssetQryFileConverter converter = BackRecord.Converter as CreditAssetQryFileConverter;
                reply.Proto.FundBalance = Convert.ToDouble($"{converter.FundBalance}");
                reply.Proto.GoingOutBalance = Convert.ToDouble($"{converter.GoingOutBalance}");
                reply.Proto.GuaranteeBalance = Convert.ToDouble($"{converter.GuaranteeBalance}");
                reply.Proto.ShareBalance = converter.ShareBalance;
            },
            (errCode, errText) =>
            {
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }

        /// <summary>
        /// Completes with null; unlike QueryPurchaseQuota, which takes the same request type, no
        /// stock request is made.
        /// </summary>
        public async Task<Reply<PurchaseQuotaQryResponse>> QueryMarginPurchaseQuota(PurchaseQuotaQryRequest request) { return null; }
        /// <summary>
        /// Sends amount, currency, market, price, StkBiz, StkBizAction, stock account, code and
        /// user info, with no password; fourteen scalar fields are copied from the converter, all
        /// taken from the last record delivered.
        /// </summary>
        public async Task<Reply<MarginTargetStockInfoQryResponse>> QueryMarginTargetStockInfo(MarginTargetStockInfoQryRequest request)
        {
            Reply<MarginTargetStockInfoQryResponse> reply = new Reply<MarginTargetStockInfoQryResponse>(request);

            if (!Enable)
            {
                reply.Error(ErrorCode.Disable, ErrorText.Disable);
                return reply;
            }

            await RequestStock(BuildStockInputBlock(() =>
            {
                request.Amt.AssignTo(MarginTargetStockInfoQryConst.Amt);
                request.CuryNo.AssignTo(MarginTargetStockInfoQryConst.CuryNo);
                request.MarketNo.AssignTo(MarginTargetStockInfoQryConst.MarketNo);
                request.StdPrice.AssignTo(MarginTargetStockInfoQryConst.StdPrice);
                request.StkBiz.AssignTo(MarginTargetStockInfoQryConst.StkBiz);
                request.StkBizAction.AssignTo(MarginTargetStockInfoQryConst.StkBizAction);
                request.StockAccount.AssignTo(MarginTargetStockInfoQryConst.StockAccount);
                request.StockCode.AssignTo(MarginTargetStockInfoQryConst.StockCode);
                request.UserInfo.AssignTo(MarginTargetStockInfoQryConst.UserInfo);
            }),
            new MarginTargetStockInfoQryFileConverter(), Constant.StockSystemCode, null, null,
            (BackRecord) =>
            {
                MarginTargetStockInfoQryFileConverter converter = BackRecord.Converter as MarginTargetStockInfoQryFileConverter;
                // Each assignment overwrites the previous record's value, so no field can mix
                // values from different records unless a callback is cut short by an exception.
                reply.Proto.Proto.FrontSNo = converter.FrontSNo;
                reply.Proto.Proto.InsteadCode = converter.InsteadCode;
                reply.Proto.Proto.InsteadName = converter.InsteadName;
                reply.Proto.Proto.InsteadPrice = converter.InsteadPrice;
                reply.Proto.Proto.InsteadRate = converter.InsteadRate;
                reply.Proto.Proto.InsteadRatio = converter.InsteadRatio;
                reply.Proto.Proto.IsAssure = converter.IsAssure;
                reply.Proto.Proto.IsLimit = converter.IsLimit;
                reply.Proto.Proto.IsMortgage = converter.IsMortgage;
                reply.Proto.Proto.IsRights = converter.IsRights;
                reply.Proto.Proto.LendingFlag = converter.LendingFlag;
                reply.Proto.Proto.MaxQty = converter.MaxQty;
                reply.Proto.Proto.RateType = converter.RateType;
                reply.Proto.Proto.SerialNo = converter.SerialNo;
            },
            (errCode, errText) =>
            {
                // Same error path as every other method: the code and text go onto the reply, and
                // false is returned to RequestStock.
                reply.Error(errCode, errText);
                return false;
            });
            return reply;
        }
        #endregion
    }
}
#pragma warning restore
