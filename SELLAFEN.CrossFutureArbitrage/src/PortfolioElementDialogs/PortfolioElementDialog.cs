/*
 * Backs a dialog that adds one futures contract to the currently selected portfolio. Validate
 * checks, in order, that a snapshot is selected, that its market is one of the filtered exchanges,
 * that the server contract list holds a matching code (stored through SetContractCode), that the
 * portfolio has no element with the same product code, and that the amount is positive. OK then
 * rejects varieties that already have options. Otherwise it looks the contract up again through
 * the quote adapter to fill the multiplier and price tick, and only after that appends the element
 * and sets DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using SELLAFEN;
using SELLAFEN.CrossFutureArbitrage;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QuoteSnapshot = QUABERIX.Common.Models.QuoteSnapshot;

namespace PortfolioElementDialogs
{
    class PortfolioElementDialog : Setting, IDialogResult
    {
        public PortfolioElementDialog()
        {
            // Validation compares the first four characters of the snapshot's MarketCode against
            // these exchange MICs, so each entry must be exactly four characters.
            MarketFilter = new List<string>() { "XINE", "CCFX", "XDCE", "XZCE" };
        }

        public List<string> MarketFilter
        {
            get { return GetValue(() => MarketFilter); }
            set { SetValue(() => MarketFilter, value); }
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public QuoteSnapshot SelectedSnapshot
        {
            get { return GetValue(() => SelectedSnapshot); }
            set { SetValue(() => SelectedSnapshot, value); }
        }

        public string Code
        {
            get { return GetValue(() => Code); }
            set { SetValue(() => Code, value); }
        }

        public int Amount
        {
            get { return GetValue(() => Amount); }
            set { SetValue(() => Amount, value); }
        }

        public ICommand OKCommand => new RelayCommand(OK);

        public ICommand SelectionChangedCommand => new RelayCommand(SelectionChanged);

        /// <summary>
        /// Holds the server's contract code found by Validate, and OK reads it only after Validate
        /// succeeds, so it matches the current selection.
        /// </summary>
        private string mContractCode;

        public string GetContractCode() => mContractCode;

        public void SetContractCode(string code) => mContractCode = code;

        private void SelectionChanged()
        {
           
        }

        private void OK()
        {
            if (Validate())
            {
                // If any option variety's option market code equals the selected snapshot's Mic, a
                // warning is shown and nothing is added, so DialogResult stays unset.
                var optionCodeHeadList = QuaberixContext.QuoteAdapter.GetOptionContractVarietyList();
                var variety = optionCodeHeadList.Where(a => a.OptionMarketCode == SelectedSnapshot.Mic ).FirstOrDefault();
                
                if (variety != null)
                {
                    ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting)Container).Container).Container)
                        .MessageBox.Show("已经存在改品种的期权," +
                                         "请到合并配色中进行相关操作",
                        "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // Market keeps only the first four characters of MarketCode, the same prefix
                    // Validate checked against MarketFilter.
                    PortfolioElement a = new PortfolioElement
                    {
                        Code = this.SelectedSnapshot.ProdCode,
                        Amount = Amount,
                        OrderCode = GetContractCode(),
                        Market =  this.SelectedSnapshot.MarketCode.Substring(0,4)
                    };
                  
                    // Fetches a sorted quote group for the snapshot's market code, restricted by
                    // the combined futures markers, to find the contract's trading details.
                    var qs = QuaberixContext.QuoteAdapter.GetSortGroup(null, new List<string>()
                    {
                        SelectedSnapshot.MarketCode
                    }, SpecialMarker.CFFEX | SpecialMarker.CHINA_FUTURE_COMMODITY | SpecialMarker.CHINA_FUTURE_FINANCIAL,
                        null, null, 0, 100, SortType.ByProdCodeName, null);
                    // Matches on the first run of digits in the product code, so for example
                    // "rb2405" and "RB2405" both compare as "2405". If nothing matches, qy is null
                    // and no element is added.
                    var qy = qs.FirstOrDefault(b => Regex.Match(b.ProdCode, @"\d+").ToString().ToUpper() == Regex.Match(this.SelectedSnapshot.ProdCode, @"\d+").ToString().ToUpper().ToUpper());
                    if (qy == null)
                    {
                        ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting)Container).Container).Container)
                            .MessageBox.Show("主服务器查询不到该合约信息");
                        return;
                    }
                    // The multiplier comes from the matched quote's shares per hand, not from the
                    // selected snapshot.
                    a.Multiplier = qy.SharesPerHand;
                    var codePropertyList = QuaberixContext.QuoteAdapter.GetCodeProperty(new List<QuoteCode>() { new QuoteCode(qy.ProdCode, qy.MarketCode) });
                    // The price tick is MinMove times the parsed PriceScaleUnit, so MinMove 1 with
                    // PriceScaleUnit "0.2" gives 0.2. First throws on an empty list and
                    // double.Parse throws on text that isn't a number, and OK has no catch around
                    // them.
                    a.PriceTick = codePropertyList.First().MinMove * double.Parse(codePropertyList.First().PriceScaleUnit);
                    ((CF_PortfolioSetting)Container).SelectedPortfolio.PortfolioElementCollection.Add(a);
                    DialogResult = true;
                }
            }
        }

        public override bool Validate()
        {
            try
            {
                if (this.SelectedSnapshot == null)
                {
                    ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting)Container).Container).Container)
                        .MessageBox.Show("请选择有效的期货合约");
                    return false;
                }

                // Substring(0, 4) throws for a MarketCode shorter than four characters, and the
                // outer catch turns that into false with no message.
                if (!MarketFilter.Contains(this.SelectedSnapshot.MarketCode.Substring(0, 4)))
                {
                    ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting)Container).Container).Container)
                        .MessageBox.Show("该市场暂时不支持");
                    return false;
                }

                // ContractDetail is read from the container of the portfolio setting, one level
                // above this dialog's own container.
                var contractCodeDetail = ((CrossFutureSetting) ((CF_PortfolioSetting) Container).Container)
                    .ContractDetail;
                if (contractCodeDetail == null)
                {
                    ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting)Container).Container).Container)
                        .MessageBox.Show("主服务器无查询到合约信息");
                    return false;
                }
                
            
                // Both codes are upper-cased, so the match ignores case. On a match the server's
                // original casing is stored for OrderCode.
                var code = contractCodeDetail.FirstOrDefault(a => a.ContractCode.ToUpper() == this.SelectedSnapshot.ProdCode.ToUpper());
                if (code != null)
                {
                    SetContractCode(code.ContractCode);
                }
                else
                {
                    ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting) Container).Container).Container).MessageBox.Show("主服务器查询不到该合约信息");
                    return false;
                }

                // The duplicate check compares product codes exactly and case-sensitively, unlike
                // the upper-cased contract lookup above.
                foreach (var portfolioElement in ((CF_PortfolioSetting) Container).SelectedPortfolio.PortfolioElementCollection)
                {
                    if (portfolioElement.Code == this.SelectedSnapshot.ProdCode)
                    {
                        ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting) Container).Container).Container)
                            .MessageBox.Show("配组合约不允许相同");
                        return false;
                    }
                }
                // The amount is checked last, so a bad amount is only reported after every
                // contract check has passed.
                if (Amount <= 0)
                {
                    ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting) Container).Container).Container)
                        .MessageBox.Show("请输入正数");
                    return false;
                }

                return true;
            }
            catch
            {
                // Every exception in the checks above, including a failed cast or a null selected
                // portfolio, yields false, and no message is shown.
                return false;
            }
        }

        public override void SetContainer(IContainer a)
        {
            base.SetContainer(a);
        }
    }
}
