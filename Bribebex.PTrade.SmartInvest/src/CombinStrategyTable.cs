/*
 * A WPF templated control that shows the combined strategy held in
 * AIRobotContext.StrategyDetailInfo as a flat list of rows, and from that list starts saving, back
 * testing and deleting. OnApplyTemplate wires it together: it takes the two template buttons,
 * builds the rows, creates the back-test engine, subscribes handlers to six panels, registers
 * itself as the Combin publisher and creates the commands. Panel handlers usually return the
 * control to add mode and rebuild the rows from StrategyDetailInfo. DeleteItemCommand works the
 * other way: it resets the matching field in StrategyDetailInfo and publishes a *Reduce operation
 * under Combin so other panels can react. The m_addOrEdit and m_strFactorId pair, shared by the
 * handlers, decides whether the back test first saves a new factor and whether OpenCommand opens
 * in Edit or Query mode.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.WPF.Core;
using QUABERIX.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;

namespace Bribebex.PTrade.SmartInvest
{
    [TemplatePart(Name = "PART_btnStockChoose", Type = typeof(HsButton))]
    [TemplatePart(Name = "PART_btnBackTest", Type = typeof(HsButton))]
    public class CombinStrategyTable : ComponentBase,IDisposable
    {
        #region Declarations

        /// <summary>
        /// Created again on each OnApplyTemplate call, and StockChooseEvent is attached to it
        /// there. Dispose uses it only while IsRunning is true, to end the stock-choose run
        /// identified by m_strSrcId.
        /// </summary>
        private AIRobotBackTestEngine m_backTestEngine;

        /// <summary>
        /// Taken from the template part PART_btnStockChoose with an 'as' cast, so it is null if the
        /// template has no such part. Stock-choose results enable and disable it together with
        /// m_backTestButton.
        /// </summary>
        private HsButton m_StockChooseButton;

        /// <summary>
        /// The PART_btnBackTest template button. OnApplyTemplate relabels it for quick back testing
        /// when AIRobotStatic.IsCanBackTest is false, and StockChooseEvent re-enables it when a run
        /// finishes with result 1 or 2.
        /// </summary>
        private HsButton m_backTestButton;

        /// <summary>
        /// Communication id passed to EndBacktest when the control is disposed during a run.
        /// Dispose clears it to null afterwards.
        /// </summary>
        private string m_strSrcId;

        /// <summary>
        /// True means the next back test first saves StrategyDetailInfo as a new factor through
        /// SaveFactorInfo. The constructor sets it to true. Only a StrategyQuery from the strategy
        /// grid sets it to false, and every edit, delete or panel change sets it back to true.
        /// </summary>
        private bool m_addOrEdit;
        /// <summary>
        /// Factor id of a strategy loaded from the grid. It is null whenever the control is in add
        /// mode, and OpenCommand opens the parameter window in Edit mode when it is null and in
        /// Query mode otherwise.
        /// </summary>
        private string m_strFactorId;

        #endregion

        #region properties

        /// <summary>
        /// The rows shown in the table. RefreshDataSource rebuilds them in place with Clear and
        /// Add, so the collection instance must belong to this control.
        /// </summary>
        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<CombinStrategyViewModel> DataSource
        {
            get { return (ObservableCollection<CombinStrategyViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// The default collection in the metadata is one instance shared by every
        /// CombinStrategyTable. The constructor therefore gives each control its own collection, so
        /// that Clear and Add in one table do not change the rows of another.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
          DependencyProperty.Register("DataSource", typeof(ObservableCollection<CombinStrategyViewModel>)
             , typeof(CombinStrategyTable), new PropertyMetadata(new ObservableCollection<CombinStrategyViewModel>()));

        /// <summary>
        /// Takes the CombinStrategyViewModel row as its parameter. OnApplyTemplate replaces any
        /// value here with the command that resets the matching StrategyDetailInfo field.
        /// </summary>
        [Description("删除命令")]
        [Browsable(true)]
        public ICommand DeleteItemCommand
        {
            get { return (ICommand)GetValue(DeleteItemCommandProperty); }
            set
            {
                SetValue(DeleteItemCommandProperty, value);
            }
        }

        /// <summary>
        /// Registered without default metadata, so the command is null until OnApplyTemplate
        /// assigns it.
        /// </summary>
        public static readonly DependencyProperty DeleteItemCommandProperty =
            DependencyProperty.Register("DeleteItemCommand",
            typeof(ICommand), typeof(CombinStrategyTable));

        [Description("筛选命令")]
        [Browsable(true)]
        public ICommand StockChooseCommand
        {
            get { return (ICommand)GetValue(StockChooseCommandProperty); }
            set
            {
                SetValue(StockChooseCommandProperty, value);
            }
        }

        public static readonly DependencyProperty StockChooseCommandProperty =
            DependencyProperty.Register("StockChooseCommand",
            typeof(ICommand), typeof(CombinStrategyTable));

        /// <summary>
        /// OnApplyTemplate assigns this with a chain of checks. The chain ends in a saved factor
        /// and either a name dialog or a back-test detail window.
        /// </summary>
        [Browsable(true)]
        [Description("回测命令")]
        public ICommand BackTestCommand
        {
            get { return (ICommand)GetValue(BackTestCommandProperty); }
            set
            {
                SetValue(BackTestCommandProperty, value);
            }
        }

        /// <summary>
        /// No default metadata, so this is null before the template is applied.
        /// </summary>
        public static readonly DependencyProperty BackTestCommandProperty =
            DependencyProperty.Register("BackTestCommand",
            typeof(ICommand), typeof(CombinStrategyTable));

        /// <summary>
        /// True while a stock-choose run is in progress. Dispose ends the run only when it is true.
        /// StockChooseEvent clears it when a FactorStockChoose result of 1 or 2 arrives.
        /// </summary>
        [Browsable(true)]
        [Description("是否正在筛选")]
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set
            {
                SetValue(IsRunningProperty, value);
            }
        }

        /// <summary>
        /// The default is false, so a freshly created control never tries to end a run on Dispose.
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register("IsRunning",
            typeof(bool), typeof(CombinStrategyTable), new PropertyMetadata(false));

        /// <summary>
        /// Takes the parameter-window XAML file name as a string and passes it to
        /// PopStrategyModelParamSetting together with the current factor id.
        /// </summary>
        [Description("OpenCommand")]
        [Browsable(true)]
        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set
            {
                SetValue(OpenCommandProperty, value);
            }
        }

        public static readonly DependencyProperty OpenCommandProperty =
            DependencyProperty.Register("OpenCommand",
            typeof(ICommand), typeof(CombinStrategyTable));

        /// <summary>
        /// 综合回测配置显示模型类
        /// </summary>
        public class CombinStrategyViewModel : ViewModelBase
        {
            /// <summary>
            /// Selects which StrategyDetailInfo section DeleteItemCommand resets when the row is
            /// removed: the custom strategy, the model list, strategy, risk or entrust.
            /// </summary>
            public FactorElementType ElementType
            {
                get { return GetValue(() => ElementType); }
                set { SetValue(() => ElementType, value); }
            }
            /// <summary>
            /// Display text for the row. For strategy and entrust rows it is a localized format
            /// string filled with the field's value. For risk rows it is plain localized text, and
            /// for model and custom rows it is the name.
            /// </summary>
            public string FactorElement
            {
                get { return GetValue(() => FactorElement); }
                set { SetValue(() => FactorElement, value); }
            }
            /// <summary>
            /// Key that identifies the row. It holds the custom strategy id, the model id, or the
            /// literal StrategyDetailInfo field name that DeleteItemCommand switches on, so the two
            /// spellings must stay identical.
            /// </summary>
            public string FactorValue
            {
                get { return GetValue(() => FactorValue); }
                set { SetValue(() => FactorValue, value); }
            }
        }
        #endregion
        /// <summary>
        /// Overrides the default style key so WPF looks up the control template in the style keyed
        /// by this type. The PART_ buttons come from that template.
        /// </summary>
        static CombinStrategyTable()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CombinStrategyTable), new FrameworkPropertyMetadata(typeof(CombinStrategyTable)));
        }

        /// <summary>
        /// Ends the stock-choose run only when IsRunning is set, then clears the id and the flag. A
        /// second call therefore does nothing.
        /// </summary>
        public void Dispose()
        {
            if (IsRunning)
            {
                m_backTestEngine.EndBacktest(m_strSrcId, BackTestType.FactorStockChoose);
                m_strSrcId = null;
                IsRunning = false;
            }
        }

        #region Methods
        /// <summary>
        /// 综合回测模型表格类构造函数
        /// </summary>
        public CombinStrategyTable()
        {
            // SetCurrentValue gives this instance its own collection in place of the shared
            // metadata default, and it does so without replacing any binding set on DataSource.
            SetCurrentValue(DataSourceProperty, new ObservableCollection<CombinStrategyViewModel>());
            // A new table starts in add mode, so the first back test saves the configuration as a
            // new factor.
            m_addOrEdit = true;
        }


        /// <summary>
        /// 当用户配置变化时，更新表格类的数据源
        /// </summary>
        /// <param name="op"></param>
        /// <param name="param"></param>
        private void OnStrategyGridPublish(AIRobotOperation op, object param)
        {
            // Loading an existing strategy from the grid switches to query mode. The grid's
            // factor_id is kept so OpenCommand opens in Query mode and BackTestCommand skips the
            // save.
            if (op == AIRobotOperation.StrategyQuery)
            {
                m_addOrEdit = false;
                m_strFactorId = AIRobotContext.StrategyDetailInfo.factor_id;
                RefreshDataSource();
            }
            else if (op == AIRobotOperation.StockChoose)
            {
                // This handler listens to the StrategyGrid panel. A result published there enables
                // or disables both buttons. ResultNo 0 disables them, 1 or 2 enables them, and any
                // other value leaves them unchanged.
                StockChooseMessage smg = param as StockChooseMessage;
                if (smg.ResultNo == 0)
                {
                    m_StockChooseButton.IsEnabled = false;
                    m_backTestButton.IsEnabled = false;
                    return;
                }
                else if ((smg.ResultNo == 1) || (smg.ResultNo == 2))
                {
                    m_StockChooseButton.IsEnabled = true;
                    m_backTestButton.IsEnabled = true;
                    return;
                }
            }
            else if (op == AIRobotOperation.Delete)
            {
                m_addOrEdit = true;
                m_strFactorId = null;
            }
            else if (op == AIRobotOperation.ContentDetail)
            {
                m_addOrEdit = true;
                m_strFactorId = null;
                RefreshDataSource();
            }
        }
       

        /// <summary>
        /// 刷新数据源
        /// </summary>
        private void RefreshDataSource()
        {
            // Clearing first makes the method idempotent: calling it twice leaves one row per set
            // item, not duplicates. The rows follow the order of the checks below: custom
            // strategy, models, strategy fields, risk flags, entrust fields.
            DataSource.Clear();

            // A custom strategy row appears only when an id is set. The id goes into FactorValue
            // and the name into the display text.
            if (AIRobotContext.StrategyDetailInfo.custom_strategy_id != null)
            {
                CombinStrategyViewModel csmodel = new CombinStrategyViewModel();
                csmodel.ElementType = FactorElementType.TypeCustom;
                csmodel.FactorElement = AIRobotContext.StrategyDetailInfo.custom_strategy_name;
                csmodel.FactorValue = AIRobotContext.StrategyDetailInfo.custom_strategy_id;
                DataSource.Add(csmodel);
            }

            // One row is added per id in model_id_list, with the display name looked up through
            // GetModelName. OnModelPublish keeps the list at zero or one id.
            if (AIRobotContext.StrategyDetailInfo.model_id_list != null)
            {
                int iLen = AIRobotContext.StrategyDetailInfo.model_id_list.Count;
                for (var i = 0; i < iLen; i++)
                {
                    CombinStrategyViewModel model = new CombinStrategyViewModel();
                    model.ElementType = FactorElementType.TypeModel;
                    string modelId = AIRobotContext.StrategyDetailInfo.model_id_list[i];
                    model.FactorElement = AIRobotContext.GetModelName(modelId);
                    model.FactorValue = modelId;
                    DataSource.Add(model);
                }
            }
            // Numeric fields produce a row only when they are strictly greater than
            // AIRobotStatic.default_value_decimal. DeleteItemCommand resets a field to exactly
            // that value, so a deleted field drops out on the next rebuild.
            if (AIRobotContext.StrategyDetailInfo.strategy.pb_times_low > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel modell = new CombinStrategyViewModel();
                modell.ElementType = FactorElementType.TypeStrategy;
                // The localized format is filled with the field value. Lower bounds of pb and pe
                // use the _To text, and upper bounds use the _Restrict text.
                modell.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_To"), AIRobotContext.StrategyDetailInfo.strategy.pb_times_low);
                modell.FactorValue = "pb_times_low";
                DataSource.Add(modell);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.pb_times_high > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel modelh = new CombinStrategyViewModel();
                modelh.ElementType = FactorElementType.TypeStrategy;
                modelh.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict"),AIRobotContext.StrategyDetailInfo.strategy.pb_times_high);
                modelh.FactorValue = "pb_times_high";
                DataSource.Add(modelh);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.pe_times_low > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model5 = new CombinStrategyViewModel();
                model5.ElementType = FactorElementType.TypeStrategy;
                model5.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_To"),AIRobotContext.StrategyDetailInfo.strategy.pe_times_low);
                model5.FactorValue = "pe_times_low";
                DataSource.Add(model5);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.pe_times_high > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model6 = new CombinStrategyViewModel();
                model6.ElementType = FactorElementType.TypeStrategy;
                model6.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict"),AIRobotContext.StrategyDetailInfo.strategy.pe_times_high);
                model6.FactorValue = "pe_times_high";
                DataSource.Add(model6);
            }
            // Both total_value bounds are formatted with the same _Restrict text. The row's
            // FactorValue string still tells them apart for deletion.
            if (AIRobotContext.StrategyDetailInfo.strategy.total_value_low > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model7 = new CombinStrategyViewModel();
                model7.ElementType = FactorElementType.TypeStrategy;
                model7.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict"), AIRobotContext.StrategyDetailInfo.strategy.total_value_low);
                model7.FactorValue = "total_value_low";
                DataSource.Add(model7);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.total_value_high > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model8 = new CombinStrategyViewModel();
                model8.ElementType = FactorElementType.TypeStrategy;
                model8.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict"),AIRobotContext.StrategyDetailInfo.strategy.total_value_high);
                model8.FactorValue = "total_value_high";
                DataSource.Add(model8);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model9 = new CombinStrategyViewModel();
                model9.ElementType = FactorElementType.TypeStrategy;
                model9.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict23"),AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio);
                model9.FactorValue = "dividend_ratio";
                DataSource.Add(model9);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.transfer_ratio > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model10 = new CombinStrategyViewModel();
                model10.ElementType = FactorElementType.TypeStrategy;
                model10.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict24"),AIRobotContext.StrategyDetailInfo.strategy.transfer_ratio);
                model10.FactorValue = "transfer_ratio";
                DataSource.Add(model10);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.growing_forecast > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model11 = new CombinStrategyViewModel();
                model11.ElementType = FactorElementType.TypeStrategy;
                model11.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict25"),AIRobotContext.StrategyDetailInfo.strategy.growing_forecast);
                model11.FactorValue = "growing_forecast";
                DataSource.Add(model11);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.float_value > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model12 = new CombinStrategyViewModel();
                model12.ElementType = FactorElementType.TypeStrategy;
                model12.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict26"),AIRobotContext.StrategyDetailInfo.strategy.float_value);
                model12.FactorValue = "float_value";
                DataSource.Add(model12);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.naps > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model13 = new CombinStrategyViewModel();
                model13.ElementType = FactorElementType.TypeStrategy;
                model13.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict27"),AIRobotContext.StrategyDetailInfo.strategy.naps);
                model13.FactorValue = "naps";
                DataSource.Add(model13);
            }
            if (AIRobotContext.StrategyDetailInfo.strategy.roe > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model14 = new CombinStrategyViewModel();
                model14.ElementType = FactorElementType.TypeStrategy;
                model14.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict28"),AIRobotContext.StrategyDetailInfo.strategy.roe);
                model14.FactorValue = "roe";
                DataSource.Add(model14);
            }

            // The circulation upper bound uses the _Cap_Restrict text and its lower bound (next
            // block) uses _Cap_To.
            if (AIRobotContext.StrategyDetailInfo.strategy.circulation > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model15 = new CombinStrategyViewModel();
                model15.ElementType = FactorElementType.TypeStrategy;
                model15.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Cap_Restrict"),AIRobotContext.StrategyDetailInfo.strategy.circulation);
                model15.FactorValue = "circulation";
                DataSource.Add(model15);
            }

            if (AIRobotContext.StrategyDetailInfo.strategy.circulation_low > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model16 = new CombinStrategyViewModel();
                model16.ElementType = FactorElementType.TypeStrategy;
                model16.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Cap_To"),AIRobotContext.StrategyDetailInfo.strategy.circulation_low);
                model16.FactorValue = "circulation_low";
                DataSource.Add(model16);
            }
            // Risk flags are integers, and only the value 1 produces a row. The row text is fixed
            // localized text without the value. DeleteItemCommand resets a flag to 0 so it stops
            // matching.
            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma5_up == 1)
            {
                CombinStrategyViewModel model20 = new CombinStrategyViewModel();
                model20.ElementType = FactorElementType.TypeRisk;
                model20.FactorElement = AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Industry_MA5");
                model20.FactorValue = "indus_ma5_up";
                DataSource.Add(model20);
            }
            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma10_up == 1)
            {
                CombinStrategyViewModel model21 = new CombinStrategyViewModel();
                model21.ElementType = FactorElementType.TypeRisk;
                model21.FactorElement = AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Industry_MA10");
                model21.FactorValue = "indus_ma10_up";
                DataSource.Add(model21);
            }
            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma20_up == 1)
            {
                CombinStrategyViewModel model22 = new CombinStrategyViewModel();
                model22.ElementType = FactorElementType.TypeRisk;
                model22.FactorElement = AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Industry_MA20");
                model22.FactorValue = "indus_ma20_up";
                DataSource.Add(model22);
            }
            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma30_up == 1)
            {
                CombinStrategyViewModel model23 = new CombinStrategyViewModel();
                model23.ElementType = FactorElementType.TypeRisk;
                model23.FactorElement = AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Industry_MA30");
                model23.FactorValue = "indus_ma30_up";
                DataSource.Add(model23);
            }
            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma60_up == 1)
            {
                CombinStrategyViewModel model24 = new CombinStrategyViewModel();
                model24.ElementType = FactorElementType.TypeRisk;
                model24.FactorElement = AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Industry_MA60");
                model24.FactorValue = "indus_ma60_up";
                DataSource.Add(model24);
            }
            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma120_up == 1)
            {
                CombinStrategyViewModel model25 = new CombinStrategyViewModel();
                model25.ElementType = FactorElementType.TypeRisk;
                model25.FactorElement = AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Industry_MA120");
                model25.FactorValue = "indus_ma120_up";
                DataSource.Add(model25);
            }
            // Entrust fields use the same rule as strategy fields: a value above
            // default_value_decimal shows a row formatted with that value.
            if (AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model30 = new CombinStrategyViewModel();
                model30.ElementType = FactorElementType.TypeEntrust;
                model30.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict29"),AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio);
                model30.FactorValue = "buy_refer_ratio";
                DataSource.Add(model30);
            }
            if (AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model31 = new CombinStrategyViewModel();
                model31.ElementType = FactorElementType.TypeEntrust;
                model31.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict30"),AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio);
                model31.FactorValue = "profit_refer_ratio";
                DataSource.Add(model31);
            }
            if (AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model32 = new CombinStrategyViewModel();
                model32.ElementType = FactorElementType.TypeEntrust;
                model32.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict31"),AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio);
                model32.FactorValue = "loss_refer_ratio";
                DataSource.Add(model32);
            }
            if (AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model33 = new CombinStrategyViewModel();
                model33.ElementType = FactorElementType.TypeEntrust;
                model33.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict32"),AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio);
                model33.FactorValue = "capital_use_ratio";
                DataSource.Add(model33);
            }
            // capital_of_per_share gets its own row here. DeleteItemCommand resets it on its own,
            // unlike the capital_use_ratio and capital_of_transaction pair.
            if (AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model34 = new CombinStrategyViewModel();
                model34.ElementType = FactorElementType.TypeEntrust;
                model34.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict33"), AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share);
                model34.FactorValue = "capital_of_per_share";
                DataSource.Add(model34);
            }
            if (AIRobotContext.StrategyDetailInfo.entrust.max_position > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model35 = new CombinStrategyViewModel();
                model35.ElementType = FactorElementType.TypeEntrust;
                model35.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict34"),AIRobotContext.StrategyDetailInfo.entrust.max_position);
                model35.FactorValue = "max_position";
                DataSource.Add(model35);
            }
            if (AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model36 = new CombinStrategyViewModel();
                model36.ElementType = FactorElementType.TypeEntrust;
                model36.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict35"), AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction);
                model36.FactorValue = "capital_of_transaction";
                DataSource.Add(model36);
            }
            if (AIRobotContext.StrategyDetailInfo.entrust.hold_days > AIRobotStatic.default_value_decimal)
            {
                CombinStrategyViewModel model37 = new CombinStrategyViewModel();
                model37.ElementType = FactorElementType.TypeEntrust;
                model37.FactorElement = string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Restrict36"),AIRobotContext.StrategyDetailInfo.entrust.hold_days);
                model37.FactorValue = "hold_days";
                DataSource.Add(model37);
            }
        }

        /// <summary>
        /// 判断是否可以提交数据
        /// </summary>
        /// <returns></returns>
        private bool IsCanSubmit()
        {
            // Returns false if any of buy_refer_ratio, profit_refer_ratio, loss_refer_ratio or
            // hold_days is at or below default_value_decimal. The capital and position fields do
            // not take part in this check.
            bool result = false;

            if ((AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio <= AIRobotStatic.default_value_decimal)
                || (AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio <= AIRobotStatic.default_value_decimal)
                || (AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio <= AIRobotStatic.default_value_decimal)
                || ( AIRobotContext.StrategyDetailInfo.entrust.hold_days <= AIRobotStatic.default_value_decimal)
                )
            {
                return result;
            }

            return true;
        }

        /// <summary>
        /// 当用户配置变化时，更新表格类的数据源
        /// </summary>
        /// <param name="op"></param>
        /// <param name="param"></param>
        private void OnCustomStrategyPublish(AIRobotOperation op, object param)
        {
            // Only the Change operation is handled. Every path through it returns to add mode and
            // rebuilds the rows, so a changed selection is never treated as an already saved
            // factor.
            if (AIRobotOperation.Change == op)
            {
                // A param that is not a CustomStrategyVm gives null here and is treated like
                // clearing the custom strategy.
                CustomStrategyVm csvm = param as CustomStrategyVm;
                if (csvm == null)
                {
                    AIRobotContext.StrategyDetailInfo.custom_strategy_id = null;
                    AIRobotContext.StrategyDetailInfo.custom_strategy_name = null;
                    m_addOrEdit = true;
                    m_strFactorId = null;
                    RefreshDataSource();
                    return;
                }
                // Checking a custom strategy refreshes the rows and puts the panel back into add
                // mode.
                if (csvm.IsChecked)
                {
                    AIRobotContext.StrategyDetailInfo.custom_strategy_id = csvm.Id;
                    AIRobotContext.StrategyDetailInfo.custom_strategy_name = csvm.CustomStrategyName;
                    m_addOrEdit = true;
                    m_strFactorId = null;
                    RefreshDataSource();
                }
                else
                {
                    // Unchecking clears the custom strategy id and name, so RefreshDataSource
                    // drops the custom row and BackTestCommand runs the IsCanSubmit check again.
                    AIRobotContext.StrategyDetailInfo.custom_strategy_id = null;
                    AIRobotContext.StrategyDetailInfo.custom_strategy_name = null;
                    m_addOrEdit = true;
                    m_strFactorId = null;
                    RefreshDataSource();
                }
            }
        }
        
       
        /// <summary>
        /// 当用户配置变化时，更新表格类的数据源
        /// </summary>
        /// <param name="op"></param>
        /// <param name="param"></param>
        private void OnStrategyElementPublish(AIRobotOperation op, object param)
        {
            // The param is ignored. The rows are rebuilt from whatever the strategy panel has
            // already written into StrategyDetailInfo.
            if (op == AIRobotOperation.Change)
            {
                m_addOrEdit = true;
                m_strFactorId = null;
                RefreshDataSource();
            }
        }

        /// <summary>
        /// 当用户配置变化时，更新表格类的数据源
        /// </summary>
        /// <param name="op"></param>
        /// <param name="param"></param>
        private void OnRiskElementPublish(AIRobotOperation op, object param)
        {
            // Same as the strategy handler: the param is ignored and the rows are rebuilt from the
            // shared risk settings.
            if (op == AIRobotOperation.Change)
            {
                m_addOrEdit = true;
                m_strFactorId = null;
                RefreshDataSource();
            }
        }

       
        /// <summary>
        /// 当用户配置变化时，更新表格类的数据源
        /// </summary>
        /// <param name="op"></param>
        /// <param name="param"></param>
        private void OnModelPublish(AIRobotOperation op, object param)
        {

            if (op == AIRobotOperation.Change)
            {
                // At most one model is kept. The list is cleared and the id is added back only if
                // param is a non-null string. With an empty list, BackTestCommand stops at the
                // no-model message.
                string id = param as string;
                AIRobotContext.StrategyDetailInfo.model_id_list.Clear();
                if (id != null)
                {
                    AIRobotContext.StrategyDetailInfo.model_id_list.Add(id);
                }
                m_addOrEdit = true;
                m_strFactorId = null;
                RefreshDataSource();
            }
        }
     
        /// <summary>
        /// 当用户配置变化时，更新表格类的数据源
        /// </summary>
        /// <param name="op"></param>
        /// <param name="param"></param>
        private void OnEntrustElementPublish(AIRobotOperation op, object param)
        {
            // Rebuilds the rows after any entrust change. IsCanSubmit reads the same entrust
            // fields when the back test starts.
            if (op == AIRobotOperation.Change)
            {
                m_addOrEdit = true;
                m_strFactorId = null;
                RefreshDataSource();
            }
        }

        /// <summary>
        /// 筛选结果通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StockChooseEvent(object sender, StockChooseMessage e)
        {

            // The engine raises this event outside the control's dispatcher context, so the work
            // is posted with BeginInvoke before buttons and the IsRunning dependency property are
            // touched. An empty argument array is passed because the Action takes no parameters.
            Dispatcher.BeginInvoke(new Action(
              () =>
              {
                  // Only FactorStockChoose results are handled, and results of other back-test
                  // types are ignored.
                  if (e.ResultType == BackTestType.FactorStockChoose)
                  {
                      // ResultNo -1 shows the engine's ResultInfo text in a popup and stops there.
                      // IsRunning and the buttons are left as they are.
                      if (e.ResultNo == -1)
                      {
                          MessageBox.Info(e.ResultInfo, AIRobotLanguageResource.Instance.Find("Popup_Title"));

                          return;
                      }
                      else if ((e.ResultNo == 1) || (e.ResultNo == 2))
                      {

                          // A finished run (1 or 2) re-enables the back-test button and clears
                          // IsRunning. The message is then republished under the Combin panel so
                          // other panels can react to the result.
                          m_backTestButton.IsEnabled = true;
                          IsRunning = false;
                          AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.StockChoose, e);
                      }
                  }
              }
                ), new object[0]);


        }

        /// <summary>
        /// 创建通讯ID
        /// </summary>
        /// <returns></returns>
        private string CreateSrcId()
        {
            // A new GUID string on every call. BackTestCommand uses it as the factor_name of a
            // newly saved factor, so each save gets a distinct name.
            Guid newId = Guid.NewGuid();
            return newId.ToString();
        }
      
        /// <summary>
        /// WPF对控件的初始化
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Everything below runs each time the template is applied, including creating the
            // engine, adding observers and creating the commands.
            base.OnApplyTemplate();
            // The 'as' casts leave the fields null when the template does not provide the named
            // parts.
            this.m_StockChooseButton = GetTemplateChild("PART_btnStockChoose") as HsButton;
            this.m_backTestButton = GetTemplateChild("PART_btnBackTest") as HsButton;

            // When full back testing is not allowed, the button is relabelled as a quick back
            // test. BackTestCommand then saves the factor and shows the name dialog in place of
            // the back-test window.
            if ((!AIRobotStatic.IsCanBackTest) && (m_backTestButton != null))
            {
                this.m_backTestButton.Content = AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_QuickBackTest");
            }

            // Builds the first set of rows from StrategyDetailInfo before any panel has published
            // a change.
            RefreshDataSource();
            m_backTestEngine = new AIRobotBackTestEngine();
            // Removing the handler before adding it keeps this handler attached at most once to
            // the engine.
            m_backTestEngine.StockChooseEvent -= StockChooseEvent;
            m_backTestEngine.StockChooseEvent += StockChooseEvent;

            // Each panel's published operations are routed to the handler listed for that panel.
            // Most of these handlers rebuild the rows, and the StrategyGrid and CustomStrategy
            // handlers also change the shared state.
            AIRobotContext.AddObserver(AIRobotPanel.Model, OnModelPublish);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyElement, OnStrategyElementPublish);
            AIRobotContext.AddObserver(AIRobotPanel.RiskElement, OnRiskElementPublish);
            AIRobotContext.AddObserver(AIRobotPanel.EntrustElement, OnEntrustElementPublish);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, OnStrategyGridPublish);
            AIRobotContext.AddObserver(AIRobotPanel.CustomStrategy, OnCustomStrategyPublish);

            // Registers Combin as a publishing panel. This control publishes StockChoose, the
            // *Reduce operations and FundAllotAllCheck under it.
            AIRobotContext.RegisterPublish(AIRobotPanel.Combin);
            this.BackTestCommand = new RelayCommand(
            () =>
            {
                // The checks below run in order, and each failing check shows a message and
                // returns before anything is saved. This first check refuses a second back test
                // while AIRobotContext reports it cannot add another pop window.
                if (!AIRobotContext.IsCanAddPopWindow())
                {
                    MessageBox.Info(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Already_Combin"), AIRobotLanguageResource.Instance.Find("Popup_Title"));

                    return;
                }
                if (AIRobotContext.StrategyDetailInfo.model_id_list.Count <= 0)
                {
                    MessageBox.Info(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_NoModel"), AIRobotLanguageResource.Instance.Find("Popup_Title"));
                    return;
                }
                // Only the first model id is checked, and Convert.ToInt32 throws FormatException
                // if that id is not numeric.
                string strChooseModelId = AIRobotContext.StrategyDetailInfo.model_id_list[0];
                int id = System.Convert.ToInt32(strChooseModelId);
                // The id picks the permission flag by range: 60 or below checks
                // IsFirstStrategyVisible, 61 to 120 checks the second flag, and 121 to 180 checks
                // the third. For example, id 75 is refused when IsSecondStrategyVisible is false.
                // Ids above 180 pass this check.
                if (((( id <= 60) && !AIRobotStatic.IsFirstStrategyVisible)) ||
                    ((id > 60) && (id <= 120) && !AIRobotStatic.IsSecondStrategyVisible) ||
                    ((id > 120) && (id <= 180) && !AIRobotStatic.IsThirdStrategyVisible)
                    )
                {
                    MessageBox.Error(string.Format(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_NoModelPer_Desc148"), AIRobotContext.GetModelName(strChooseModelId)), AIRobotLanguageResource.Instance.Find("Question_Title"));

                    return;
                }
                // The entrust completeness check applies only when no custom strategy is selected.
                // Answering Yes publishes FundAllotAllCheck, but the command still returns without
                // starting.
                if ((AIRobotContext.StrategyDetailInfo.custom_strategy_id == null) && (!IsCanSubmit()))
                {
                    if (MessageBox.Confirm(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_TradePara_Desc"), AIRobotLanguageResource.Instance.Find("Popup_Title")) == MessageBoxResult.Yes)
                    {
                        AIRobotContext.Publish(AIRobotPanel.Combin,AIRobotOperation.FundAllotAllCheck,null);
                    }
                   
                    return;
                }
                // A bound pair is compared only when both sides differ from default_value_decimal.
                // If the high value is not above the low one (for example high 2 and low 3), the
                // user must confirm. Any answer other than Yes cancels the command.
                if (AIRobotContext.StrategyDetailInfo.strategy.pb_times_high != AIRobotStatic.default_value_decimal
                    && AIRobotContext.StrategyDetailInfo.strategy.pb_times_low != AIRobotStatic.default_value_decimal)
                {
                    if (AIRobotContext.StrategyDetailInfo.strategy.pb_times_high <= AIRobotContext.StrategyDetailInfo.strategy.pb_times_low)
                    {
                        if (MessageBox.Confirm(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_PB_Desc"), AIRobotLanguageResource.Instance.Find("Popup_Title")) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }
                }

                // Same pair rule for the pe bounds. An inverted or equal range needs confirmation
                // before the command goes on.
                if (AIRobotContext.StrategyDetailInfo.strategy.pe_times_high != AIRobotStatic.default_value_decimal
                    && AIRobotContext.StrategyDetailInfo.strategy.pe_times_low != AIRobotStatic.default_value_decimal)
                {
                    if (AIRobotContext.StrategyDetailInfo.strategy.pe_times_high <= AIRobotContext.StrategyDetailInfo.strategy.pe_times_low)
                    {
                        if (MessageBox.Confirm(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_PE_Desc"), AIRobotLanguageResource.Instance.Find("Popup_Title")) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }
                }
                // Same pair rule for the total_value bounds.
                if (AIRobotContext.StrategyDetailInfo.strategy.total_value_high != AIRobotStatic.default_value_decimal
                     && AIRobotContext.StrategyDetailInfo.strategy.total_value_low != AIRobotStatic.default_value_decimal)
                {
                    if (AIRobotContext.StrategyDetailInfo.strategy.total_value_high <= AIRobotContext.StrategyDetailInfo.strategy.total_value_low)
                    {
                        if (MessageBox.Confirm(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_TotalCap_Desc"), AIRobotLanguageResource.Instance.Find("Popup_Title")) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }
                }
                // circulation is the upper value of this pair and circulation_low the lower one.
                if (AIRobotContext.StrategyDetailInfo.strategy.circulation != AIRobotStatic.default_value_decimal
                     && AIRobotContext.StrategyDetailInfo.strategy.circulation_low != AIRobotStatic.default_value_decimal)
                {
                    // The circulation pair is compared like the other pairs: the prompt appears
                    // when circulation is not above circulation_low.
                    if (AIRobotContext.StrategyDetailInfo.strategy.circulation <= AIRobotContext.StrategyDetailInfo.strategy.circulation_low)
                    {
                        if (MessageBox.Confirm(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_FloatCap_Desc"), AIRobotLanguageResource.Instance.Find("Popup_Title")) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }
                }
                
                // In add mode the configuration is saved as a new factor under a fresh GUID name.
                // The returned factor_id is written back into StrategyDetailInfo, and the later
                // steps read it from there.
                if (m_addOrEdit)
                {
                    AIRobotContext.StrategyDetailInfo.factor_name = CreateSrcId();
                    AIRobotApiResult<StrategyFactorIdInfo> api =
                    AIRobotStatic.Api.SaveFactorInfo(AIRobotContext.StrategyDetailInfo);
                    // A non-zero ErrorNo shows the localized failure text with the API's ErrorInfo
                    // appended and stops before any window opens.
                    if (api.ErrorNo != 0)
                    {
                        MessageBox.Error(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Add_Failed") + api.ErrorInfo, AIRobotLanguageResource.Instance.Find("Question_Title"));
                        return;
                    }
                    AIRobotContext.StrategyDetailInfo.factor_id = api.Result.factor_id;
                }
                // Without back-test permission, the factor is named through a modal
                // NewFactorNameWindow owned by the main window. A success message appears only if
                // the dialog returns true, and the command ends here either way.
                if (!AIRobotStatic.IsCanBackTest)
                {
                    NewFactorNameWindow newFactorWnd = new NewFactorNameWindow(AIRobotContext.StrategyDetailInfo);
                    newFactorWnd.Owner = QuaberixContext.MainWidow;
                    newFactorWnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (newFactorWnd.ShowDialog() == true)
                    {
                        MessageBox.Success(AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Add_OK"), AIRobotLanguageResource.Instance.Find("Success_Title"));
                    }
                    return;
                }
                // An empty table starts no back test, even after the save above.
                if (DataSource.Count <= 0)
                {
                    return;
                }
                List<ContentNameType> contents = new List<ContentNameType>();
                // The window title falls back to the localized combined back-test text when no
                // custom strategy name is set.
                string strFactorName = (AIRobotContext.StrategyDetailInfo.custom_strategy_name == null)
                    ? AIRobotLanguageResource.Instance.Find("CombinStrategyTable_StrategyAssemble_Combin_BackTest")
                    : AIRobotContext.StrategyDetailInfo.custom_strategy_name;
                string strFactorId = AIRobotContext.StrategyDetailInfo.factor_id;

                // Opens a non-modal FactorBackTest detail window with an empty content list and
                // the factor id saved or loaded above.
                var wnd = new PopStrategyBackTestDetail(null, AIRobotContext.StrategyDetailInfo, BackTestType.FactorBackTest, contents, null
                    , strFactorName, strFactorId, null)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                // The window is registered with AIRobotContext before Show. IsCanAddPopWindow,
                // which is checked at the start of this command, reads that registry.
                AIRobotContext.AddPopWindow(wnd);
                wnd.Show();

            });

            DeleteItemCommand = new RelayCommand<CombinStrategyViewModel>((item) =>
            {
                // Any deletion changes the configuration, so the control goes back to add mode and
                // the next back test saves a new factor.
                m_addOrEdit = true;
                m_strFactorId = null;
                // The row is removed directly. The matching StrategyDetailInfo field is reset
                // below so that a later RefreshDataSource does not bring the row back.
                DataSource.Remove(item);
                if (item.ElementType == FactorElementType.TypeModel)
                {
                    // The whole model list is cleared, which holds because OnModelPublish keeps it
                    // at one id at most. The removed id is published so the model panel can
                    // update.
                    AIRobotContext.StrategyDetailInfo.model_id_list.Clear();
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.ModelReduce, item.FactorValue);
                }
                else if(item.ElementType == FactorElementType.TypeCustom)
                {
                    // Clearing the custom strategy makes IsCanSubmit apply again on the next back
                    // test.
                    AIRobotContext.StrategyDetailInfo.custom_strategy_id = null;
                    AIRobotContext.StrategyDetailInfo.custom_strategy_name = null;
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.CustomReduce, null);
                }
                else if (item.ElementType == FactorElementType.TypeStrategy)
                {
                   
                    // Cases must match the FactorValue strings set in RefreshDataSource. An
                    // unmatched key resets nothing, but StrategyReduce is still published.
                    string str = item.FactorValue;
                    switch (str)
                    {
                        case "pb_times_low":
                            AIRobotContext.StrategyDetailInfo.strategy.pb_times_low = AIRobotStatic.default_value_decimal;
                            break;
                        case "pb_times_high":
                            AIRobotContext.StrategyDetailInfo.strategy.pb_times_high = AIRobotStatic.default_value_decimal;
                            break;
                        case "pe_times_low":
                            AIRobotContext.StrategyDetailInfo.strategy.pe_times_low = AIRobotStatic.default_value_decimal;
                            break;
                        case "pe_times_high":
                            AIRobotContext.StrategyDetailInfo.strategy.pe_times_high = AIRobotStatic.default_value_decimal;
                            break;
                        case "total_value_low":
                            AIRobotContext.StrategyDetailInfo.strategy.total_value_low = AIRobotStatic.default_value_decimal;
                            break;
                        case "total_value_high":
                            AIRobotContext.StrategyDetailInfo.strategy.total_value_high = AIRobotStatic.default_value_decimal;
                            break;
                        case "dividend_ratio":
                            AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio = AIRobotStatic.default_value_decimal;
                            break;
                        case "transfer_ratio":
                            AIRobotContext.StrategyDetailInfo.strategy.transfer_ratio  = AIRobotStatic.default_value_decimal;
                            break;
                        case "growing_forecast":
                            AIRobotContext.StrategyDetailInfo.strategy.growing_forecast = AIRobotStatic.default_value_decimal;
                            break;
                        case "float_value":
                            AIRobotContext.StrategyDetailInfo.strategy.float_value = AIRobotStatic.default_value_decimal;
                            break;
                        case "naps":
                            AIRobotContext.StrategyDetailInfo.strategy.naps = AIRobotStatic.default_value_decimal;
                            break;
                        case "roe":
                            AIRobotContext.StrategyDetailInfo.strategy.roe = AIRobotStatic.default_value_decimal;
                            break;
                        case "circulation":
                            AIRobotContext.StrategyDetailInfo.strategy.circulation = AIRobotStatic.default_value_decimal;
                            break;
                        case "circulation_low":
                            AIRobotContext.StrategyDetailInfo.strategy.circulation_low = AIRobotStatic.default_value_decimal;
                            break;
                    }
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.StrategyReduce, item.FactorValue);
                }
                else if (item.ElementType == FactorElementType.TypeRisk)
                {
                    string str = item.FactorValue;
                   
                    switch (str)
                    {
                        case "indus_ma5_up":
                            // Risk flags are reset to 0, so the == 1 test in RefreshDataSource no
                            // longer adds the row.
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma5_up = 0;
                            break;
                        case "indus_ma10_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma10_up = 0;
                            break;
                        case "indus_ma20_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma20_up = 0;
                            break;
                        case "indus_ma30_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma30_up = 0;
                            break;
                        case "indus_ma60_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma60_up = 0;
                            break;
                        case "indus_ma120_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma120_up = 0;
                            break;
                    }
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.RiskReduce, item.FactorValue);
                }
                else if (item.ElementType == FactorElementType.TypeEntrust)
                {
                    string str = item.FactorValue;
                    switch (str)
                    {
                        case "buy_refer_ratio":
                            AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio = AIRobotStatic.default_value_decimal;
                            break;
                        case "capital_use_ratio":
                            AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = AIRobotStatic.default_value_decimal;
                            // capital_use_ratio and capital_of_transaction are deleted as a pair.
                            // Removing one also removes the other's row, resets its value and
                            // publishes FundAllotReduce for it. The break right after Remove stops
                            // the foreach before it moves past a changed collection, which would
                            // throw InvalidOperationException.
                            foreach (CombinStrategyViewModel vm in DataSource)
                            {
                                if (vm.FactorValue == "capital_of_transaction")
                                {
                                    DataSource.Remove(vm);
                                    AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = AIRobotStatic.default_value_decimal;

                                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.FundAllotReduce, vm.FactorValue);
                                    break;
                                }
                            }
                            break;
                        case "profit_refer_ratio":
                            AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio = AIRobotStatic.default_value_decimal;
                            break;
                        case "loss_refer_ratio":
                            AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio = AIRobotStatic.default_value_decimal;
                            break;
                        case "capital_of_per_share":
                            AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share = AIRobotStatic.default_value_decimal;
                            break;
                        case "max_position":
                            AIRobotContext.StrategyDetailInfo.entrust.max_position = AIRobotStatic.default_value_decimal;
                            break;
                        case "capital_of_transaction":
                            AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = AIRobotStatic.default_value_decimal;
                            // The mirror of the capital_use_ratio case: deleting
                            // capital_of_transaction also removes the capital_use_ratio row and
                            // resets that field.
                            foreach (CombinStrategyViewModel vm in DataSource)
                            {
                                if (vm.FactorValue == "capital_use_ratio")
                                {
                                    DataSource.Remove(vm);
                                    AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = AIRobotStatic.default_value_decimal;

                                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.FundAllotReduce, vm.FactorValue);
                                    break;
                                }
                            }
                            break;
                        case "hold_days":
                            AIRobotContext.StrategyDetailInfo.entrust.hold_days = AIRobotStatic.default_value_decimal;
                            break;
                    }
                    // FundAllotReduce is published for the deleted item itself. When a capital
                    // pair is deleted, two such messages go out: one for the partner and one here.
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.FundAllotReduce, item.FactorValue);
                }
            });

            this.OpenCommand = new RelayCommand<string>(
            (strXamlFile) =>
            {
                // When IsVisibleStrategyModel is 0, the command does nothing.
                if (AIRobotContext.IsVisibleStrategyModel == 0)
                {
                    return;
                }
                bool openWindow;
                AIRobotOperation op = AIRobotOperation.None;
                // A null factor id means add mode, so the parameter window opens for editing. A
                // loaded factor id opens it in Query mode.
                if (m_strFactorId == null)
                {
                    op = AIRobotOperation.Edit;
                }
                else
                {
                    op = AIRobotOperation.Query;
                }
                // The window's constructor reports through openWindow whether it should be shown.
                // The window is shown modally and centred on screen only when that flag is true.
                PopStrategyModelParamSetting popWindow = new PopStrategyModelParamSetting(strXamlFile, m_strFactorId, op, out openWindow)
                {
                    Owner = QuaberixContext.MainWidow
                };
                if (openWindow)
                {
                    popWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    popWindow.ShowDialog();
                }
            });
        }

        #endregion
    }
}
