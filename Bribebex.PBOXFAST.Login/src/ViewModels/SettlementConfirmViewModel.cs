/*
 * Shows a settlement statement when the view opens and lets the user confirm it. OnOpened queries
 * the statement for FutuUser.LastDate in the background and puts either the text or the error
 * message into Content. OKCommand sends the confirmation. On success it records the confirmed date
 * for Futu accounts and closes the view, and on failure it shows the error in a dialog instead.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using System;
using Bribebex.PBOXFAST.Login.Models;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    [Export("SettlementConfirmViewModel", typeof(IPlugin))]
    public class SettlementConfirmViewModel : Bribebex.PTrade.Core.Plugin
    {
        #region UI Binding

        public string Content
        {
            get { return GetValue(() => Content); }
            set { SetValue(() => Content, value); }
        }

        #endregion

        #region Commands

        public ICommand OKCommand
        {
            // Each time the getter is read, it builds a new AsyncCommand.
            get
            {
                return new AsyncCommand(async () =>
                {
                    var req = new FutuSettlementConfirmRequest(FutuUser);
                    var ret = await FutuUser.Api.ConfirmSettlement(req);
                    if (ret.HasError)
                    {
                        MessageBox.Error(ret.ErrorInfo);
                    }
                    else
                    {
                        #region 富途确认记录修改
                        if (FutuUser.Api.ApiType == ApiType.Futu)
                        {
                            var glo = (Global)IoC.Get<IGlobal>();
                            // The key includes the fund account, so each account keeps its own
                            // last-confirmed date.
                            string key = $"SettlementConfirm{FutuUser.FundAccount}";
                            glo.UserConfig.SetItem(key, FutuUser.LastDate);
                        }
                        #endregion

                        // The view closes only after a confirmation with no error, so a failed
                        // confirmation leaves it open.
                        TryClose();
                    }
                });
            }
        }

        #endregion

        public override void OnOpened()
        {
            // Content is set from a background thread.
            Task.Run(async () =>
            {
                try
                {
                    var req = new FutuQrySettlementRequest(FutuUser);
                    req.InitDate = FutuUser.LastDate;

                    var ret = await FutuUser.Api.QuerySettlement(req);
                    if (ret.HasError)
                    {
                        this.Content = ret.ErrorInfo;
                    }
                    else
                    {
                        this.Content = ret.Response.Content;
                    }
                }
                catch (Exception ex)
                {
                    // When an exception occurs it is only logged and Content keeps its previous
                    // value, unlike a returned error, which is shown in Content.
                    UcfContext.LogException(ex);
                }

            });
        }
    }
}
