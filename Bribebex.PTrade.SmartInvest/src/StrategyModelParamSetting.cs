/*
 * Backs a dialog for viewing, adding or editing a strategy model's screening parameters.
 * OpenStrategyModel records the operation and fills m_modelDetail, either from a server query
 * (Edit, Query) or as a new empty object (Add). It must run before the control loads, because
 * OnLoaded reads both fields. OnLoaded then finds the template's numeric and check-box parts,
 * copies m_modelDetail into them unless adding, and disables them for Query. SaveStrategyModel
 * copies the controls back into the same m_modelDetail object and sends it to the add or modify
 * API, depending on the stored operation.
 */
using System;
using System.Windows;
using TORREBEX.WPF.Controls;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 策略模型参数设置对话框
    /// </summary>
    public class StrategyModelParamSetting : QUABERIX.Core.ComponentBase
    {
        /// <summary>
        /// Points the default style key at this type, so WPF looks up the style, and with it the
        /// control template, keyed to StrategyModelParamSetting. Without this, the base class's
        /// style would apply, and the named parts OnLoaded searches for would have to exist in that
        /// template instead.
        /// </summary>
        static StrategyModelParamSetting()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyModelParamSetting), new FrameworkPropertyMetadata(typeof(StrategyModelParamSetting)));
        }

        /// <summary>
        /// 初始化策略模型窗口
        /// </summary>
        /// <param name="modelId">模型Id</param>
        /// <param name="operation">操作类型</param>
        public bool OpenStrategyModel(string modelId, string factorId, AIRobotOperation operation)
        {
            // Returns false only when an Edit or Query lookup reports a nonzero ErrorNo, after
            // showing the server's error text. Add, or any other operation value, returns true.
            // Any other value also leaves m_modelDetail as it was.
            m_operation = operation;
            if (operation == AIRobotOperation.Edit)
            {
                // Edit looks the model up by modelId. OnLoaded later shows that same id, converted
                // to int, in the disabled id box.
                m_modelId = modelId;
                AIRobotApiResult<StrategyModelDetailInfo> result;
                result = AIRobotStatic.Api.QueryStrategyModel(modelId);
                // ErrorNo 0 is treated as success. Any other value, positive or negative, takes
                // the error branch and leaves m_modelDetail unchanged.
                if (result.ErrorNo == 0)
                {
                    m_modelDetail = result.Result;
                }
                else
                {
                    Bribebex.WPF.Core.MessageBox.Error("策略模型信息查询出错：" + result.ErrorInfo, "信息查询失败");
                    return false;
                }
            }
            else if (operation == AIRobotOperation.Query)
            {
                m_modelId = modelId;
                AIRobotApiResult<StrategyModelDetailInfo> result;
                // Query fetches through the back-test endpoint, keyed by factorId rather than
                // modelId. modelId is still stored, only so OnLoaded can display it in the
                // disabled id box.
                result = AIRobotStatic.Api.QueryBackTestStrategyModel(factorId);
                if (result.ErrorNo == 0)
                {
                    m_modelDetail = result.Result;
                }
                else
                {
                    Bribebex.WPF.Core.MessageBox.Error("策略模型信息查询出错：" + result.ErrorInfo, "信息查询失败");
                    return false;
                }
            }
            else if (operation == AIRobotOperation.Add)
            {
                m_modelId = modelId;
                // Add starts from a default StrategyModelDetailInfo. OnLoaded does not copy it
                // into the controls for Add, so the boxes keep their template defaults. Only the
                // id box is prefilled, from modelId.
                m_modelDetail = new StrategyModelDetailInfo();
            }
            return true;
        }
        /// <summary>
        /// 保存策略模型
        /// </summary>
        public AIRobotApiResult<StrategyModelIdInfo> SaveStrategyModel()
        {
            // Each control value is unwrapped through Value.Value. An unset value, or a template
            // part that was never found, throws here. The catch turns any such exception into an
            // ErrorNo -1 result without calling the API. Fields written before the failing line
            // remain changed in m_modelDetail.
            try
            {
                // The cast to int drops the fraction toward zero. For example, a box showing 12.9
                // saves model_id 12.
                m_modelDetail.model_id = (int)m_txtModelId.Value.Value;
                // change_ratio is taken from the Low box, which is the same box OnLoaded fills
                // from change_ratio. A loaded value therefore round-trips unchanged.
                m_modelDetail.change_ratio = m_txtChangeRatioLow.Value.Value;
                m_modelDetail.change_ratio_high = m_txtChangeRatioHigh.Value.Value;
                m_modelDetail.change_ratio_low = m_txtChangeRatioHigh.Value.Value;
                // turnover_days is not read from any control. Every save sends 5, and OnLoaded
                // never displays this field.
                m_modelDetail.turnover_days = 5;
                // turnover_avg pairs with the Low turnover box, both here and in OnLoaded.
                m_modelDetail.turnover_avg = m_txtTurnoverLow.Value.Value;
                m_modelDetail.pe_times = m_txtPEFilter.Value.Value;
                m_modelDetail.pb_times = m_txtPBFilter.Value.Value;
                // close and each close_maN field pair with their Monitor box. OnLoaded fills those
                // boxes from the same fields.
                m_modelDetail.close = m_txtCloseMonitor.Value.Value;
                m_modelDetail.close_ma5 = m_txtMA5Monitor.Value.Value;
                m_modelDetail.close_ma5_high = m_txtMA5Up.Value.Value;
                m_modelDetail.close_ma5_low = m_txtMA5Up.Value.Value;
                m_modelDetail.close_ma10 = m_txtMA10Monitor.Value.Value;
                m_modelDetail.close_ma10_high = m_txtMA10Up.Value.Value;
                m_modelDetail.close_ma10_low = m_txtMA10Up.Value.Value;
                m_modelDetail.close_ma20 = m_txtMA20Monitor.Value.Value;
                m_modelDetail.close_ma20_high = m_txtMA20Up.Value.Value;
                m_modelDetail.close_ma20_low = m_txtMA20Up.Value.Value;
                m_modelDetail.close_ma30 = m_txtMA30Monitor.Value.Value;
                m_modelDetail.close_ma30_high = m_txtMA30Up.Value.Value;
                m_modelDetail.close_ma30_low = m_txtMA30Up.Value.Value;
                m_modelDetail.close_ma60 = m_txtMA60Monitor.Value.Value;
                m_modelDetail.close_ma60_high = m_txtMA60Up.Value.Value;
                m_modelDetail.close_ma60_low = m_txtMA60Up.Value.Value;
                m_modelDetail.close_ma120 = m_txtMA120Monitor.Value.Value;
                m_modelDetail.close_ma120_high = m_txtMA120Up.Value.Value;
                m_modelDetail.close_ma120_low = m_txtMA120Up.Value.Value;
            }
            catch
            {
                // A -1 ErrorNo with this message tells the caller the controls could not be read.
                // No server call was made.
                return new AIRobotApiResult<StrategyModelIdInfo>(-1, "参数转换出错");
            }
            // Check boxes are stored as 1 or 0. OnLoaded shows a box as checked only when the
            // stored value is exactly 1, so a stored 2 displays unchecked and is saved back as 0.
            // These reads sit outside the try, so a null IsChecked throws to the caller instead of
            // becoming the -1 result.
            m_modelDetail.indiv_ma5_up = m_chkIndivMA5.IsChecked.Value ? 1 : 0;
            m_modelDetail.indiv_ma10_up = m_chkIndivMA10.IsChecked.Value ? 1 : 0;
            m_modelDetail.indiv_ma20_up = m_chkIndivMA20.IsChecked.Value ? 1 : 0;
            m_modelDetail.indiv_ma30_up = m_chkIndivMA30.IsChecked.Value ? 1 : 0;
            m_modelDetail.indiv_ma60_up = m_chkIndivMA60.IsChecked.Value ? 1 : 0;
            m_modelDetail.indiv_ma120_up = m_chkIndivMA120.IsChecked.Value ? 1 : 0;
            m_modelDetail.indus_ma5_up = m_chkIndusMA5.IsChecked.Value ? 1 : 0;
            m_modelDetail.indus_ma10_up = m_chkIndusMA10.IsChecked.Value ? 1 : 0;
            m_modelDetail.indus_ma20_up = m_chkIndusMA20.IsChecked.Value ? 1 : 0;
            m_modelDetail.indus_ma30_up = m_chkIndusMA30.IsChecked.Value ? 1 : 0;
            m_modelDetail.indus_ma60_up = m_chkIndusMA60.IsChecked.Value ? 1 : 0;
            m_modelDetail.indus_ma120_up = m_chkIndusMA120.IsChecked.Value ? 1 : 0;
            // Only Add and Edit reach the server. Add sends whatever id the user typed into the
            // enabled id box. Edit sends the disabled box's value, which OnLoaded set from the
            // modelId passed to OpenStrategyModel.
            if (this.m_operation == AIRobotOperation.Add)
            {
                return AIRobotStatic.Api.AddStrategyModel(m_modelDetail);
            }
            else if (this.m_operation == AIRobotOperation.Edit)
            {
                return AIRobotStatic.Api.ModStrategyModel(m_modelDetail);
            }
            // Query, and any other operation, returns null rather than a result object. Callers
            // must check for null before reading ErrorNo.
            return null;
        }

        /// <summary>
        /// The base template is applied first, which GetTemplateChild depends on. The part lookups
        /// themselves run later, in the Loaded handler attached here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.Loaded += OnLoaded;
        }
        /// <summary>
        /// Binds template parts to fields and fills them. It relies on OpenStrategyModel having
        /// already set m_operation, m_modelId and m_modelDetail. GetTemplateChild combined with
        /// "as" yields null when a named part is absent or of another type, and the assignments
        /// that follow then throw.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_txtModelId = GetTemplateChild("XEfJfp0v7D") as HsNumericUpDown;
            // The id is editable only when adding. For Edit and Query, the box shows an id that
            // cannot be changed.
            if (this.m_operation == AIRobotOperation.Add)
            {
                m_txtModelId.IsEnabled = true;
            }
            else
            {
                m_txtModelId.IsEnabled = false;
            }
            // Convert.ToInt32 returns 0 for a null m_modelId and throws FormatException for text
            // that is not an integer, such as "12a". This line runs for every operation, including
            // Add.
            m_txtModelId.Value = Convert.ToInt32(this.m_modelId);
            // Each name must match the x:Name of a part in this control's template. The names are
            // opaque keys, so a renamed part leaves the field null.
            m_txtChangeRatioLow = GetTemplateChild("ImWfWE4w2A") as HsNumericUpDown;
            m_txtChangeRatioHigh = GetTemplateChild("fvkfQs350X") as HsNumericUpDown;
            m_txtTurnoverLow = GetTemplateChild("QRYfG6i40W") as HsNumericUpDown;
            m_txtPEFilter = GetTemplateChild("sk0fDuhmNL") as HsNumericUpDown;
            m_txtPBFilter = GetTemplateChild("Yg9fXybrHR") as HsNumericUpDown;
            m_txtCloseMonitor = GetTemplateChild("rJ7faUmOFj") as HsNumericUpDown;
            m_txtMA5Monitor = GetTemplateChild("FjtfaggiUC") as HsNumericUpDown;
            m_txtMA5Up = GetTemplateChild("ohmfPuyUke") as HsNumericUpDown;
            m_txtMA10Monitor = GetTemplateChild("hodf7j1Nu9") as HsNumericUpDown;
            m_txtMA10Up = GetTemplateChild("CgLff80QAB") as HsNumericUpDown;
            m_txtMA20Monitor = GetTemplateChild("7m9fUenLJl") as HsNumericUpDown;
            m_txtMA20Up = GetTemplateChild("2kdfNBTHlv") as HsNumericUpDown;
            m_txtMA30Monitor = GetTemplateChild("4hCfaSgqtV") as HsNumericUpDown;
            m_txtMA30Up = GetTemplateChild("P3ifoKtPtZ") as HsNumericUpDown;
            m_txtMA60Monitor = GetTemplateChild("YqsfiGS1xI") as HsNumericUpDown;
            m_txtMA60Up = GetTemplateChild("o7KfTYEAwV") as HsNumericUpDown;
            m_txtMA120Monitor = GetTemplateChild("XjeftXmzRU") as HsNumericUpDown;
            m_txtMA120Up = GetTemplateChild("ztlfbvEhz7") as HsNumericUpDown;
            m_chkIndivMA5 = GetTemplateChild("Wfffy53rPW") as HsCheckBox;
            m_chkIndivMA10 = GetTemplateChild("oqHfgvfhjf") as HsCheckBox;
            m_chkIndivMA20 = GetTemplateChild("KWuf05iW7d") as HsCheckBox;
            m_chkIndivMA30 = GetTemplateChild("nnDfSlRhX4") as HsCheckBox;
            m_chkIndivMA60 = GetTemplateChild("htPfytlkHH") as HsCheckBox;
            m_chkIndivMA120 = GetTemplateChild("tIFfjFNn1t") as HsCheckBox;
            m_chkIndusMA5 = GetTemplateChild("QgmfrMKnef") as HsCheckBox;
            m_chkIndusMA10 = GetTemplateChild("Zn9fBx2N9T") as HsCheckBox;
            m_chkIndusMA20 = GetTemplateChild("ciAfmKr6UF") as HsCheckBox;
            m_chkIndusMA30 = GetTemplateChild("XoCf4DQnle") as HsCheckBox;
            m_chkIndusMA60 = GetTemplateChild("TUBfGsxAKk") as HsCheckBox;
            m_chkIndusMA120 = GetTemplateChild("fI3fZBodv1") as HsCheckBox;
            // Edit and Query copy the fetched model into the boxes. Add skips this block, so a new
            // model starts from the template defaults.
            if (this.m_operation != AIRobotOperation.Add)
            {
                m_txtChangeRatioLow.Value = m_modelDetail.change_ratio;
                m_txtChangeRatioHigh.Value = m_modelDetail.change_ratio_high;
                m_txtTurnoverLow.Value = m_modelDetail.turnover_avg;
                m_txtPEFilter.Value = m_modelDetail.pe_times;
                m_txtPBFilter.Value = m_modelDetail.pb_times;
                m_txtCloseMonitor.Value = m_modelDetail.close;
                m_txtMA5Monitor.Value = m_modelDetail.close_ma5;
                m_txtMA5Up.Value = m_modelDetail.close_ma5_high;
                m_txtMA10Monitor.Value = m_modelDetail.close_ma10;
                m_txtMA10Up.Value = m_modelDetail.close_ma10_high;
                m_txtMA20Monitor.Value = m_modelDetail.close_ma20;
                m_txtMA20Up.Value = m_modelDetail.close_ma20_high;
                m_txtMA30Monitor.Value = m_modelDetail.close_ma30;
                m_txtMA30Up.Value = m_modelDetail.close_ma30_high;
                m_txtMA60Monitor.Value = m_modelDetail.close_ma60;
                m_txtMA60Up.Value = m_modelDetail.close_ma60_high;
                m_txtMA120Monitor.Value = m_modelDetail.close_ma120;
                m_txtMA120Up.Value = m_modelDetail.close_ma120_high;
                m_chkIndivMA5.IsChecked = m_modelDetail.indiv_ma5_up == 1;
                m_chkIndivMA10.IsChecked = m_modelDetail.indiv_ma10_up == 1;
                m_chkIndivMA20.IsChecked = m_modelDetail.indiv_ma20_up == 1;
                m_chkIndivMA30.IsChecked = m_modelDetail.indiv_ma30_up == 1;
                m_chkIndivMA60.IsChecked = m_modelDetail.indiv_ma60_up == 1;
                m_chkIndivMA120.IsChecked = m_modelDetail.indiv_ma120_up == 1;
                m_chkIndusMA5.IsChecked = m_modelDetail.indus_ma5_up == 1;
                m_chkIndusMA10.IsChecked = m_modelDetail.indus_ma10_up == 1;
                m_chkIndusMA20.IsChecked = m_modelDetail.indus_ma20_up == 1;
                m_chkIndusMA30.IsChecked = m_modelDetail.indus_ma30_up == 1;
                m_chkIndusMA60.IsChecked = m_modelDetail.indus_ma60_up == 1;
                m_chkIndusMA120.IsChecked = m_modelDetail.indus_ma120_up == 1;
            }
            // Query is read-only. Every parameter control is disabled here, the id box already
            // was, and SaveStrategyModel returns null for this operation.
            if (this.m_operation == AIRobotOperation.Query)
            {
                m_txtChangeRatioLow.IsEnabled = false;
                m_txtChangeRatioHigh.IsEnabled = false;
                m_txtTurnoverLow.IsEnabled = false;
                m_txtPEFilter.IsEnabled = false;
                m_txtPBFilter.IsEnabled = false;
                m_txtCloseMonitor.IsEnabled = false;
                m_txtMA5Monitor.IsEnabled = false;
                m_txtMA5Up.IsEnabled = false;
                m_txtMA10Monitor.IsEnabled = false;
                m_txtMA10Up.IsEnabled = false;
                m_txtMA20Monitor.IsEnabled = false;
                m_txtMA20Up.IsEnabled = false;
                m_txtMA30Monitor.IsEnabled = false;
                m_txtMA30Up.IsEnabled = false;
                m_txtMA60Monitor.IsEnabled = false;
                m_txtMA60Up.IsEnabled = false;
                m_txtMA120Monitor.IsEnabled = false;
                m_txtMA120Up.IsEnabled = false;
                m_chkIndivMA5.IsEnabled = false;
                m_chkIndivMA10.IsEnabled = false;
                m_chkIndivMA20.IsEnabled = false;
                m_chkIndivMA30.IsEnabled = false;
                m_chkIndivMA60.IsEnabled = false;
                m_chkIndivMA120.IsEnabled = false;
                m_chkIndusMA5.IsEnabled = false;
                m_chkIndusMA10.IsEnabled = false;
                m_chkIndusMA20.IsEnabled = false;
                m_chkIndusMA30.IsEnabled = false;
                m_chkIndusMA60.IsEnabled = false;
                m_chkIndusMA120.IsEnabled = false;
            }
        }

        #region 私有变量

        /// <summary>
        /// Holds the model id. It is enabled only for Add, and on save its value is cast to int and
        /// written to model_id.
        /// </summary>
        private HsNumericUpDown m_txtModelId;

        /// <summary>
        /// 涨跌幅参数下限
        /// </summary>
        private HsNumericUpDown m_txtChangeRatioLow;

        /// <summary>
        /// 涨跌幅参数上限
        /// </summary>
        private HsNumericUpDown m_txtChangeRatioHigh;

        /// <summary>
        /// 换手率参数
        /// </summary>
        private HsNumericUpDown m_txtTurnoverLow;

        /// <summary>
        /// 市盈率过滤参数
        /// </summary>
        private HsNumericUpDown m_txtPEFilter;

        /// <summary>
        /// 市净率过滤参数
        /// </summary>
        private HsNumericUpDown m_txtPBFilter;

        /// <summary>
        /// 收盘价监测故障
        /// </summary>
        private HsNumericUpDown m_txtCloseMonitor;

        /// <summary>
        /// MA5监测故障
        /// </summary>
        private HsNumericUpDown m_txtMA5Monitor;

        /// <summary>
        /// MA5高出均线
        /// </summary>
        private HsNumericUpDown m_txtMA5Up;

        /// <summary>
        /// MA10监测故障
        /// </summary>
        private HsNumericUpDown m_txtMA10Monitor;

        /// <summary>
        /// MA10高出均线
        /// </summary>
        private HsNumericUpDown m_txtMA10Up;

        /// <summary>
        /// MA20监测故障
        /// </summary>
        private HsNumericUpDown m_txtMA20Monitor;

        /// <summary>
        /// MA20高出均线
        /// </summary>
        private HsNumericUpDown m_txtMA20Up;

        /// <summary>
        /// MA30监测故障
        /// </summary>
        private HsNumericUpDown m_txtMA30Monitor;

        /// <summary>
        /// MA30高出均线
        /// </summary>
        private HsNumericUpDown m_txtMA30Up;

        /// <summary>
        /// MA60监测故障
        /// </summary>
        private HsNumericUpDown m_txtMA60Monitor;

        /// <summary>
        /// MA60高出均线
        /// </summary>
        private HsNumericUpDown m_txtMA60Up;

        /// <summary>
        /// MA120监测故障
        /// </summary>
        private HsNumericUpDown m_txtMA120Monitor;

        /// <summary>
        /// MA120高出均线
        /// </summary>
        private HsNumericUpDown m_txtMA120Up;

        /// <summary>
        /// 个股MA5上行趋势
        /// </summary>
        private HsCheckBox m_chkIndivMA5;

        /// <summary>
        /// 个股MA10上行趋势
        /// </summary>
        private HsCheckBox m_chkIndivMA10;

        /// <summary>
        /// 个股MA20上行趋势
        /// </summary>
        private HsCheckBox m_chkIndivMA20;

        /// <summary>
        /// 个股MA30上行趋势
        /// </summary>
        private HsCheckBox m_chkIndivMA30;

        /// <summary>
        /// 个股MA60上行趋势
        /// </summary>
        private HsCheckBox m_chkIndivMA60;

        /// <summary>
        /// 个股MA120上行趋势
        /// </summary>
        private HsCheckBox m_chkIndivMA120;

        /// <summary>
        /// 行业MA5上行趋势
        /// </summary>
        private HsCheckBox m_chkIndusMA5;

        /// <summary>
        /// 行业MA10上行趋势
        /// </summary>
        private HsCheckBox m_chkIndusMA10;

        /// <summary>
        /// 行业MA20上行趋势
        /// </summary>
        private HsCheckBox m_chkIndusMA20;

        /// <summary>
        /// 行业MA30上行趋势
        /// </summary>
        private HsCheckBox m_chkIndusMA30;

        /// <summary>
        /// 行业MA60上行趋势
        /// </summary>
        private HsCheckBox m_chkIndusMA60;

        /// <summary>
        /// 行业MA120上行趋势
        /// </summary>
        private HsCheckBox m_chkIndusMA120;

        /// <summary>
        /// 模型Id
        /// </summary>
        private string m_modelId;

        /// <summary>
        /// 模型详细信息
        /// </summary>
        private StrategyModelDetailInfo m_modelDetail;

        /// <summary>
        /// 操作类型
        /// </summary>
        private AIRobotOperation m_operation;

        #endregion
    }
}
