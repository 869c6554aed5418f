/*
 * Query helpers for the limit-up entrust panel: a shortcut handler, plus async wrappers that build
 * trade requests and await replies. The shortcut handler either re-queries the enabled amount or
 * moves focus onward. Stock info and max-buy requests are built for the credit user. Enable-buy
 * and agreement requests go to the securities user. The two agreement queries share the same
 * account exchange type and agreement type, and the second one adds a model number. Every wrapper
 * returns the backend reply as received, without checking it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
        #region 快捷键
        /// <summary>
        /// Does nothing unless the buy or sell panel has focus. On the amount field it re-queries
        /// the enabled amount instead of moving focus.
        /// </summary>
        private async void MoveFocusUp(IShortcut shortcut)
        {
            if (FocusedPanel == FocusedPanel.BuyPanel)
            {
                if (FocusedElement == FocusedElement.EntrustAmountBuy)
                {
                    // '1' identifies the buy side here and '2' the sell side below, matching the
                    // EntrustBs value '1' used in the enable-buy request.
                    await RequeryEnableAmount('1');
                }
                else
                {
                    // On any other buy-panel field, focus advances from the element that raised
                    // the shortcut.
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
            }
            else if (FocusedPanel == FocusedPanel.SellPanel)
            {
                if (FocusedElement == FocusedElement.EntrustAmountSell)
                {
                    await RequeryEnableAmount('2');
                }
                else
                {
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
            }
        }


        #endregion

        #region 快速一键委托

        /// <summary>
        /// UseCredit picks both the user and the request shape. The credit path adds asset property
        /// and cash group '1'. The ordinary path sends only exchange, code, entrust property and
        /// menu source, so entrustBS is ignored there.
        /// </summary>
        private async Task<Reply<InputConfirmResponse>> GetStockInfo(string entrustProp, string stockCode, char entrustBS, string exchangeType)
        {
            if (UseCredit)
            {
                var request = new SecuCodeEnterRequest(CreUser)
                {
                    EntrustProp = entrustProp,
                    AssetProp = CreUser.AssetProp,
                    StockCode = stockCode,
                    EntrustBs = entrustBS,
                    ExchangeType = exchangeType,
                    CashGroupProp = '1',
                    PtEntrustSrc = TradeMenuId,
                };
                // Routed through CompanyService for the credit user, so the company resolved for
                // that user handles the lookup.
                return await CompanyService.Instance.GetCompany(CreUser).GetMarglorneVexInfo(request);
            }
            else
            {
                var request = new InputConfirmRequest(SecuUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustProp = entrustProp,
                    PtEntrustSrc = TradeMenuId
                };
                return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
            }
        }

        /// <summary>
        /// 可买数量
        /// </summary>
        /// <returns></returns>


        private async Task<Reply<EnableBuyQryResponse>> GetEnableBuyQuery(string stockCode, string exchangeType, double price, string entrustProp)
        {
            // The side is fixed to buy ('1') whatever the caller wants. This query is always made
            // for the securities user, even when credit trading is on.
            var request = new EnableBuyQryRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = '1',
                PtEntrustSrc = TradeMenuId
            };
            return await CompanyService.Instance.GetCompany(SecuUser).GetEnableBuyQuery(request);
        }

        /// <summary>
        /// 获取最大可买数量
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<EnableBuyQryResponse>> GetSecuMaxBuyQry(string exchangeType, string stockCode, double price, char entrustBS, string entrustProp, char entrustType)
        {
            // Built for the credit user and sent straight through its API rather than through
            // CompanyService, unlike the other enable-amount query.
            var request = new SecuMaxBuyQryRequest(CreUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustPrice = price,
                EntrustBs = entrustBS,
                EntrustProp = entrustProp,
                AssetProp = CreUser.AssetProp,
                 EntrustType = entrustType,
                 CashGroupProp = '1',
            };
            return await CreUser.Api.QuerySecuMaxBuy(request);
        }
        #endregion
        /// <summary>
        /// 校验当前交易标的是否需要签署协议
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <returns></returns>
        private async Task<Reply<ExteilgOfAgreementModelQryResponse>> QryExteilgOfAgreementModel(string exchangeType,string stockCode)
        {
            // The account exchange type is the exchange type with a leading "0", for example "1"
            // becomes "01". The agreement type is fixed at "RZ20".
            var request = new ExteilgOfAgreementModelQryRequest(SecuUser)
            {
                AcctExchType = string.Format($"0{exchangeType}"),
                StockCode = stockCode,
                OfAgreeType = $"RZ20",
            };
            return await SecuUser.Api.QryExteilgOfAgreementModel(request);
        }

        /// <summary>
        /// 查询当前需要签署的协议模式
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <returns></returns>
        private async Task<Reply<ExteilgOfAgreementQryResponse>> QryExteilgOfAgreement(string exchangeType, string stockCode, string agreeModelNo)
        {
            // Uses the same "0"-prefixed exchange type and "RZ20" agreement type as the model
            // query. The caller's model number narrows which agreement is returned.
            var request = new ExteilgOfAgreementQryRequest(SecuUser)
            {
                AcctExchType = string.Format($"0{exchangeType}"),
                StockCode = stockCode,
                OfAgreeType = $"RZ20",
                AgreeModelNo = agreeModelNo
            };
            return await SecuUser.Api.QryExteilgOfAgreement(request);
        }
    }
}
