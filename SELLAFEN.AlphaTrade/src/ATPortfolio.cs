/*
 * Holds one trading portfolio: a list of stock details plus its execution and hedging settings. It
 * recomputes each detail's price, market value, share amount and weight from quotes dated
 * BaseDate. Two weighting modes drive the arithmetic. Under EquallyWeighted, a detail's market
 * value follows its own share Amount times BasePrice. Under ZeroBetaWeighted, a target value of
 * IndexBasePrice × Amount × Index.Multiplier × Ratio is split by relative weight and rounded into
 * share amounts. The commands open editor dialogs or CSV files, call the Update methods, and
 * mostly finish with UpdateDetailWeight; every command except export is disabled while
 * IsMonitoring is true, and SetContainer has to run first because the commands read the container
 * and the AlphaTrade window it sets.
 */
using SELLAFEN.AlgoTrade;
using SELLAFEN.AlphaTrade.Themes;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// 投资组合类。包括投资组合明细，组合名称，组合总资本，上次重新平衡日，组合状态（监控中/未监控）等属性
    /// </summary>
    public class ATPortfolio : Setting, ICloneable
    {
        /// <summary>
        /// Starts with a fresh Id, Round rounding, the current time as BaseDate, an empty detail
        /// list and a default instance of each of the six setting objects, so SetContainer and
        /// Validate find non-null settings until something replaces them. The two key properties
        /// select the detail page and, within the execution settings, the trigger page.
        /// </summary>
        public ATPortfolio()
        {
            Id = Guid.NewGuid();
            RoundType = RoundType.Round;
            BaseDate = DateTime.Now;
            IsMonitoring = false;
            Details = new ObservableCollection<ATPortfolioDetail>();
            TriggerSetting = new ATPortfolioTriggerSetting();
            PriceSetting = new ATPortfolioPriceSetting();
            AmountSetting = new ATPortfolioAmountSetting();
            AlgorithmSetting = new ATPortfolioAlgorithmSetting();
            OtherSetting = new ATPortfolioOtherSetting();
            HedgingSetting = new ATPortfolioHedgingSetting();
            SelectedKey = AlphaTradeThemeKeys.ATPortfolioDetailSettingTemplateKey;
            ExecutionSelectedKey = AlphaTradeThemeKeys.ATPortfolioTriggerSettingTemplateKey;
        }

        /// <summary>
        /// 投资组合所属的容器
        /// </summary>
        [JsonIgnore]
        public object Owner { get; set; }

        /// <summary>
        /// 隶属的 AlphaTrade 窗口。
        /// </summary>
        private AlphaTrade AlphaTrade { get; set; }
        /// <summary>
        /// 是否用于保存前更新明细。保存时，如果需要更新明细，该属性会自动设置为true
        /// </summary>
        [JsonIgnore]
        public bool NeedUpdateWhenSave { get; set; }

        /// <summary>
        /// 选中的合约代码
        /// </summary>
        [JsonIgnore]
        public List<string> ContractCodes
        {
            // Filled by SetContractCodes with the window's codes whose ContractType matches
            // Index.ContractType. SetContractCodeSelectedItem then checks the hedging buy and sell
            // codes against this list. It is not serialized and is not set before SetContainer
            // runs.
            get { return GetValue(() => ContractCodes); }
            set { SetValue(() => ContractCodes, value); }
        }


        /// <summary>
        /// Chooses the page shown inside the execution settings. Validate points it at whichever of
        /// the trigger, price or amount pages failed, together with SelectedKey.
        /// </summary>
        [JsonIgnore]
        public object ExecutionSelectedKey
        {
            get { return GetValue(() => ExecutionSelectedKey); }
            set { SetValue(() => ExecutionSelectedKey, value); }
        }


        /// <summary>
        /// ATA PortfolioId.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// ATA Portfolio名称
        /// </summary>
        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        /// <summary>
        /// 指数
        /// </summary>
        public Index Index
        {
            get { return GetValue(() => Index); }
            set { SetValue(() => Index, value); }
        }

        /// <summary>
        /// 总指数与所选中指数的比值
        /// </summary>
        public double IndexBasePrice
        {
            // The index price on BaseDate, written by UpdateIndexBasePrice only when the quote is
            // non-zero. It is one factor of the zero-beta target value IndexBasePrice × Amount ×
            // Index.Multiplier × Ratio, which import, UpdateAfterRoundAmount and
            // UpdateDetailMarketValue all compute.
            get { return GetValue(() => IndexBasePrice); }
            set { SetValue(() => IndexBasePrice, value); }
        }

        /// <summary>
        /// 权重类别
        /// </summary>
        public WeightType WeightType
        {
            get { return GetValue(() => WeightType); }
            set { SetValue(() => WeightType, value); }
        }

        /// <summary>
        /// 篮子的股数，根据开盘价和比例计算，意为投资组合种股票需要的数量
        /// </summary>
        public int Amount
        {
            // A factor of the zero-beta target value (see IndexBasePrice). It is not the sum of
            // the details' share amounts; each detail keeps its own Amount.
            get { return GetValue(() => Amount); }
            set { SetValue(() => Amount, value); }
        }

        /// <summary>
        /// 交易比列
        /// </summary>
        public double Ratio
        {
            // Scales the zero-beta target value linearly. For example, a Ratio of 0.5 halves every
            // zero-beta target market value, and 0 makes every target 0.
            get { return GetValue(() => Ratio); }
            set { SetValue(() => Ratio, value); }
        }

        /// <summary>
        /// 舍入类别
        /// </summary>
        public RoundType RoundType
        {
            // The default rounding mode, copied into each imported detail and handed to the editor
            // opened by AddCommand. ModifyCommand passes the detail's own RoundType instead.
            get { return GetValue(() => RoundType); }
            set { SetValue(() => RoundType, value); }
        }

        /// <summary>
        /// 调仓基准股数日。调仓联动时使用，默认为今天。修改基准日后需要保存，并且重启软件后才可以生效。
        /// </summary>
        public DateTime BaseDate
        {
            get { return GetValue(() => BaseDate); }
            set
            {
                // The flag is set only on a real change, so assigning the same date again leaves a
                // cleared flag cleared. UpdateCommand clears it only after every detail received a
                // usable price.
                if (BaseDate != value)
                {
                    SetValue(() => BaseDate, value);
                    NeedUpdateWhenSave = true;
                }
            }
        }

        /// <summary>
        /// 监控状态。标识该投资组合是否已经可以执行联动调仓
        /// </summary>
        [JsonIgnore]
        public bool IsMonitoring
        {
            // Not serialized, so a portfolio read back from JSON keeps the false set by the
            // constructor. While true, every command except export reports that it cannot execute.
            get { return GetValue(() => IsMonitoring); }
            set { SetValue(() => IsMonitoring, value); }
        }

        /// <summary>
        /// 交易状态。标识该投资组合是否正在交易中
        /// </summary>
        public bool IsTrading
        {
            // Unlike IsMonitoring, this flag is serialized and is copied by Clone.
            get { return GetValue(() => IsTrading); }
            set { SetValue(() => IsTrading, value); }
        }

        /// <summary>
        /// 投资组合明细
        /// </summary>
        public ObservableCollection<ATPortfolioDetail> Details
        {
            // Import and a failed UpdateCommand replace the whole collection rather than its
            // contents. Any code still holding the previous collection instance therefore no
            // longer sees the current details.
            get { return GetValue(() => Details); }
            set { SetValue(() => Details, value); }
        }
        /// <summary>
        /// Holds clones of the details, taken at the start of UpdateCommand. They are put back into
        /// Details when any refreshed price is 0 or NaN.
        /// </summary>
        public ObservableCollection<ATPortfolioDetail> TempDetails
        {
            get { return GetValue(() => TempDetails); }
            set { SetValue(() => TempDetails, value); }
        }

        /// <summary>
        /// 投资组合明细：股票名称，股票代码，总资本数，权重
        /// </summary>
        public ATPortfolioDetail PortfolioDetail
        {
            get { return GetValue(() => PortfolioDetail); }
            set { SetValue(() => PortfolioDetail, value); }
        }

        /// <summary>
        /// 触发设置
        /// </summary>
        public ATPortfolioTriggerSetting TriggerSetting
        {
            // Each setting object receives the container in SetContainer and is deep-copied
            // through its own Clone. Validate checks the trigger, price, amount and hedging
            // settings.
            get { return GetValue(() => TriggerSetting); }
            set { SetValue(() => TriggerSetting, value); }
        }

        /// <summary>
        /// 价格设置
        /// </summary>
        public ATPortfolioPriceSetting PriceSetting
        {
            get { return GetValue(() => PriceSetting); }
            set { SetValue(() => PriceSetting, value); }
        }

        /// <summary>
        /// 报量设置
        /// </summary>
        public ATPortfolioAmountSetting AmountSetting
        {
            get { return GetValue(() => AmountSetting); }
            set { SetValue(() => AmountSetting, value); }
        }

        /// <summary>
        /// 算法设置
        /// </summary>
        public ATPortfolioAlgorithmSetting AlgorithmSetting
        {
            get { return GetValue(() => AlgorithmSetting); }
            set { SetValue(() => AlgorithmSetting, value); }
        }

        /// <summary>
        /// 其他设置
        /// </summary>
        public ATPortfolioOtherSetting OtherSetting
        {
            get { return GetValue(() => OtherSetting); }
            set { SetValue(() => OtherSetting, value); }
        }

        /// <summary>
        /// 对冲设置。
        /// </summary>
        public ATPortfolioHedgingSetting HedgingSetting
        {
            get { return GetValue(() => HedgingSetting); }
            set { SetValue(() => HedgingSetting, value); }
        }

        #region Command


        /// <summary>
        /// 更改投资组合明细模型命令
        /// </summary>
        [JsonIgnore]
        public ICommand UpdateCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand. The second delegate is the
                // can-execute check, which here blocks the update while monitoring.
                return new RelayCommand(() =>
                {
                    // Clones are taken before any price refresh because UpdateDetailPrice writes
                    // into the detail objects themselves. The copies keep the prior prices, values
                    // and weights for rollback.
                    TempDetails = new ObservableCollection<ATPortfolioDetail>();
                    foreach (ATPortfolioDetail Detail in Details)
                    {
                        ATPortfolioDetail btt = new ATPortfolioDetail();
                        btt = (ATPortfolioDetail)Detail.Clone();
                        TempDetails.Add(btt);
                    }
                   
                    
                    // The index price is refreshed first, so the zero-beta target value uses the
                    // BaseDate index level. UpdateDetailPrice then overwrites each BasePrice, even
                    // with 0.
                    UpdateIndexBasePrice();
                    UpdateDetailPrice();
                    bool updated = true;
                    foreach (ATPortfolioDetail d in Details)
                    {
                        // A price of 0 or NaN means there was no usable quote for BaseDate.
                        // Swapping Details back to the clones does not disturb this loop, which
                        // keeps enumerating the original collection. The recalculations below then
                        // run on the restored copies, and updated stays false so the save flag
                        // remains set.
                        if (d.BasePrice == 0 || Double.NaN.Equals(d.BasePrice))
                        {
                            
                            Details = TempDetails;
                            updated = false;

                        }
                    }


                    // Market values must be refreshed before weights, because UpdateDetailWeight
                    // divides each value by their sum. For example, under EquallyWeighted 100
                    // shares at 10 and 300 at 10 give values 1000 and 3000 and weights 0.25 and
                    // 0.75.
                    UpdateDetailMarketValue();
                    UpdateDetailWeight();
                    // 更新成功后才重置该属性
                    if (updated)
                    {
                        NeedUpdateWhenSave = false;
                    }

                }, () =>
                {
                    return !IsMonitoring;
                });
            }
        }

        /// <summary>
        /// 添加投资组合明细命令。
        /// </summary>
        [JsonIgnore]
        public ICommand AddCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The ExpandoObject carries window options and the header text, and is passed
                    // to WindowHelper.Show alongside the editor and its template key.
                    dynamic owner = new ExpandoObject();
                    owner.ResizeMode = ResizeMode.NoResize;
                    owner.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    owner.Header = "添加";

                    // 显示编辑窗体，对新生成的对象进行初始化
                    QCControl window = (QCControl)Container;
                    // The editor gets this portfolio and its RoundType, with EnableRepeat set. The
                    // result of Show is not checked, so this command itself changes nothing after
                    // the dialog closes.
                    ATPortfolioDetailEditor detailEditor = new ATPortfolioDetailEditor();
                    detailEditor.RoundType = RoundType;
                    detailEditor.SetContainer(Container);
                    detailEditor.Portfolio = this;
                    detailEditor.EnableRepeat = true;
                    WindowHelper.Show(
                        window.WindowType,
                        detailEditor,
                        AlphaTradeThemeKeys.ATPortfolioDetailEditorTemplateKey,
                        owner,
                        Owner);

                }, () =>
                {
                    return !IsMonitoring;
                });
            }
        }

        /// <summary>
        /// 修改投资组合明细模型命令。
        /// </summary>
        [JsonIgnore]
        public ICommand ModifyCommand
        {
            get
            {
                return new RelayCommand<ATPortfolioDetail>((detail) =>
                {
                    dynamic owner = new ExpandoObject();
                    owner.ResizeMode = ResizeMode.NoResize;
                    owner.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    owner.Header = "修改";

                    // 显示编辑窗体，对新生成的对象进行初始化
                    QCControl window = (QCControl)Container;
                    // The editor is seeded with the selected detail's fields, but only Amount,
                    // RelativeWeight and RoundType are copied back. The code, name and market of
                    // the detail are therefore not changed by this dialog.
                    ATPortfolioDetailEditor detailEditor = new ATPortfolioDetailEditor();
                    detailEditor.SetContainer(Container);
                    detailEditor.Portfolio = this;
                    detailEditor.IsModify = true;
                    detailEditor.StockCode = detail.StockCode;
                    detailEditor.StockName = detail.StockName;
                    detailEditor.MarketCode = detail.MarketCode;
                    detailEditor.Amount = detail.Amount;
                    detailEditor.RelativeWeight = detail.RelativeWeight;
                    detailEditor.RoundType = detail.RoundType;
                    // Values are written back only when Show returns true; any other result leaves
                    // the detail as it was.
                    if (WindowHelper.Show(
                        window.WindowType,
                        detailEditor,
                        AlphaTradeThemeKeys.ATPortfolioDetailEditorTemplateKey,
                        owner,
                        Owner) == true)
                    {
                        detail.Amount = detailEditor.Amount;
                        detail.RelativeWeight = detailEditor.RelativeWeight;
                        // 舍入方式也覆盖掉了……
                        detail.RoundType = detailEditor.RoundType;
                        // Under EquallyWeighted only the edited detail's value changes, as Amount
                        // × BasePrice; for example, 200 shares at 12.5 give 2500. Under
                        // ZeroBetaWeighted a new relative weight shifts every detail's share of
                        // the target value, so all amounts are rebuilt. Weights are recomputed
                        // over the new sum in both cases.
                        if (WeightType == WeightType.EquallyWeighted)
                        {
                            detail.MarketValue = detail.Amount * detail.BasePrice;
                        }
                        else if (WeightType == WeightType.ZeroBetaWeighted)
                        {
                            UpdateDetailMarketValue();
                        }
                        UpdateDetailWeight();
                    }

                }, (detail) =>
                {
                    return !IsMonitoring && detail != null;
                });
            }
        }

        /// <summary>
        /// 删除投资组合明细模型命令。
        /// </summary>
        [JsonIgnore]
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<ATPortfolioDetail>((detail) =>
                {
                    // Under ZeroBetaWeighted the remaining relative weights are spread over the
                    // full target value. For example, weights 1, 1 and 2 become 1 and 2 after one
                    // 1 is deleted, giving shares of 1/3 and 2/3. Under EquallyWeighted the other
                    // details keep their amounts and only their weights grow.
                    Details.Remove(detail);
                    if (WeightType == WeightType.ZeroBetaWeighted)
                    {
                        UpdateDetailMarketValue();
                    }
                    UpdateDetailWeight();

                }, (detail) =>
                {
                    return !IsMonitoring && detail != null;
                });
            }
        }

        /// <summary>
        /// 清空投资组合
        /// </summary>
        [JsonIgnore]
        public ICommand ClearCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // No weight update is needed because no detail remains. The can-execute check
                    // also requires a non-empty list.
                    Details.Clear();

                }, () =>
                {
                    return !IsMonitoring && Details != null && Details.Count > 0;
                });
            }
        }

        /// <summary>
        /// 替换标的券
        /// </summary>
        [JsonIgnore]
        public ICommand SubstituteCommand
        {
            get
            {
                return new RelayCommand<ATPortfolioDetail>((detail) =>
                {
                    dynamic owner = new ExpandoObject();
                    owner.ResizeMode = ResizeMode.NoResize;
                    owner.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    owner.Header = "替换标的券";

                    // 显示编辑窗体，对新生成的对象进行初始化
                    QCControl window = (QCControl)Container;
                    // Only the old code goes to the editor. On confirmation the detail takes the
                    // new stock's code, name and market, while its MarketValue is kept for
                    // resizing.
                    ATPortfolioDetailSubstituteEditor substituteEditor = new ATPortfolioDetailSubstituteEditor();
                    substituteEditor.SetContainer(Container);
                    substituteEditor.OldStockCode = detail.StockCode;
                    if (WindowHelper.Show(
                        window.WindowType,
                        substituteEditor,
                        AlphaTradeThemeKeys.ATPortfolioDetailSubstituteEditorTemplateKey,
                        owner,
                        Owner) == true)
                    {
                        // BaseDate is formatted as yyyyMMdd and parsed into the integer date that
                        // QuoteHelper.GetLastPrice takes here.
                        int intDate = int.Parse(BaseDate.ToString("yyyyMMdd"));
                        detail.StockCode = substituteEditor.StockCode;
                        detail.StockName = substituteEditor.StockName;
                        detail.MarketCode = substituteEditor.MarketCode;
                        // 新增后，需要对基础价格、参与度等做更新
                        detail.BasePrice = QuoteHelper.GetLastPrice(detail.StockCode, detail.MarketCode, intDate);
                        if (detail.BasePrice != 0)
                        {
                            detail.Amount = Utility.Round(detail.MarketValue, detail.BasePrice, detail.RoundType, 100);
                            detail.MarketValue = detail.BasePrice * detail.Amount;
                        }
                        // The holding's value may have moved through rounding, so every weight is
                        // recomputed over the new total.
                        UpdateDetailWeight();

                    }

                }, (detail) =>
                {
                    return !IsMonitoring && detail != null;
                });
            }
        }

        /// <summary>
        /// 导入投资组合明细模型命令。
        /// </summary>
        [JsonIgnore]
        public ICommand ImportCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The warning is shown before the file dialog; a malformed file ends in the
                    // exception message from ImportFileToShowData.
                    AlphaTrade.MessageBox.Show(
                        "请确定导入的csv文件为正确的组合文件，否则会导致程序无法正确识别而抛出异常！",
                        "提示",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);

                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.Filter = "逗号分割符文件|*.csv";
                    // Import runs only when the user confirms a file. Cancelling leaves Details
                    // untouched.
                    if (dialog.ShowDialog() == true)
                    {
                        string path = dialog.FileName;
                        ImportFileToShowData(path);
                    }

                }, () =>
                {
                    return !IsMonitoring;
                });
            }
        }

        /// <summary>
        /// 导出投资组合明细模型为csv命令。
        /// </summary>
        [JsonIgnore]
        public ICommand ExportCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = "逗号分割符文件|*.csv";
                    if (dialog.ShowDialog() == true)
                    {
                        string path = dialog.FileName;
                        ExportPortfolioDetailToCsv(path);
                    }

                }, () =>
                {
                    // Export is not blocked by monitoring, but it needs at least one detail to
                    // write.
                    return Details != null && Details.Count > 0;
                });
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 深拷贝
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            // The copy gets its own detail and setting objects. It does not receive Owner, the
            // container, ContractCodes, TempDetails, PortfolioDetail or the selected page keys, so
            // SetContainer has to run on it before its commands work.
            ATPortfolio obj = new ATPortfolio();
            obj.Id = this.Id;
            obj.Name = this.Name;
            obj.Index = this.Index;
            obj.WeightType = this.WeightType;
            obj.Amount = this.Amount;
            obj.Ratio = this.Ratio;
            obj.RoundType = this.RoundType;
            // This assignment goes through the BaseDate setter. The copy's NeedUpdateWhenSave
            // therefore becomes true whenever the source date differs from the moment the copy was
            // constructed.
            obj.BaseDate = this.BaseDate;
            obj.IndexBasePrice = this.IndexBasePrice;
            obj.IsMonitoring = this.IsMonitoring;
            obj.IsTrading = this.IsTrading;
            // Each cloned detail is pointed at the new portfolio, so the copies refer to their new
            // owner rather than to this instance.
            foreach (ATPortfolioDetail detail in Details)
            {
                ATPortfolioDetail btt = (ATPortfolioDetail)detail.Clone();
                btt.Portfolio = obj;
                obj.Details.Add(btt);
            }
            obj.TriggerSetting = (ATPortfolioTriggerSetting)this.TriggerSetting.Clone();
            obj.PriceSetting = (ATPortfolioPriceSetting)this.PriceSetting.Clone();
            obj.AmountSetting = (ATPortfolioAmountSetting)this.AmountSetting.Clone();
            obj.AlgorithmSetting = (ATPortfolioAlgorithmSetting)this.AlgorithmSetting.Clone();
            obj.OtherSetting = (ATPortfolioOtherSetting)this.OtherSetting.Clone();
            // When this portfolio has no hedging setting, the copy keeps the default one created
            // by its constructor.
            if (this.HedgingSetting != null)
            {
                obj.HedgingSetting = (ATPortfolioHedgingSetting)this.HedgingSetting.Clone();
            }
            return obj;
        }

        /// <summary>
        /// 校验设置是否存在错误
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Validate()
        {
            QCControl window = (QCControl)Container;
            // Checks run in a fixed order and stop at the first failure, setting SelectedKey and
            // ExecutionSelectedKey to the page of the failing setting. AlgorithmSetting and
            // OtherSetting are not validated here.
            if (!TriggerSetting.Validate())
            {
                SelectedKey = AlphaTradeThemeKeys.ATPortfolioExecutionSettingTemplateKey;
                ExecutionSelectedKey = AlphaTradeThemeKeys.ATPortfolioTriggerSettingTemplateKey;
                return false;
            }
            if (!PriceSetting.Validate())
            {
                SelectedKey = AlphaTradeThemeKeys.ATPortfolioExecutionSettingTemplateKey;
                ExecutionSelectedKey = AlphaTradeThemeKeys.ATPortfolioPriceSettingTemplateKey;
                return false;
            }
            if (!AmountSetting.Validate())
            {
                SelectedKey = AlphaTradeThemeKeys.ATPortfolioExecutionSettingTemplateKey;
                ExecutionSelectedKey = AlphaTradeThemeKeys.ATPortfolioAmountSettingTemplateKey;
                return false;
            }
            // A hedging failure sets only SelectedKey, so ExecutionSelectedKey keeps its previous
            // page.
            if (!HedgingSetting.Validate())
            {
                SelectedKey = AlphaTradeThemeKeys.ATPortfolioHedgingSettingTemplateKey;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 为所有Region设置上下文
        /// </summary>
        /// <param name="container"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetContainer(IContainer container)
        {
            // parent -> this
            base.SetContainer(container);

            // this -> all except parent
            this.AlphaTrade = (AlphaTrade)container;

            // Every setting object gets the same container. AlphaTrade has already been assigned
            // above because SetContractCodes reads AlphaTrade.ContractCodes, and the selection
            // step comes last because it reads the list that step builds.
            TriggerSetting.SetContainer(container);
            PriceSetting.SetContainer(container);
            AmountSetting.SetContainer(container);
            AlgorithmSetting.SetContainer(container);
            OtherSetting.SetContainer(container);
            HedgingSetting.SetContainer(container);

           

            // set ContractCodes
            SetContractCodes();

            // set ContractCodes's SelectedItem
            SetContractCodeSelectedItem();
        }

        /// <summary>
        /// 绑定下拉控件的显示值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetContractCodes()
        {
            // When the window has no contract list, ContractCodes keeps its previous value.
            // Otherwise only codes whose ContractType equals Index.ContractType are kept, so Index
            // must already be set.
            if (AlphaTrade.ContractCodes != null)
            {
                ContractCodes = AlphaTrade.ContractCodes
                    .Where(c => c.ContractType == Index.ContractType)
                    .Select(c => c.ContractCode)
                    .ToList();
            }
        }

        /// <summary>
        /// 绑定默认的 CombBox 项
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetContractCodeSelectedItem()
        {
            // An empty buy or sell code defaults to the first listed code, or to null when the
            // list is empty. A code that is not in the list is cleared to null, and a listed code
            // is kept. For example, with the list [A, B], a buy code of C becomes null and an
            // empty sell code becomes A.
            if (ContractCodes == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(HedgingSetting.BuyContractCode))
            {
                HedgingSetting.BuyContractCode = ContractCodes.FirstOrDefault();
            }
            else
            {
                if (!ContractCodes.Contains(HedgingSetting.BuyContractCode))
                {
                    HedgingSetting.BuyContractCode = null;
                }
            }
            if (string.IsNullOrEmpty(HedgingSetting.SellContractCode))
            {
                HedgingSetting.SellContractCode = ContractCodes.FirstOrDefault();
            }
            else
            {
                if (!ContractCodes.Contains(HedgingSetting.SellContractCode))
                {
                    HedgingSetting.SellContractCode = null;
                }
            }
        }

        /// <summary>
        /// 导出投资组合明细数据信息到csv
        /// </summary>
        /// <param name="path"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportPortfolioDetailToCsv(string path)
        {
            // A missing target folder is created first. This step sits outside the try below, so
            // its failures are not reported by the message boxes.
            FileInfo info = new FileInfo(path);
            if (!info.Directory.Exists)
            {
                info.Directory.Create();
            }
            try
            {
                // The streams are closed even if writing fails, so the file is not left locked.
                FileStream fsExport = new FileStream(path, FileMode.Create, FileAccess.Write);
                StreamWriter swExport = new StreamWriter(fsExport, Encoding.UTF8);
                try
                {
                    // 写标题
                    string firstLine = string.Format("{0},{1},{2}", "SecurityID", "StockName", "Amount");
                    // SecurityID and Amount are headers that ImportFileToShowData looks for, so a
                    // file exported here can be read back under EquallyWeighted.
                    swExport.WriteLine(firstLine);
                    // 写内容
                    foreach (ATPortfolioDetail detail in Details)
                    {
                        // Each code is written with a leading apostrophe, which
                        // ImportFileToShowData trims off again when reading the file.
                        string content = string.Format("{0},{1},{2}", "'" + detail.StockCode, detail.StockName, detail.Amount);
                        swExport.WriteLine(content);
                    }
                }
                finally
                {
                    swExport.Close();
                    fsExport.Close();
                }

                // The success message appears only after both streams are closed. Failures while
                // opening or writing the file are caught below and reported instead.
                AlphaTrade.MessageBox.Show(string.Format("成功导出投资组合明细至[{0}。", path), "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch
            {
                AlphaTrade.MessageBox.Show(string.Format("导出投资组合明细至[{0}失败。", path), "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 导入文件到明细界面显示
        /// </summary>
        /// <param name="path"></param>
        /// <param name="needTip"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImportFileToShowData(string path, bool needTip = true)
        {
            // Rows are collected in a separate list, which replaces Details only after every row
            // has passed. Any early return or exception leaves the current Details as they were.
            ObservableCollection<ATPortfolioDetail> importDetails = new ObservableCollection<ATPortfolioDetail>();
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs, Encoding.UTF8);
            try
            {
                string strLine = "";

                string[] arr;
                // 标记是否是第一行，第一行是列头
                int lineCount = 0;
                bool isFileHead = true;

                // 股票行分割字符串
                string[] splitString = new string[] { "," };

                // 股票总市值
                double totalSum = 0;
                // 股票总权重
                double totalWeight = 0;

                // Each column position stays -1 until the header supplies it.
                int codeIndex = -1;
                int amountIndex = -1;
                int relativeWeightIndex = -1;
                int marketValueIndex = -1;
                // This is the zero-beta target value. For example, Amount 10, IndexBasePrice 4000,
                // Multiplier 300 and Ratio 1 give 12,000,000.
                double deltaMoney = this.Amount * this.IndexBasePrice * this.Index.Multiplier * this.Ratio;

                while ((strLine = sr.ReadLine()) != null)
                {

                    // The first line is read as the header. Columns are found by substring, so
                    // when several headers contain the same word, the last one wins.
                    if (isFileHead)
                    {
                        isFileHead = false;
                        arr = strLine.Split(new char[] { ',' });
                        for (int i = 0; i < arr.Length; i++)
                        {
                            if (arr[i].Contains("SecurityID"))
                            {
                                codeIndex = i;
                            }
                            if (arr[i].Contains("Amount"))
                            {
                                amountIndex = i;
                            }
                            if (arr[i].Contains("RelativeWeight"))
                            {
                                relativeWeightIndex = i;
                            }
                            if (arr[i].Contains("MarketValue"))
                            {
                                marketValueIndex = i;
                            }
                        }
                        continue;
                    }
                    // Rows are trimmed and split on every comma; quoted fields are not treated
                    // specially.
                    strLine = strLine.Trim();
                    arr = strLine.Split(splitString, StringSplitOptions.None);
                    double price = 0;
                    ATPortfolioDetail tempPortfolioDetail = new ATPortfolioDetail();
                    // A leading apostrophe, as written by ExportPortfolioDetailToCsv, is trimmed,
                    // and codes shorter than six characters are left-padded with zeros. For
                    // example, '600 becomes 000600.
                    string stockCode = arr[codeIndex];
                    if (stockCode.Contains("'"))
                    {
                        stockCode = stockCode.TrimStart(new char[] { '\'' });
                    }
                    if (stockCode.Length < 6)
                    {
                        stockCode = stockCode.PadLeft(6, '0');
                    }

                    tempPortfolioDetail.StockCode = stockCode;

                    QuoteSnapshot tempQuoteSnapshot = null;

                    // When the header had a MarketValue column after the first position, that
                    // row's cell is passed with the code to QuoteHelper.GetSnapshot. Otherwise the
                    // first keyboard-wizard hit whose market code is one of the four listed is
                    // taken.
                    if (marketValueIndex > 0)
                    {
                        tempQuoteSnapshot = QuoteHelper.GetSnapshot(stockCode, arr[marketValueIndex]);
                    }
                    else
                    {
                        tempQuoteSnapshot = QuaberixContext.QuoteAdapter.GetKeyboradWizard(tempPortfolioDetail.StockCode, 20, null, null)
                        .Where(s => s.MarketCode == "XSHG" || s.MarketCode == "XSHE" || s.MarketCode == "HK" || s.MarketCode == "BJSE").FirstOrDefault();
                    }

                    if (tempQuoteSnapshot != null)
                    {
                        // 找到了Code，重新构造Code并获取价格
                        tempPortfolioDetail.MarketCode = tempQuoteSnapshot.MarketCode;
                        // The market code is cut at its first '.' before the price is looked up
                        // for BaseDate. A price of 0 skips the row without any message, unlike a
                        // stock that cannot be found, which aborts the import.
                        price = QuoteHelper.GetLastPrice(tempPortfolioDetail.StockCode, tempPortfolioDetail.MarketCode.Split(new char[] { '.' })[0], (int)DateTimeHelper.DateTimeToLongDate(BaseDate));
                        if (price != 0)
                        {
                            tempPortfolioDetail.BasePrice = price;
                            tempPortfolioDetail.StockName = tempQuoteSnapshot.Name;
                            tempPortfolioDetail.RoundType = this.RoundType;
                            if (this.WeightType == WeightType.EquallyWeighted)
                            {
                                // The Amount cell is parsed as a double and converted with
                                // Convert.ToInt32, which rounds ties to even: 150.5 becomes 150
                                // and 151.5 becomes 152. A result of 0 stops the import with a
                                // message.
                                double tempDouble = double.Parse(arr[amountIndex]);
                                int roundAmount = Convert.ToInt32(tempDouble);
                                if (roundAmount == 0)
                                {
                                    AlphaTrade.MessageBox.Show("标的券代码:" + tempPortfolioDetail.StockCode + "数量未0，请修改！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return;
                                }
                                tempPortfolioDetail.Amount = Convert.ToInt32(tempDouble);
                                totalSum += tempPortfolioDetail.Amount * price;
                            }
                            else
                            {
                                // 解决第一次自动回填不需要点修改按钮的问题
                                tempPortfolioDetail.RelativeWeight = Convert.ToDouble(arr[relativeWeightIndex]);
                                totalWeight += Convert.ToDouble(arr[relativeWeightIndex]);
                            }
                            // 如果股票代码有重复不能添加
                            ATPortfolioDetail flag = importDetails.Where(d => d.StockCode == tempPortfolioDetail.StockCode).FirstOrDefault();
                            if (flag != null)
                            {
                                AlphaTrade.MessageBox.Show("已有相同股票代码:" + tempPortfolioDetail.StockCode, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);

                                return;
                            }
                            importDetails.Add(tempPortfolioDetail);
                        }
                    }
                    else
                    {
                        // A code with no snapshot aborts the import; the finally block still
                        // closes the reader and stream.
                        AlphaTrade.MessageBox.Show("没有找到该股票:" + tempPortfolioDetail.StockCode, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                }
                // 这边都用UI中的计算金额的方式统一进行再平衡
                foreach (var detail in importDetails)
                {
                    // Under EquallyWeighted each weight is the detail's share of the summed value.
                    // For example, values 1000 and 3000 give weights 0.25 and 0.75.
                    if (this.WeightType == WeightType.EquallyWeighted)
                    {
                        // 当股票总市值发生变化时，更新股票市值、权重
                        detail.MarketValue = detail.Amount * detail.BasePrice;
                        detail.Weight = detail.MarketValue / totalSum;
                    }
                    else
                    {
                        // 再平衡需要调仓才能权重相等
                        detail.Amount = Utility.Round(
                            (detail.RelativeWeight / totalWeight) * deltaMoney,
                            detail.BasePrice, detail.RoundType, 100);
                        detail.MarketValue = detail.Amount * detail.BasePrice;
                        detail.Weight = detail.MarketValue / deltaMoney;
                    }
                }
                // 没有异常才清空原始的Details，Add to Details
                Details.Clear();
                Details = importDetails;
                // needTip only suppresses the success message; warnings and errors are still
                // shown.
                if(needTip) AlphaTrade.MessageBox.Show(string.Format("成功导入投资组合磁盘数据至[{0}。", path), "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                // Any parse, index or lookup exception is shown with its message, and Details keep
                // their previous contents. The finally block closes the reader and the stream on
                // every path.
                AlphaTrade.MessageBox.Show(ex.Message + "请检查导入文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
                sr.Close();
                fs.Close();
            }

        }

        /// <summary>
        /// 使用BaseDate重新设置指数基础价格
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateIndexBasePrice()
        {
            // The index quote for BaseDate replaces IndexBasePrice only when it is non-zero;
            // otherwise the previous level is kept.
            int intDate = int.Parse(BaseDate.ToString("yyyyMMdd"));
            double indexPrice = QuoteHelper.GetLastPrice(this.Index.IndexCode, this.Index.MarketCode, intDate);
            if (indexPrice != 0)
            {
                this.IndexBasePrice = indexPrice;
            }
        }

        /// <summary>
        /// 根据Weight重新设置各个detail的amount
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateAfterRoundAmount()
        {
            // Share amounts are recomputed from market values or relative weights depending on
            // WeightType. Any WeightType other than the two handled here leaves the details
            // untouched.
            int intDate = int.Parse(BaseDate.ToString("yyyyMMdd"));
            // 更新基础价格
            if (this.WeightType == WeightType.EquallyWeighted)
            {
                // 刷新基础价格
                foreach (var detail in Details)
                {
                    // Prices are refreshed for BaseDate. A detail whose quote is 0 keeps its old
                    // MarketValue, while its BasePrice becomes 0.
                    detail.BasePrice = QuoteHelper.GetLastPrice(detail.StockCode, detail.MarketCode, intDate);
                    if (detail.BasePrice != 0)
                    {
                        detail.MarketValue = detail.Amount * detail.BasePrice;
                    }
                }
                // 总市值（舍入之前的）
                double totalSum = this.Details.Sum(d => d.MarketValue);
                // 舍入,并更新 Amount、MarketValue
                foreach (var detail in Details)
                {
                    detail.Weight = detail.MarketValue / totalSum;
                    // The amount is derived from the detail's own value and price, and the value
                    // is then recomputed from the whole amount.
                    detail.Amount = Utility.Round(detail.MarketValue, detail.BasePrice, detail.RoundType, 100);
                    detail.MarketValue = detail.Amount * detail.BasePrice;
                }
            }
            // 既要更新总市值也要更新开盘价
            else if (this.WeightType == WeightType.ZeroBetaWeighted)
            {
                // 重新计算total
                double total = this.IndexBasePrice * this.Amount * this.Index.Multiplier * this.Ratio;
                // This repeats the zero-beta arithmetic of UpdateDetailMarketValue but does not
                // refresh prices, so it uses whatever BasePrice the details already hold.
                double weightSum = this.Details.Sum(d => d.RelativeWeight);
                // 舍入之前刷新weight和市值、amount
                foreach (var detail in Details)
                {
                    detail.Weight = detail.RelativeWeight / weightSum;
                    detail.MarketValue = total * detail.Weight;
                    detail.Amount = Utility.Round(detail.MarketValue, detail.BasePrice, detail.RoundType, 100);
                    detail.MarketValue = detail.Amount * detail.BasePrice;
                }
            }
        }

        /// <summary>
        /// 刷新投资组合明细的基础价格
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDetailPrice()
        {
            // BasePrice is overwritten even when the quote is 0, and UpdateCommand relies on that
            // 0 to detect a missing price. Zero-beta values are not touched here;
            // UpdateDetailMarketValue rebuilds them.
            int intDate = int.Parse(BaseDate.ToString("yyyyMMdd"));
            foreach (var detail in Details)
            {
                detail.BasePrice = QuoteHelper.GetLastPrice(detail.StockCode, detail.MarketCode, intDate);
                if (detail.BasePrice != 0)
                {
                    if (this.WeightType == WeightType.EquallyWeighted)
                    {
                        detail.MarketValue = detail.Amount * detail.BasePrice;
                    }
                }
            }
        }

        /// <summary>
        /// 刷新投资组合明细的市值
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDetailMarketValue()
        {
            // Under EquallyWeighted each value is Amount × BasePrice; for example, 300 shares at
            // 8.2 give 2460.
            if (this.WeightType == WeightType.EquallyWeighted)
            {
                foreach (var detail in Details)
                {
                    detail.MarketValue = detail.Amount * detail.BasePrice;
                }
            }
            else if (this.WeightType == WeightType.ZeroBetaWeighted)
            {
                // 重新计算total
                double total = this.IndexBasePrice * this.Amount * this.Index.Multiplier * this.Ratio;
                // The target is split by relative weight. For example, IndexBasePrice 4000, Amount
                // 2, Multiplier 200 and Ratio 0.5 give 800,000, and relative weights 3 and 1 give
                // targets of 600,000 and 200,000. If every relative weight is 0, each Weight
                // becomes NaN from 0/0.
                double weightSum = this.Details.Sum(d => d.RelativeWeight);
                foreach (var detail in Details)
                {
                    // 舍入之前刷新weight和市值、amount
                    detail.Weight = detail.RelativeWeight / weightSum;
                    detail.MarketValue = total * detail.Weight;
                    // The rounded amount is stored, and the value is recomputed from it, so
                    // MarketValue can differ slightly from the target.
                    detail.Amount = Utility.Round(detail.MarketValue, detail.BasePrice, detail.RoundType, 100);
                    detail.MarketValue = detail.Amount * detail.BasePrice;
                }
            }
        }

        /// <summary>
        /// 刷新所有投资组合明细的权重，依赖于市值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDetailWeight()
        {
            // Weights are shares of the summed market value. A zero sum, for example when every
            // relative weight is 0, gives weights of 0; a NaN sum still gives NaN weights.
            double total = this.Details.Sum(d => d.MarketValue);
            foreach (var detail in Details)
            {
                // 重新计算权重
                detail.Weight = (total == 0) ? 0 : detail.MarketValue / total;
            }
        }

        #endregion
    }
}
