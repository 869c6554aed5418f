/*
 * Backs a dialog for adding one security to a per-security detail list: typing a code of six or
 * more characters looks up its name and market, and Confirm validates before setting DialogResult.
 * Callers seed the existing entries through SetDetailHitList or SetDetailLimitList so Validate can
 * reject a duplicate. SetContainer must run before Confirm because Validate reports every failure
 * through the container's message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SELLAFEN.FutureSpotArbitrage;
using SELLAFEN;
using System.ComponentModel;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace SELLAFEN.FutureSpotArbitrage
{
    class AddDetailSetAdvanceSetting : Setting, IDialogResult
    {
        /// <summary>
        /// Keys of securities already in the list, formed as code, then "&lt;=&gt;", then market;
        /// for example code 600000 with market M becomes "600000&lt;=&gt;M". The HashSet drops
        /// repeated keys, so seeding both the hit and limit lists with the same security is
        /// harmless.
        /// </summary>
        private HashSet<string> ListDetailCode;

        private FutureSpotArbitrage m_container;

        public AddDetailSetAdvanceSetting()
        {
            ListDetailCode = new HashSet<string>();
        }

        public void SetDetailHitList(IList<PerDetailHitSet> details = null)
        {
            if (details != null)
            {
                foreach (var item in details)
                {
                    ListDetailCode.Add(item.StockCode + "<=>" + item.Market);
                }
            }
        }

        public void SetDetailLimitList(IList<PerDetailLimitSet> details = null)
        {
            if (details != null)
            {
                foreach (var item in details)
                {
                    ListDetailCode.Add(item.StockCode + "<=>" + item.Market);
                }
            }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set
            {
                SetValue(() => StockCode, value);
                OnStockCodeChanged();
            }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private QuoteSnapshot _quote;
        public QuoteSnapshot Quote
        {
            get { return _quote; }
            set { _quote = value; }
        }

        /// <summary>
        /// A new RelayCommand is built on every read; Confirm leaves DialogResult untouched when
        /// validation fails, so the dialog stays open.
        /// </summary>
        public ICommand ComfirmCommand
        {
            get { return new TORREBEX.WPF.Core.RelayCommand(Confirm); }
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        private void Confirm()
        {
            if (Validate())
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Looks the code up first with the A-share filter and, only if that finds nothing, with
        /// the ETF filter. On a hit it copies the name and market; if both lookups miss it puts an
        /// error text in StockName. Codes under six characters only clear StockName and leave
        /// MarketCode as it was.
        /// </summary>
        private void OnStockCodeChanged()
        {
            if (StockCode.Length >= 6)
            {
                QuoteSnapshot code = QuoteHelper.GetQuoteCode(StockCode, QuoteHelper.AStockFilter, false);
                if (code == null)
                {
                    code = QuoteHelper.GetQuoteCode(StockCode, QuoteHelper.ETFFilter, false);
                    if (code == null)
                    {
                        StockName = "输入代码有误";
                    }
                    else
                    {
                        StockName = code.Name;
                        MarketCode = code.MarketCode;
                    }
                }
                else
                {
                    StockName = code.Name;
                    MarketCode = code.MarketCode;
                }
            }
            else
            {
                StockName = string.Empty;
            }
        }

        /// <summary>
        /// Checks in order: a non-empty code, at least one match among up to 20 keyboard-wizard
        /// results, and no existing key for the first match. Quote is stored before the duplicate
        /// check, so it holds the first match even when validation then fails.
        /// </summary>
        public override bool Validate()
        {
            if (string.IsNullOrEmpty(StockCode))
            {
                m_container.MessageBox.Show("证券代码不能为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            IList<QuoteSnapshot> quotes = QuaberixContext.QuoteAdapter.GetKeyboradWizard(StockCode, 20, null, null);
            if (quotes.Count == 0)
            {
                m_container.MessageBox.Show("证券代码不存在！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            Quote = quotes[0];
            if (ListDetailCode.Contains(Quote.ProdCode + "<=>" + Quote.MarketCode))
            {
                m_container.MessageBox.Show("该证券已经添加到列表中,请重新设置！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps a typed reference so Validate can show messages; the cast throws if the container
        /// is not a FutureSpotArbitrage.
        /// </summary>
        public override void SetContainer(IContainer a)
        {
            base.SetContainer(a);
            m_container = (FutureSpotArbitrage)a;
        }

    }
}
