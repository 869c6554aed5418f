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
    /// OTC委托面板
    /// </summary>
    public partial class OTCEntrustPanelViewModel : Plugin, IEntrustPanel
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

        private void SwitchCodeOTCCodeChanged(OTCCodeInputMessage e)
        {
            if (e.EntrustMode == EntrustMode.FundsConvert)
            {
                // In FundsConvert mode the message carries a switch code, so only the switch side
                // is updated and EntrustMode is left untouched.
                rR0UJbkhhp(e.SwitchCode);
                return;
            }
            khbUl91ldL(e.Code);
            EntrustMode = e.EntrustMode;
        }

        private void RefreshShare()
        {
            // The share reload runs only when the guard returns true.
            if (WiDU4e7wuj())
            {
                IS2UQ2HBFW();
            }
        }

        private void OnEntrustModeChanged()
        {
            // TransCodes is rebuilt before the message is sent, so listeners that read the panel
            // see the list for the new mode.
            UpdateTransCodes();

            // GroupId and Source let receivers pick out messages from panels in their own group
            // and ignore their own.
            base.EventAggregator.GetEvent<PubSubEvent<OTCEntrustModeChangedMessage>>()
                        .Publish(new OTCEntrustModeChangedMessage
                        {
                            EntrustMode = EntrustMode,
                            GroupId = GroupId,
                            Source = this
                        });
        }

        private async Task<Reply<OfEcontractQryResponse>> OfEcontractQry(string prodtaNo, string prodCode, char prodType)
        {
            // The prodType argument is not forwarded; this overload always queries with
            // OTCOperType.GPS.
            return await OfEcontractQry(prodtaNo, prodCode, OTCOperType.GPS);
        }


        /// <summary>
        /// 产品代码/份额变更时刷新数据
        /// </summary>
        /// <param name="e"></param>
        private void OTCShareRefresh(OTCShareRefreshMessage e)
        {
            RefreshShare();
        }

        private void ProdCodeChanged()
        {
            bool lockTaken = false;
            try
            {
                // Skips the reload when the typed code already matches the loaded product; with no
                // product loaded yet, OTCCode?.ProdCode is null and any non-null code triggers a
                // load.
                if (ProdCode == OTCCode?.ProdCode)
                {
                    return;
                }
                // The early return above runs before the lock is taken, so lockTaken stays false
                // and finally skips Monitor.Exit; Exit is only called when Enter actually
                // succeeded.
                System.Threading.Monitor.Enter(OTCCodeLocker, ref lockTaken);
                // Blocks the calling thread until the product reload finishes while OTCCodeLocker
                // is held, so a second code change waits here instead of overlapping the first; a
                // failure inside the task surfaces from Wait and is logged by the catch below.
                WDVU90gIyv().Wait();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(OTCCodeLocker);
                }
            }
        }

        private void SwitchProdCodeChanged()
        {
            bool lockTaken = false;
            try
            {
                // Same guard as for the main code: no reload when SwitchProdCode already equals
                // the loaded switch product's code, and SwitchOTCCode being null forces a load.
                if (SwitchProdCode == SwitchOTCCode?.ProdCode)
                {
                    return;
                }
                // Shares OTCCodeLocker with ProdCodeChanged, so loading the main product and
                // loading the switch product never run at the same time.
                System.Threading.Monitor.Enter(OTCCodeLocker, ref lockTaken);
                Kf3Up5w7aM().Wait();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(OTCCodeLocker);
                }
            }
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

        private void UpdateTransCodes()
        {
            if (EntrustMode == EntrustMode.FundsConvert)
            {
                // Builds the choices for an ordinary transfer: each relation row's appsheet serial
                // becomes the product code and its broker account becomes the TA number.
                var transCodes = GtZA87KwN6.Select(c => new OTCCode() { ProdCode = c.EXTERN_OF_APPSHEETSERIAL, ProdtaNo = c.EXTERN_BROKER_ACCOUNT });
                TransCodes = new ObservableCollection<OTCCode>(transCodes);
            }
            else if (EntrustMode == EntrustMode.FundsSuperConvert)
            {
                // Leaves out the product currently chosen as the switch target, so it cannot also
                // appear as a transfer destination.
                var transCodes = XGWAnxQ7dv.Where(c => c.EXTERN_OF_APPSHEETSERIAL != SwitchProdCode).Select(c => new OTCCode() { ProdCode = c.EXTERN_OF_APPSHEETSERIAL, ProdtaNo = c.EXTERN_BROKER_ACCOUNT });
                TransCodes = new ObservableCollection<OTCCode>(transCodes);
            }
            else if (EntrustMode == EntrustMode.FundsSuperConvertAll)
            {
                // In the "all" mode the choices come from the ACTUAL_APORDER and ACTUAL_BROKERID
                // fields rather than the extern fields, while the same switch-code exclusion is
                // kept.
                var transCodes = XGWAnxQ7dv.Where(c => c.EXTERN_OF_APPSHEETSERIAL != SwitchProdCode).Select(c => new OTCCode() { ProdCode = c.ACTUAL_APORDER, ProdtaNo = c.ACTUAL_BROKERID });
                TransCodes = new ObservableCollection<OTCCode>(transCodes);
            }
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

        private bool SecumShareQryRespFilter(SecumShareQryResponse i)
        {
            // Matches the TA number of the loaded product against the current ProdCode property;
            // OTCCode must be non-null when this filter runs.
            return i.ProdtaNo == OTCCode.ProdtaNo && i.ProdCode == ProdCode;
        }
    }
}
