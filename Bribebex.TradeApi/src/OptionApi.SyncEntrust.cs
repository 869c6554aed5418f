/*
 * Sends option orders and cancellations to a remote trade service through the class's Request
 * method, packing each call's fields positionally into a packer. Entrust and Withdraw each first
 * resolve a shareholder account with GetStockAccount, then declare field names and types, then add
 * values in the same order, and return the first response. GetStockAccount uses the account
 * already on the request, or else queries the account list and picks the main account for the
 * request's exchange, falling back to any main account.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权api
    /// </summary>
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// 期权下单
        /// </summary>
        /// <param name="request">期权下单请求</param>
        /// <returns>下单反馈</returns>
        public OptionEntrustResponse Entrust(OptionEntrustRequest request)
        {
            // The account is resolved before building the request so the packing lambda can use it
            // as a plain value; this may itself issue a query request when the request carries no
            // account.
            var stockAccount = this.GetStockAccount(request);
            var responses = this.Request(
                new Request(
                    "526",
                    packer =>
                    {
                        // Each AddField declares one column, and the AddValue calls below fill
                        // them strictly by position. Adding, removing or reordering a field
                        // without doing the same to its value shifts every later value into the
                        // wrong column. There are 21 fields here and 21 values below.
                        packer.AddField("1208", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("8012", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("8014", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("258", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("2375", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("1789", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("1973", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("6011", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("2101", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("1814", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("1087", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("1080", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("1186", T2PackerFieldType.Double, 16000000, 4);
                        packer.AddField("394", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("1086", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("1110", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("1328", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("4260", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("11730", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("4280", T2PackerFieldType.String, 16000000, 4);
                        // BranchNo is packed twice, once for the first declared field and again
                        // for the fourth. Both lines are needed to keep the value count equal to
                        // the field count.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // A fixed character literal sent for the eighth field, the same one
                        // Withdraw sends in the same position.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.EntrustAmount);
                        packer.AddValue(request.EntrustPrice);
                        packer.AddValue(request.EntrustBS);
                        packer.AddValue(request.EntrustOC);
                        packer.AddValue(request.CoveredFlag);
                        packer.AddValue(request.EntrustProp);
                        packer.AddValue(request.QuoteNo);
                        // The resolved account goes into the twentieth column. It can be null if
                        // GetStockAccount found no main account.
                        packer.AddValue(stockAccount);
                        packer.AddValue(request.CreateTime);
                    }));
            // Only the first response is kept and any further ones are ignored. First throws if
            // the sequence is empty, so a call that yields no responses surfaces as an exception
            // rather than a null.
            var result = responses.First();
            return result;
        }

        /// <summary>
        /// 期权撤单
        /// </summary>
        /// <param name="request">期权撤单请求</param>
        /// <returns>撤单反馈</returns>
        public OptionWithdrawResponse Withdraw(OptionWithdrawRequest request)
        {
            // Resolution works the same way as in Entrust, so a cancel without an account also
            // triggers the account query.
            var stockAccount = this.GetStockAccount(request);
            var response = this.Request(new Request(
                                  "522",
                                  packer =>
                                  {
                                      // The first ten fields and their values match Entrust's
                                      // prefix. After them come the order number, exchange type
                                      // and account, giving 13 fields and 13 values.
                                      packer.AddField("1208", T2PackerFieldType.Int, 16000000, 4);
                                      packer.AddField("8012", T2PackerFieldType.Char, 16000000, 4);
                                      packer.AddField("8014", T2PackerFieldType.String, 16000000, 4);
                                      packer.AddField("258", T2PackerFieldType.Int, 16000000, 4);
                                      packer.AddField("2375", T2PackerFieldType.String, 16000000, 4);
                                      packer.AddField("1789", T2PackerFieldType.String, 16000000, 4);
                                      packer.AddField("1973", T2PackerFieldType.String, 16000000, 4);
                                      packer.AddField("6011", T2PackerFieldType.Char, 16000000, 4);
                                      packer.AddField("2101", T2PackerFieldType.String, 16000000, 4);
                                      packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                                      packer.AddField("1811", T2PackerFieldType.String, 16000000, 4);
                                      packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                                      packer.AddField("11730", T2PackerFieldType.String, 16000000, 4);
                                      packer.AddValue(request.BranchNo);
                                      packer.AddValue(request.OpEntrustWay);
                                      packer.AddValue(request.OpStation);
                                      packer.AddValue(request.BranchNo);
                                      packer.AddValue(request.ClientId);
                                      packer.AddValue(request.FundAccount);
                                      packer.AddValue(request.Password);
                                      packer.AddValue('2');
                                      packer.AddValue(request.UserToken);
                                      packer.AddValue(request.AssetProp);
                                      // The order number sits between AssetProp and ExchangeType.
                                      // This order must match the field declarations above.
                                      packer.AddValue(request.EntrustNo);
                                      packer.AddValue(request.ExchangeType);
                                      packer.AddValue(stockAccount);
                                  })).First();
            // The result is the first response, taken with First, so an empty result throws just
            // as in Entrust.
            return response;
        }

        /// <summary>
        /// 获取股东账户
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        private string GetStockAccount(OptionRequest request)
        {
            // An account supplied on the request wins outright. The query below runs only when it
            // is null, empty or whitespace.
            var stockAccount = request.Gddm;
            if (string.IsNullOrWhiteSpace(stockAccount))
            {
                var exchangeType = request.ExchangeType;
                // The query is filtered by market using the request's exchange type and carries
                // the request's credentials.
                var responses = this.Request(
                    new StockAccountQryRequest
                    {
                        BranchNo = request.BranchNo,
                        ClientId = request.ClientId,
                        FundAccount = request.FundAccount,
                        Password = request.Password,
                        Market = request.ExchangeType
                    });
                var qryResponse = this.GetQryResponse(responses);
                // The preferred pick is the first entry whose exchange type equals the request's
                // and whose MainFlag is '1'. For example, with entries (exchange A, flag '0') and
                // (exchange B, flag '1') and a request for A, this yields null.
                var account =
                    qryResponse.Where(i => i.ExchangeType == exchangeType)
                        .FirstOrDefault(s => s.MainFlag == '1');
                // Fallback path. In the example above it takes exchange B's entry, because that
                // entry has MainFlag '1' even though its exchange differs.
                if (account == null)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    account = qryResponse.FirstOrDefault(s => s.MainFlag == '1');
                    // The log is written whenever the exchange-matched lookup fails, even if the
                    // fallback finds an account. The logged object holds identifiers and the
                    // exchange type but not the password.
                    DebugLog.WriteLog(
                        nameof(OptionApi)
                        + $": the account is null [{JsonConvert.SerializeObject(new { request.BranchNo, request.ClientId, request.FundAccount, request.ExchangeType }, Newtonsoft.Json.Formatting.Indented)}]",
                        XmlNodeType.Element,
                        0,
                        ErrLevel.三级关键);
                    // If no entry has MainFlag '1' at all, the null-conditional yields null, and
                    // callers pack that null as the account.
                    stockAccount = account?.ShareHolderCode;
                }
                else
                {
                    stockAccount = account.ShareHolderCode;
                }
            }
            // The result is the request's own value, the queried main account's code, or null.
            return stockAccount;
        }
    }
}
