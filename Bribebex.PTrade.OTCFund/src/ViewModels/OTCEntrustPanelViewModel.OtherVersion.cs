using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// Members of another version of the OTC order panel (requests with Caller/CUST_NO fields,
    /// SecuAccount, ClauseService, UIResource): their jobs stand in the built pieces (.6/.7 requests,
    /// CheckShowRiskTips). Left out.
    /// </summary>
    public partial class OTCEntrustPanelViewModel
    {
        private bool ShowRiskNotice(int corpRiskLevel, int prodriskLevel)
        {
            try
            {
                // Both levels are looked up in dictionary 41003; a null name falls back to the
                // default text below instead of leaving the field empty.
                var corpRiskLevelName = SystemDictionaryHelper.GetDictionaryItemName(41003, corpRiskLevel);
                var prodRiskLevelName = SystemDictionaryHelper.GetDictionaryItemName(41003, prodriskLevel);
                var vm = new RiskNoticeViewModel()
                {
                    Caption = UIResource.Text_RiskNoticeCaption,
                    IsAppropriate = true,
                    CorpRiskLevel = corpRiskLevelName ?? UIResource.Text_Default,
                    ProdriskLevel = prodRiskLevelName ?? UIResource.Text_Default,
                };
                // Only an explicit confirmation counts: true returns true, while false or null
                // (dialog closed) returns false.
                var dialogResult = WindowManager.ShowDialog(vm);
                return dialogResult == true;
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the notice is reported and counted as not
                // confirmed, so the caller never goes on without a confirmation.
                Bribebex.WPF.Core.MessageBox.Error(string.Format(UIResource.Text_QueryRiskProduceEvaluationFailed, ex.Message), UIResource.Text_Prompt);
                return false;
            }
        }


        private async Task<bool> CheckProductCaluse()
        {
            var service = new ClauseService
            {
                FundSecuUrl = FundSecuUrl,
                PromoteSecuUrl = PromoteSecuUrl
            };
            var result = await
                service.Send(new OfEcontractQryRequest
                            {
                                Caller = Component.TradeStation.CallerName,
                                ACCOUNT_NO = SecuAccount.AccountId,
                                CUST_NO = SecuAccount.CustomerId,
                                PROD_TA_NO = OTCCode.ProdtaNo,
                                PROD_CODE = OTCCode.ProdCode,
                                PROD_TYPE = OTCCode.Category
                            },
                            SecuUser.Permission.MachineCode,
                            SecuUser.Permission.InternetIP);

            if (result.HasError)
            {
                // A failed query is shown to the user and treated as not signed, so the order does
                // not go ahead.
                Bribebex.WPF.Core.MessageBox.Error(result.ErrorInfo, UIResource.Text_Prompt);
                return false;
            }

            Logger.Info(MessageFormater("产品合同协议", result.Response),
                  GetType().FullName);

            // Opens the signing dialog only when at least one returned clause has SignFlag '0'; a
            // null or fully signed list passes the check.
            if (result.Response.List != null && result.Response.List.Any(o => o.SignFlag == '0'))
            {
                // The signing flow runs through Task.Run and its result decides whether the order
                // may continue; false from Sign stops the check.
                return await Task.Run(() => new AdditionalClauseViewModel().Sign(result.Response.List));
            }

            return true;
        }
        /// <summary>
        /// 产品风险评估
        /// </summary>
        /// <param name="prodtaNo"></param>
        /// <param name="prodCode"></param>
        /// <returns></returns>
        private async Task<bool> RiskReportSignCheck(string prodtaNo, string prodCode)
        {
            var service = new ClauseService
            {
                FundSecuUrl = FundSecuUrl,
                PromoteSecuUrl = PromoteSecuUrl
            };
            // REPORT_FLAG = 1 asks the service about risk-report signing for the given product.
            var result = await service.Send(new OfEcontractSignRequest
                                            {
                                                Caller = Component.TradeStation.CallerName,
                                                CUST_NO = SecuAccount.CustomerId,
                                                PROD_TA_NO = prodtaNo,
                                                PROD_CODE = prodCode,
                                                REPORT_FLAG = 1,
                                            },
                                            SecuUser.Permission.MachineCode,
                                            SecuUser.Permission.InternetIP);
            if (result.HasError)
            {
                // A failed query blocks the order, the same as refusing to sign.
                Bribebex.WPF.Core.MessageBox.Error(result.ErrorInfo, UIResource.Text_Prompt);
                return false;
            }
            Logger.Info(MessageFormater("客户是否需要进行产品风险评估", result.Response),
                 GetType().FullName);
            // Only '1' asks for the risk report to be signed; any other flag value lets the order
            // continue.
            if (result.Response.SIGN_FLAG == '1') //本交易日需要签署
            {
                return await Task.Run(() => new ProductRiskReportEvaluationViewModel()
                                            {
                                                ProdTaNo = prodtaNo,
                                                ProdCode = prodCode
                                            }.Sign());
            }
            return true;


        }

        private async Task<Reply<OfEcontractQryResponse>> OfEcontractQry(string prodtaNo, string prodCode, char prodType)
        {
            // The prodType argument is not forwarded; this overload always queries with
            // OTCOperType.GPS.
            return await OfEcontractQry(prodtaNo, prodCode, OTCOperType.GPS);
        }


        /// <summary>
        /// 基金赎回 3
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<SecumEntrustResponse>> Redeem(string prodtaNo, string prodCode, double amount)
        {
            var request = new SecumEntrustRequest
            {
                Caller = Component.TradeStation.CallerName,
                CurrencyType = (char)Bribebex.PTrade.Core.Enum.CurrencyType.人民币,
                CapitalAccountType = SecuAccount.CapitalAccountType,
                CapitalAccount = SecuAccount.CapitalAccount,
                CustomerId = SecuUser.UserContext.CorpInfo.CustomerId,
                EntrustAmount = (decimal)amount,
                EntrustBalance = 0,
                AutoTrade = (int)Bribebex.TradeApi.AutoTrade.Disable,
                AutoTradeFlag = (int)Bribebex.TradeApi.AutoTradeFlag.Disable,
                AutoRedeemFlag = (int)Bribebex.TradeApi.AutoRedeemFlag.Disable,
                EntrustBsType = (char)Bribebex.PTrade.Core.Enum.BsFlag.卖出,
                EntrustMethod = 'P',//默认是全部份额，
                EntrustPriceType = 'L',
                EntrustProp = "3",
                ProdCode = prodCode,
                ProdtaNo = prodtaNo,
                TrustPlanCode = string.Empty
            };
            return await SecuUser.TradeData.SecumEntrust(request);
        }
        /// <summary>
        /// 基金转托管 5
        /// </summary>
        /// <param name="prodtaNo"></param> 
        /// <param name="prodCode"></param> 
        /// <param name="switchProdCode"></param> 
        /// <param name="transAmount"></param>
        /// <returns></returns>
        private async Task<Reply<SecumEntrustResponse>> Transfer(string prodtaNo, string prodCode, string switchProdCode, int transAmount)
        {
            var request = new SecumEntrustRequest
            {
                Caller = Component.TradeStation.CallerName,
                CurrencyType = (char)Bribebex.PTrade.Core.Enum.CurrencyType.人民币,
                CapitalAccountType = SecuAccount.CapitalAccountType,
                CapitalAccount = SecuAccount.CapitalAccount,
                CustomerId = SecuUser.UserContext.CorpInfo.CustomerId,
                EntrustAmount = transAmount,
                EntrustBalance = 0,
                AutoTrade = (int)Bribebex.TradeApi.AutoTrade.Disable,
                AutoTradeFlag = (int)Bribebex.TradeApi.AutoTradeFlag.Disable,
                AutoRedeemFlag = (int)Bribebex.TradeApi.AutoRedeemFlag.Disable,
                EntrustBsType = (char)Bribebex.PTrade.Core.Enum.BsFlag.转托管,
                EntrustMethod = 'P',//默认是全部份额，
                EntrustPriceType = 'L',
                EntrustProp = "5",
                ProdCode = prodCode,
                ProdtaNo = prodtaNo,
                TrustPlanCode = string.Empty,
                ExternBrokerAccount = SecuUser.UserContext.BrokerInfo.First().BrokerAccount.Trim(),
                ExternOfAppsheetserial = switchProdCode,
            };
            return await SecuUser.TradeData.SecumEntrust(request);
        }

        /// <summary>
        /// 基金超级转托管查询
        /// </summary>
        /// <param name="prodtaNo"></param>
        /// <param name="prodCode"></param>
        /// <param name="switchProdtaNo"></param>
        /// <param name="switchProdCode"></param>
        /// <returns></returns>
        private async Task<Reply<ExtProdSuperTransRelaQryResponse>> SuperTransferQuery(string prodtaNo, string prodCode, string switchProdtaNo, string switchProdCode)
        {
            return await SecuUser.TradeData.ExtProdSuperTransRelaQuery(new ExtProdSuperTransRelaQryRequest
            {
                Caller = Component.TradeStation.CallerName,
                CUST_NO = SecuAccount.CustomerId,
                ACCOUNT_NO = SecuAccount.AccountId,
                PROD_TA_NO = prodtaNo,
                PROD_CODE = prodCode,
                EXTERN_BROKER_ACCOUNT = switchProdtaNo,
                EXTERN_OF_APPSHEETSERIAL = switchProdCode
            });
        }

        /// <summary>
        /// 基金超级转托管
        /// </summary>
        /// <param name="prodtaNo"></param>
        /// <param name="prodCode"></param>
        /// <param name="switchProdtaNo"></param>
        /// <param name="switchProdCode"></param>
        /// <param name="entrustAmount"></param>
        /// <returns></returns>
        private async Task<Reply<SecumEntrustResponse>> SuperTransfer(string prodtaNo, string prodCode, string switchProdtaNo, string switchProdCode, int entrustAmount)
        {
            var request = new SecumEntrustRequest
            {
                Caller = Component.TradeStation.CallerName,
                CurrencyType = (char)Bribebex.PTrade.Core.Enum.CurrencyType.人民币,
                CapitalAccountType = SecuAccount.CapitalAccountType,
                CapitalAccount = SecuAccount.CapitalAccount,
                CustomerId = SecuUser.UserContext.CorpInfo.CustomerId,
                EntrustAmount = entrustAmount,
                EntrustBalance = 0,
                AutoTrade = (int)Bribebex.TradeApi.AutoTrade.Disable,
                AutoTradeFlag = (int)Bribebex.TradeApi.AutoTradeFlag.Disable,
                AutoRedeemFlag = (int)Bribebex.TradeApi.AutoRedeemFlag.Disable,
                EntrustBsType = (char)Bribebex.PTrade.Core.Enum.BsFlag.转托管,
                EntrustMethod = 'P', //默认是全部份额，
                EntrustPriceType = 'L',
                EntrustProp = "B",
                ProdCode = prodCode,
                ProdtaNo = prodtaNo,
                ExternScheduleentrustserial = 1,
                ExternExpactvol = entrustAmount,
                ExternBrokerAccount = switchProdtaNo,
                ExternOfAppsheetserial = switchProdCode
            };
            return await SecuUser.TradeData.SecumEntrust(request);
        }

        /// <summary>
        /// 产品代码转托管查询
        /// </summary>
        /// <param name="prodCode"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private async Task<Reply<ExtProdTransRelaQryResponse>> ExtProdTransRelaQuery(string prodCode, string type)
        {
            return await SecuUser.TradeData.ExtProdTransRelaQuery(new ExtProdTransRelaQryRequest
            {
                Caller = Component.TradeStation.CallerName,
                CUST_NO = SecuAccount.CustomerId,
                ACCOUNT_NO = SecuAccount.AccountId,
                PROD_CODE = prodCode,
                PROD_SETOF = type
            });
        }

        private async Task<Reply<SecumProCodeQryResponse>> SecumProCodeQry(string prodtaNo, string prodCode)
        {
            return await SecuUser.TradeData.SecumProCodeQry(new SecumProCodeQryRequest
            {
                Caller = Component.TradeStation.CallerName,
                CUST_NO = SecuAccount.CustomerId,
                ACCOUNT_NO = SecuAccount.AccountId,
                PROD_TA_NO = prodtaNo,
                PROD_CODE = prodCode,
            });
        }
        private async Task<Reply<SecumShareQryResponse>> SecumShareQry(string prodtaNo, string prodCode)
        {
            var result = await SecuUser.TradeData.SecumShareQry(new SecumShareQryRequest
            {
                Caller = Component.TradeStation.CallerName,
                CapitalAccount = SecuAccount.CapitalAccount,
                PROD_TA_NO = prodtaNo,
                PROD_CODE = prodCode,
            });
            return result;
        }
        private async Task<Reply<ClientAllQryResponse>> ClientAllQry()
        {
            var result = await SecuUser.TradeData.ClientAllQry(new ClientAllQryRequest
            {
                Caller = Component.TradeStation.CallerName,
                CUST_NO = SecuAccount.CustomerId,
                ACCOUNT_NO = SecuAccount.AccountId,
            });
            return result;
        }

        private async Task<Reply<ExtProdEligInfoGetResponse>> ProdEligibilityQry(string prodtaNo, string prodCode)
        {
            var result = await SecuUser.TradeData.ProdEligibilityQry(new ExtProdEligInfoGetRequest
            {
                Caller = Component.TradeStation.CallerName,
                PROD_TA_NO = prodtaNo,
                PROD_CODE = prodCode,
            });
            return result;
        }
        private async Task RefreshCapitalInfo()
        {
            if (EnableCapitalRefresh)
            {
                EnableCapitalRefresh = false;
                var result = await SecuUser.TradeData.QueryCapitalInfo();
                if (result.HasError)
                {
                    Bribebex.WPF.Core.MessageBox.Error(result.ErrorInfo, UIResource.Text_Prompt);
                }
                EnableCapitalRefresh = true;
            }
        }

        #region 场外基金转换
        /// <summary>
        /// 场外基金转换
        /// </summary>
        private async Task<Reply<SecumEntrustResponse>> SecumTransfer(string prodtaNo, string prodCode, string switchProdCode, int transAmount)
        {
            // Conversion passes the share amount as an int, so any fractional part is dropped by
            // the caller before it gets here.
            var request = new SecumTransferRequest(SecuUser);

            request.ProdtaNo = prodtaNo;

            request.ProdCode = prodCode;

            request.SwitchProdCode = switchProdCode;

            request.Amount = transAmount;

            var response = await Service.Api.SecumTransfer(request);
            return response;
        }
        #endregion

        #region 场外基金转换-收益分配方式变更
        /// <summary>
        /// 场外基金转换-收益分配方式变更
        /// </summary>
        private async Task<Reply<SecumEntrustResponse>> SecumTransferShareBonus(string prodtaNo, string prodCode, string switchProdCode)
        {
            // Uses the same transfer request as a conversion but leaves Amount unset, so the back
            // end receives the request type's default amount.
            var request = new SecumTransferRequest(SecuUser);


            request.ProdtaNo = prodtaNo;

            request.ProdCode = prodCode;

            request.SwitchProdCode = switchProdCode;

            var response = await Service.Api.SecumTransfer(request);
            return response;
        }
        #endregion

    

        // The third branch of UpdateTransCodes (OTCEntrustPanelViewModel.ProdCodeChange.cs), whose fields (ACTUAL_APORDER, ACTUAL_BROKERID) the
        // relation response of this version does not hold:
        private void UpdateTransCodesAll()
        {
            if (false) { } // lets the moved branch below parse; it never runs on its own
            else if (EntrustMode == EntrustMode.FundsSuperConvertAll)
            {
                // In the "all" mode the choices come from the ACTUAL_APORDER and ACTUAL_BROKERID
                // fields rather than the extern fields, while the same switch-code exclusion is
                // kept.
                var transCodes = currSupRelaInfos.Where(c => c.EXTERN_OF_APPSHEETSERIAL != SwitchProdCode).Select(c => new OTCCode() { ProdCode = c.ACTUAL_APORDER, ProdtaNo = c.ACTUAL_BROKERID });
                TransCodes = new ObservableCollection<OTCCode>(transCodes);
            }
        }
    }
}
