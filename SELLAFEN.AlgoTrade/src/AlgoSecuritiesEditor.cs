/*
 * Dialog editor that adds a security to the AlgoParafolio detail list, or confirms an edit of one.
 * A selection in a quote list fills MarketCode, StockCode and StockName through
 * SelectionChangedCommand. OnOK then runs Validate, and only for a new entry calls Save, which
 * builds an AlgoSecuritiesDetail with hold amount and trade status and appends it. With
 * EnableRepeat set, the form clears after each save so another security can be entered without
 * closing the dialog.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.AlgoTrade
{


    public class AlgoSecuritiesEditor : Editor
    {
        /// <summary>
        /// 可买入证券类型
        /// </summary>
        List<string> CanBuyMaketCode;

        /// <summary>
        /// 构造器
        /// </summary>
        public AlgoSecuritiesEditor()
        {
            CanBuyMaketCode = new List<string>();
            // Holds the market codes from QuoteHelper.AStockFilter followed by those from
            // ETFFilter; Validate rejects any new entry whose MarketCode is not among them, and
            // ReadStockConfig passes this list to GetQuoteCode.
            this.CanBuyMaketCode = new List<string>(QuoteHelper.AStockFilter);
            CanBuyMaketCode.AddRange(QuoteHelper.ETFFilter);
        }

        /// <summary>
        /// 当前组合
        /// </summary>
        public AlgoParamSetting AlgoParafolio { get; set; }

        public QUABERIX.Common.Models.QuoteSnapshot SelectedSnapshot
        {
            get { return this.GetValue(() => SelectedSnapshot); }
            set { this.SetValue(() => SelectedSnapshot, value); }
        }

        public string SelectedText
        {
            get { return this.GetValue(() => SelectedText); }
            set { this.SetValue(() => SelectedText, value); }
        }

        public string StockCode
        {
            get { return this.GetValue(() => StockCode); }
            set
            {
                // SetValue runs only when the code actually changes, so assigning the same code
                // again does nothing.
                if (this.StockCode != value)
                {
                   
                    this.SetValue(() => StockCode, value);
                }
            }
        }

        public string StockName
        {
            get { return this.GetValue(() => StockName); }
            set { this.SetValue(() => StockName, value); }
        }

        public string MarketCode
        {
            get { return this.GetValue(() => MarketCode); }
            set { this.SetValue(() => MarketCode, value); }
        }


        public int? AimCount
        {
            get { return this.GetValue(() => AimCount); }
            set { this.SetValue(() => AimCount, value); }
        }

        public bool EnableRepeat
        {
            get { return this.GetValue(() => EnableRepeat); }
            set { this.SetValue(() => EnableRepeat, value); }
        }

        public Visibility IsVisible
        {
            get
            {
                // Recomputed from IsModify on every read: collapsed while modifying an existing
                // entry and visible when adding, so a value set from outside is overwritten at the
                // next get.
                this.IsVisible = this.IsModify ? Visibility.Collapsed : Visibility.Visible;
                return this.GetValue(() => IsVisible);
            }
            set
            {
                this.SetValue(() => IsVisible, value);
            }
        }

        public ICommand SelectionChangedCommand
        {
            get
            {
                // A new command object is built on each read of this property. It copies market
                // code, code and name from the selected snapshot. With no selection it does
                // nothing, and any exception while copying is swallowed, leaving only the fields
                // already assigned.
                return new RelayCommand(() =>
                    {

                        if (this.SelectedSnapshot == null)
                            return;
                        try
                        {
                            this.MarketCode = this.SelectedSnapshot.MarketCode;
                            this.StockCode = this.SelectedSnapshot.ProdCode;
                            this.StockName = this.SelectedSnapshot.Name;
                        }
                        catch
                        {
                        }
                    }
                     );
            }
        }


        protected override void OnOK()
        {
            try
            {
                // Validate shows its own message, so a failed check just returns and leaves the
                // dialog open.
                if (!this.Validate())
                {
                    return;
                }
                // Editing an existing entry only closes the dialog with success; Save is not
                // called, so no new detail is added.
                if (this.IsModify)
                {
                    this.DialogResult = true;
                    return;
                }
                this.Save();
                // Without EnableRepeat the dialog closes after one add; with it, the dialog stays
                // open and the fields below are reset for the next entry.
                if (!this.EnableRepeat)
                {
                    this.DialogResult = true;
                    return;
                }

                //为了可以连续添加，做必要的清理工作
                this.StockCode = string.Empty;
                this.AimCount = null;
                this.MarketCode = string.Empty;
                this.StockName = string.Empty;
                this.SelectedSnapshot = null;
                this.SelectedText = string.Empty;

            }
            catch (Exception ec)
            {
                (this.Container as QCControl).MessageBox.Show(ec.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        public override bool Validate()
        {
            QCControl container = this.Container as QCControl;
            // The code, name, market and duplicate checks apply only when adding; in modify mode
            // only AimCount is checked.
            if (!this.IsModify)
            {
                if (string.IsNullOrEmpty(this.StockCode))
                {
                    container.MessageBox.Show("股票代码不能为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                // "未知证券" is the name ReadStockConfig gives to a code it cannot find; here the
                // check compares it against StockName.
                if (string.IsNullOrEmpty(this.StockName) || this.StockName == "未知证券")
                {
                    container.MessageBox.Show("股票代码输入错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                if (!this.CanBuyMaketCode.Contains(MarketCode))
                {
                    container.MessageBox.Show("暂不支持该股票！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                // Duplicates are matched by StockCode alone, so the same code under another market
                // is also rejected.
                if (AlgoParafolio.Details.Any(a => a.StockCode.Equals(StockCode)))
                {
                    container.MessageBox.Show("股票代码已存在！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }


            // Null and zero are rejected but a negative count passes, e.g. AimCount = -5 reaches
            // return true.
            if (this.AimCount == null || this.AimCount == 0)
            {
                container.MessageBox.Show("目标买入数量不能为0或空值！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }


        public override void Save()
        {
            var detail = new AlgoSecuritiesDetail();
            detail.StockCode = this.StockCode;
            detail.StockName = StockName;
            detail.MarketCode = this.MarketCode;
            detail.AimAmount = this.AimCount ?? 0;
            // Hold info is fetched for the account that GetAccount returns for
            // OptionGroupAccountType.Normal; HoldAmount is the EnableAmount of the first entry
            // with the same StockCode, or 0 when none matches.
            var entrusts = SELLAFENContext.EntrustData.GetStockHoldInfos(((QCControl)Container).GetAccount((OptionGroupAccountType.Normal)), null);
            detail.HoldAmount = entrusts.Where(a => a.StockCode == this.StockCode).FirstOrDefault()?.EnableAmount ?? 0;
            var snap = QuoteHelper.GetSnapshot(detail.StockCode, detail.MarketCode);
            // Retard, NonTradeable and NonTradeTime mark the detail Disable; every other trade
            // status gives Normal.
            if ((snap.TradeStatus == TradeStatus.Retard) || (snap.TradeStatus == TradeStatus.NonTradeable) || (snap.TradeStatus == TradeStatus.NonTradeTime))
                detail.status = SecurityStatusEnum.Disable;
            else
                detail.status = SecurityStatusEnum.Normal;
            // Appends without a duplicate check; OnOK relies on Validate having run first.
            AlgoParafolio.Details.Add(detail);
        }

        private void ReadStockConfig()
        {
            // Codes shorter than six characters clear the name, e.g. "6000" gives an empty
            // StockName, which Validate then rejects for a new entry.
            if (StockCode.Length < 6)
            {
                this.StockName = string.Empty;
            }

            else
            {
                var quote = QuoteHelper.GetQuoteCode(StockCode, CanBuyMaketCode, false);
                // A code not found in the allowed markets gets the name that Validate rejects, and
                // MarketCode keeps its previous value.
                if (quote == null)
                {
                    this.StockName = "未知证券";
                    return;
                }
                this.StockName = quote.Name;
                this.MarketCode = quote.MarketCode;
            }

        }



    }
}
