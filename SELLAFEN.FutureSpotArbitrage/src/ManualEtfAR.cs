/*
 * Edits a list of ETF codes and amounts, then sends manual creation or redemption orders for every
 * entry. SetObject fills the list from the solution's template. SetContainer starts a background
 * load of all ETF codes into ETFAllList, which the add/modify dialog reads under a lock. Apply and
 * Redeem read the batch number once and then start one background task per list entry. Each task
 * logs its result on the UI thread, and DialogResult is set to true as soon as the tasks have been
 * started.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SELLAFEN.DataCenter;
using SELLAFEN.FutureSpotArbitrage.Themes;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using DevExpress.Xpf.Core;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using QUABERIX.Adapter.Quote;

namespace SELLAFEN.FutureSpotArbitrage
{
     /// <summary>
     /// Dialog view model. It is shown through a container, and its DialogResult reports whether
     /// orders were sent.
     /// </summary>
     public class ManualEtfAR : Region, IDialogResult
    {
        /// <summary>
        /// Solution passed to SetObject. Apply and Redeem read its template ID for the batch number
        /// and trigger info, so SetObject must run before either command.
        /// </summary>
        SolutionsItem _nSolutionsParam;
        /// <summary>
        /// Signalled once the background ETF code load finishes. Nothing in this class waits on it.
        /// </summary>
        AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Row currently selected in the list. Modify and Delete do nothing while it is null.
        /// </summary>
        public DetailEtf SelectedETF { get { return GetValue(() => SelectedETF); } set { SetValue(() => SelectedETF, value); } }
        /// <summary>
        /// Each getter returns a new RelayCommand on every access. This lambda calls Add with no
        /// argument, so Add takes its new-entry path.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new RelayCommand(() => Add());
            }
        }
        public ICommand ModifyCommand
        {
            get
            {
                return new RelayCommand(Modify);
            }
        }
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand(Delete);
            }
        }
        public ICommand ApplyCommand
        {
            get
            {
                return new RelayCommand(Apply);
            }
        }
        public ICommand RedeemCommand
        {
            get
            {
                return new RelayCommand(Redeem);
            }
        }

        /// <summary>
        /// Copies amount, code and name from each entry of the template's ETF list into new rows.
        /// Each row is added on the UI thread through the dispatcher, so this can be called from
        /// any thread.
        /// </summary>
        public void SetObject(SolutionsItem obj)
        {
            _nSolutionsParam = obj;
            try
            {
                // Any exception, for example a null part of the template chain, is swallowed. Rows
                // added before the failure remain in the list.
                foreach (var item in _nSolutionsParam.template.templateSetting.BuildCloseSetting.EtfTemplate.EtfTemplateList)
                {
                    DetailEtf ti = new DetailEtf();
                    ti.Amount = item.Amount;
                    ti.Code = item.Code;
                    ti.Name = item.Name;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ETFList.Add(ti);
                    });

                }
            }
            catch (Exception e)
            {
            }

        }
        /// <summary>
        /// Rows the user edits and that Apply and Redeem send orders for.
        /// </summary>
        public ObservableCollection<DetailEtf> ETFList { get { return GetValue(() => ETFList); } set { SetValue(() => ETFList, value); } }
        /// <summary>
        /// Candidate ETF codes for the add/modify dialog. A background task fills it, so reads
        /// elsewhere take a lock on it.
        /// </summary>
        public ObservableCollection<FullCode> ETFAllList { get { return GetValue(() => ETFAllList); } set { SetValue(() => ETFAllList, value); } }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public ManualEtfAR()
        {
            ETFList = new ObservableCollection<DetailEtf>();
            ETFAllList = new ObservableCollection<FullCode>();

        }

        /// <summary>
        /// Loading starts only after the base container is set, because the lookup depends on
        /// context available from then on.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            GetAllEtfCode();
        }

        /// <summary>
        /// Runs off the UI thread. It queries fund codes, then uses the quote adapter's keyboard
        /// wizard to turn each code into a quote code.
        /// </summary>
        void GetAllEtfCode()
        {
            Task.Factory.StartNew(() =>
            {
                var list = SELLAFENContext.EntrustData.QueryETFCode();
                // The lock spans the whole fill, so Add's snapshot sees either none or all of the
                // loaded codes.
                lock (ETFAllList)
                {
                    foreach (var item in list)
                    {
                        var ls = QuaberixContext.QuoteAdapter.GetKeyboradWizard(item.FundCode, 20, null, null);
                        // Codes the wizard cannot resolve are skipped, and only the first match is
                        // kept.
                        if (ls != null && ls.Count > 0)
                        {
                            ETFAllList.Add(new FullCode() { QuoteCode = ls[0] });
                        }
                    }
                    autoResetEvent.Set();
                }

            });
        }

        /// <summary>
        /// obj is null for a new row and the selected row for Modify. The dialog gets a snapshot
        /// copy of the candidate codes, not the live collection.
        /// </summary>
        void Add(object obj = null)
        {
            try
            {

                EtfCodeAddModify etf = new EtfCodeAddModify();
                lock (ETFAllList)
                {
                    etf.SetETFList(ETFAllList.ToList());
                }
                if (obj != null)
                {
                    etf.SetModifyObject((DetailEtf)obj);
                }
                etf.SetContainer(Container);
                dynamic windowSize = new System.Dynamic.ExpandoObject();
                windowSize.ResizeMode = ResizeMode.NoResize;
                windowSize.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                windowSize.Height = 300;
                windowSize.Width = 300;
                windowSize.Title = "定制ETF代码";
                // Blocks until the 300x300 dialog closes. Only a true result changes the list.
                var dialog = WindowHelper.ShowDialog(Container.WindowType, etf, FutureSpotThemeKeys.ETFCodeAddModifyTemplateKey, windowSize);
                if ((dialog == true))
                {
                    if (obj == null)
                    {
                        DetailEtf etft = new DetailEtf();
                        etft.Amount = etf.Amount;
                        etft.Code = etf.Code;
                        FullCode j;
                        lock (ETFAllList)
                        {
                            // Finds the candidate whose ProdCode matches the chosen code. If there
                            // is none, j is null, and the following snapshot call throws into the
                            // catch below.
                            j = ETFAllList.FirstOrDefault(e => e.ProdCode == etft.Code.ProdCode);
                        }
                        etft.Name = QuaberixContext.QuoteAdapter.GetSnapshot(j.ProdCode, j.Market, null, null).Name;
                        // The duplicate check runs after the name lookup and compares codes with
                        // ==. A duplicate only produces an error message and is not added.
                        var f = ETFList.FirstOrDefault(e => e.Code == etft.Code);
                        if (f != null)
                        {
                            Container.MessageBox.Show("产品已存在，无需重复添加", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        ETFList.Add(etft);
                    }
                    else
                    {
                        ((DetailEtf)obj).Amount = etf.Amount;
                    }

                }
            }
            catch
            {
                // Any exception in the dialog or the snapshot lookup ends up here and shows a
                // single fixed error message.
                Container.MessageBox.Show("添加失败，请先登入券商", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //申购
        void Apply()
        {
            // An empty list returns early and leaves DialogResult unchanged.
            if (ETFList.Count == 0)
                return;
            // One batch number is shared by all orders from this click.
            int batchno = ((FutureSpotArbitrage)Container).TradeAdapter.GetBatchNo(_nSolutionsParam.template.templateSetting.TemplateID);
            var TradeAdapter = ((FutureSpotArbitrage)Container).TradeAdapter;
            foreach (var item in ETFList)
            {
                // Each entry gets its own task, so orders are sent concurrently with no fixed
                // order. Logging goes through the dispatcher because LogRegion is updated on the
                // UI thread.
                Task.Factory.StartNew(() =>
                {
                    // The amount is sent as entered, with price 0 and model ID "2".
                    ETFApplyResonse order = SELLAFENContext.EntrustData.ETFApply(new ETFApplyRequest()
                    {
                        BatchNo = batchno,
                        EntrustAmount = item.Amount,
                        EntrustPrice = 0,
                        StockCode = item.Code.ProdCode,
                        Market = item.Code.Market,
                        ModelID = "2"

                    }, null);
                    if (order.IsError)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ((FutureSpotArbitrage)Container).LogRegion.AddLog(string.Format("申购ETF失败,错误信息:{0},{1}", order.ApplyCode, order.ErrorInfo), HSLogLevel.Error);
                        });
                        return;
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ((FutureSpotArbitrage)Container).LogRegion.AddLog(string.Format("申购ETF成功, 代码:{0}, 批次号为{1}", item.Code.ProdCode, order.ApplyCode), HSLogLevel.Info);
                    });
                });
            }

            // This is set without waiting, so the dialog can close while orders are still in
            // flight.
            DialogResult = true;
        }

        //赎回
        void Redeem()
        {
            if (ETFList.Count == 0)
                return;
            int batchno = ((FutureSpotArbitrage)Container).TradeAdapter.GetBatchNo(_nSolutionsParam.template.templateSetting.TemplateID);
            foreach (var item in ETFList)
            {
                Task.Factory.StartNew(()=>{
                     // Fetches ETF details first. A null result skips this entry silently.
                     ETFDetailInfoResponse etfdetails = SELLAFENContext.EntrustData.GetETFDetailInfo(new ETFDetailInfoRequest()
                    {
                        StockCode = item.Code.ProdCode,
                    });
                    if (etfdetails == null)
                        return;
                    // The quantity is scaled by the minimum trade unit. For example, an amount of
                    // 3 with a unit of 900000 gives 2,700,000. The stock code comes from the ETF
                    // details, not from the row.
                    ETFRedeemResponse order = SELLAFENContext.EntrustData.ETFRedeem(new ETFRedeemRequest()
                    {
                        StockCode = etfdetails.ETFCode1,
                        Market = item.Code.Market,
                        EntrustAmount = etfdetails.MintradeUnit * item.Amount,
                        EntrustPrice = 1,
                        BatchNo = batchno,
                        ModelID = "2",
                    }, new SELLAFEN.DataCenter.TriggerInfos(((FutureSpotArbitrage)Container).GetAccount(OptionGroupAccountType.RMPS)) { ModelId = "2", TriggerId = "302", StrategyID = _nSolutionsParam.template.templateSetting.TemplateID, TriggerInfo = "手动赎回ETF" });
                    if (order.IsError)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ((FutureSpotArbitrage)Container).LogRegion.AddLog(string.Format("赎回ETF错误,,错误信息:{0},{1}", order.RedeemCode,order.ErrorInfo), HSLogLevel.Error);
                        });
                        return;
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ((FutureSpotArbitrage)Container).LogRegion.AddLog(string.Format("赎回ETF成功, 代码:{0}, 批次号为{1}", item.Code.ProdCode,order.RedeemCode), HSLogLevel.Info);
                    });

                });
            }
            // Like Apply, this is set right after the tasks are started, not after they finish.
            DialogResult = true;
        }

        /// <summary>
        /// Reuses Add in edit mode, where a confirmed dialog updates only the selected row's
        /// Amount.
        /// </summary>
        void Modify()
        {
            if (SelectedETF != null)
                Add(SelectedETF);
        }
        void Delete()
        {
            if (SelectedETF != null)
                ETFList.Remove(SelectedETF);
        }

    }
}
