/*
 * Keeps a list of account entries built from the multi-account service's users, with the first
 * entry as the current selection, for query view models to derive from. Opening the view builds
 * the list and subscribes to the service's account-change and auto-login events, and closing
 * unsubscribes from both, so OnOpened and OnClosed must be paired or the handler stays attached.
 * On either event the list is rebuilt and the view refreshed. Query token data arrives through
 * HandleQueryData, which does nothing here and is left for subclasses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class MulAccountQueryBase : QueryPlugin
    {
        protected QueryTokenHelper queryTokenHelper;

        public List<MulAccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        public virtual MulAccountInfo CurrAccountInfo
        {
            get { return GetValue(() => CurrAccountInfo); }
            set { SetValue(() => CurrAccountInfo, value); }
        }

        public MulAccountQueryBase()
            : base()
        {
            // Starts non-null so code reading it before OnOpened sees an empty list rather than
            // null.
            AccountInfos = new List<MulAccountInfo>();
            queryTokenHelper = new QueryTokenHelper();
            queryTokenHelper.QueryData += HandleQueryData;
        }

        public override void OnOpened()
        {
            base.OnOpened();
            InitAccountInfo();
            MultiAccountService.Instance.OnMultiAccountChange += OnMultiAccountChangeHandel;
            MultiAccountService.Instance.OnAutoLogined += OnMultiAccountChangeHandel;
        }

        public override void OnClosed()
        {
            base.OnClosed();
            MultiAccountService.Instance.OnMultiAccountChange -= OnMultiAccountChangeHandel;
            MultiAccountService.Instance.OnAutoLogined -= OnMultiAccountChangeHandel;
        }

        protected virtual void InitAccountInfo()
        {
            // Filled in a local list and assigned once, so AccountInfos is never seen half-built.
            List<MulAccountInfo> accountInfos = new List<MulAccountInfo>();
            foreach (User item in MultiAccountService.Instance.MultiSecuUsers)
            {
                MulAccountInfo mulAccount = new MulAccountInfo()
                {
                    Account = item.FundAccount,
                    SecuUser = item as SecuUser,
                };
                accountInfos.Add(mulAccount);
            }
            AccountInfos = accountInfos;

            // Null when the service has no users.
            CurrAccountInfo = AccountInfos.FirstOrDefault();
        }

        protected virtual void HandleQueryData() { }

        /// <summary>
        /// Rebuilds first so the refresh works on the current set of accounts.
        /// </summary>
        protected virtual async void OnMultiAccountChangeHandel()
        {
            InitAccountInfo();
            await OnRefresh();
        }
    }
}
