/*
 * Backs a dialog that chooses which ETFs, and how many baskets of each, go into a portfolio.
 * SetContainer must run first: it fills ETFComlist with the container's ETF templates behind a
 * blank-ID default entry, and fills TempalteList with one row per ETF code whose quote snapshot
 * loads. SetPortfolioDetail then applies the portfolio's chosen template through refreshEtfType
 * and overlays its saved per-ETF selections. Choosing another template runs refreshEtfType again.
 * Confirm checks the selected rows and sets DialogResult to true only when each of them has a
 * positive amount.
 */
using SELLAFEN;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class EtfImportSet : Setting, IDialogResult
    {
        /// <summary>
        /// Portfolio passed to SetPortfolioDetail; it is stored even when there is no container
        /// yet.
        /// </summary>
        private DetailComInfo portfolioDetail;

        public EtfImportSet()
        {
            this.TempalteList = new ObservableCollection<ETFTemplateSeLect>();
            this.ETFComlist = new ObservableCollection<EtfDetailTemplateSetting>();
            // Starts as true; refreshEtfType sets it to false only for no template or the blank-ID
            // default, and back to true for any other template.
            this.IsReadonly = true;
        }

        public bool IsReadonly
        {
            get { return GetValue(() => IsReadonly); }
            set { SetValue(() => IsReadonly, value); }
        }

        public ObservableCollection<ETFTemplateSeLect> TempalteList
        {
            get { return GetValue(() => TempalteList); }
            set { SetValue(() => TempalteList, value); }
        }


        public ObservableCollection<EtfDetailTemplateSetting> ETFComlist
        {
            get { return GetValue(() => ETFComlist); }
            set { SetValue(() => ETFComlist, value); }
        }


        public EtfDetailTemplateSetting SelectETFCom
        {
            get { return GetValue(() => SelectETFCom); }
            set { SetValue(() => SelectETFCom, value); }
        }

        public ICommand ConfirmCommand
        {
            get { return new RelayCommand(this.Confirm); }
        }


        public ICommand SelectedChangedCommand
        {
            get { return new RelayCommand(this.refreshEtfType); }
        }

        /// <summary>
        /// With no template or the blank-ID default, every row is cleared. Otherwise each row whose
        /// ProdCode appears in the template takes that entry's amount and is selected, and all
        /// other rows are cleared.
        /// </summary>
        private void refreshEtfType()
        {
            if (this.SelectETFCom ==null || string.IsNullOrEmpty(this.SelectETFCom.TemplateID))
            {
                foreach (var item in this.TempalteList)
                {
                    item.perAmount = null;
                    item.IsSelected = false;
                }
                this.IsReadonly = false;
            }
            else
            {
                foreach (var etfCom in TempalteList)
                {
                    bool isnoDefaultEtf = false;
                    foreach (var item in this.SelectETFCom.EtfTemplateList)
                    {

                        // Rows are matched by ProdCode only; the first template entry with that
                        // code wins because of the break.
                        if (etfCom.EtfSet.ProdCode == item.Code.ProdCode)
                        {
                            // The amount is set before IsSelected, so the IsSelected setter, which
                            // fills in 1 only when perAmount is null, keeps a non-null template
                            // amount; for example, 5 stays 5.
                            etfCom.perAmount = item.Amount;
                            etfCom.IsSelected = true;
                            isnoDefaultEtf = true;
                            break;
                        }
                    }
                    if(!isnoDefaultEtf)
                    {
                        etfCom.perAmount = null;
                        etfCom.IsSelected = false;
                    }                 
                }

                this.IsReadonly = true;
            }
        }


        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public void SetPortfolioDetail(DetailComInfo detail)
        {
            this.portfolioDetail = detail;
            // With no container, the detail is only stored and no rows are touched.
            if (this.Container == null) return;

            SelectETFCom = detail.SelectETF;

            // Template amounts are applied first, and the portfolio's saved list then overrides
            // matching rows. For example, a template amount of 2 and a saved amount of 4 leave 4.
            refreshEtfType();
            if (detail.ETFTemplateList != null && detail.ETFTemplateList.Count>0)
            {
                foreach (ETFTemplateSeLect temp in this.portfolioDetail.ETFTemplateList)
                {
                    // Saved ETFs that have no row in TempalteList are skipped.
                    var etf=this.TempalteList.FirstOrDefault(obj => obj.EtfSet.ProdCode == temp.EtfSet.ProdCode);
                    if (etf != null)
                    {
                        etf.IsSelected = true;
                        etf.perAmount = temp.perAmount;
                    }
                }
            }
        }

        private void Confirm()
        {
            if (Validate())
            {
                this.DialogResult = true;
            }
        }

        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);

            // This cast throws InvalidCastException if the container is not a FutureSpotSetting.
            var container0 = (FutureSpotSetting)container;

            // ETFComlist is rebuilt from scratch on each call.
            this.ETFComlist = new ObservableCollection<EtfDetailTemplateSetting>();

            foreach (var item in container0.EtfTempSetting.EtfTemplateList)
            {
                this.ETFComlist.Add(item);
            }

            // Index 0 is the blank-ID entry that refreshEtfType treats as no template.
            this.ETFComlist.Insert(0,new EtfDetailTemplateSetting() {TemplateID="",Name= "默认" });

            var list = container0.GetETFCodes();
            foreach (var item in list)
            {
                ETFTemplateSeLect etfCom = new ETFTemplateSeLect();
                etfCom.ID = item.ProdCode;

                // If the snapshot lookup throws, continue skips this ETF, so it gets no row. A
                // null snapshot keeps the row but leaves Name unset.
                try
                {
                    var qutoe = QuaberixContext.QuoteAdapter.GetSnapshot(item.ProdCode, item.Market, null, null);
                    if (qutoe != null)
                        etfCom.Name = qutoe.Name;
                }
                catch (Exception)
                {
                    continue;
                }

                etfCom.IsSelected = false;
                etfCom.perAmount = null;
                etfCom.EtfSet = item;
                this.TempalteList.Add(etfCom);
            }
        }

        /// <summary>
        /// Only selected rows are checked. Null or zero fails the first test, so the second test
        /// only catches negatives such as -3. Each failure shows a warning naming the ETF and stops
        /// at the first bad row.
        /// </summary>
        public override bool Validate()
        {
            foreach (var item in this.TempalteList)
            {
                if (item.IsSelected)
                {
                    if (item.perAmount == null || item.perAmount == 0)
                    {
                        (((FutureSpotSetting)this.Container).Container as FutureSpotArbitrage).MessageBox.Show(string.Format("{0}一揽子数量不能为空或者0", item.Name), Constant.Warn, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                    if (item.perAmount <= 0)
                    {
                        (((FutureSpotSetting)this.Container).Container as FutureSpotArbitrage).MessageBox.Show(string.Format("{0}一揽子数量不能小于0", item.Name), Constant.Warn, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// One selectable ETF row. ID and EtfSet come from the ETF code, Name comes from its quote
    /// snapshot, and perAmount is the basket count.
    /// </summary>
    public class ETFTemplateSeLect : Setting
    {
        private int _TradeDay = 0;
        public string ID
        {
            get { return GetValue(() => ID); }
            set { SetValue(() => ID, value); }
        }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }


        public bool IsSelected
        {
            get { return GetValue(() => IsSelected); }
            // Ties perAmount to selection: selecting a row with no amount sets it to 1, and
            // deselecting always sets it to null, so an unselected row holds no amount.
            set
            {
                SetValue(() => IsSelected, value);
                if (IsSelected && this.perAmount == null)
                {
                    this.perAmount = 1;
                }

                if (!IsSelected)
                {
                    this.perAmount = null;
                }
            }
        }

        public int? perAmount
        {
            get { return GetValue(() => perAmount); }
            set { SetValue(() => perAmount, value); }
        }

        public FullCode EtfSet
        {
            get { return GetValue(() => EtfSet); }
            set { SetValue(() => EtfSet, value); }
        }

        /// <summary>
        /// Backed by a plain field rather than GetValue/SetValue like the other properties.
        /// </summary>
        public int TradeDay
        {
            get
            {
                return _TradeDay;
            }

            set
            {
                _TradeDay = value;
            }
        }
    }
}
