/*
 * Holds the start and end dates of a correlation analysis in the base class's value store, and
 * saves and closes the editor on OK. Each setter does nothing when the new value falls on the same
 * calendar day as the current one. It refuses, with a warning, any value that would put the start
 * after the end. DateTime.MinValue on the other side counts as unset and skips that ordering
 * check. OnOK saves only after Validate passes, and sets DialogResult to true only when both steps
 * finish without throwing.
 */
using System;
using System.Dynamic;

namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// 關聯性分析參數設置
    /// </summary>
    public class CorrelationParamSetting:Editor
    {
        /// <summary>
        /// 開始時間
        /// </summary>
        public DateTime CorrelationStartTime
        {
            get
            {
                return GetValue(() => this.CorrelationStartTime);
            }
            set
            {
                DateTime currentValue = this.CorrelationStartTime;
                // Only the date part is compared, so changing 09:00 to 15:00 on the same day
                // leaves the stored value untouched.
                if (value.Date == currentValue.Date) return;
                
                // The ordering check compares full DateTime values, time of day included, while
                // the no-change check above uses dates only.
                if (this.CorrelationEndTime != DateTime.MinValue &&
                    this.CorrelationEndTime < value)
                {
                    // If the container is not a QCControl no warning appears, but the value is
                    // still rejected.
                    QCControl qc = this.Container as QCControl;
                    qc?.MessageBox.Show("開始時間須小於或等於結束時間", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }

                SetValue(() => this.CorrelationStartTime, value);
            }
        }
        /// <summary>
        /// 結束時間
        /// </summary>
        public DateTime CorrelationEndTime
        {
            get
            {
                return GetValue(() => this.CorrelationEndTime);
            }
            set
            {
                DateTime currentValue = this.CorrelationEndTime;
                if (value.Date == currentValue.Date) return;

                if (this.CorrelationStartTime != DateTime.MinValue &&
                    value < this.CorrelationStartTime)
                {
                    QCControl qc = this.Container as QCControl;
                    qc?.MessageBox.Show("開始時間須小於或等於結束時間", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }

                SetValue(() => this.CorrelationEndTime, value);
            }
        }

        /// <summary>确定</summary>
        protected override void OnOK()
        {
            try
            {
                // A failed Validate returns before Save, so nothing is saved and DialogResult is
                // left as it was.
                if (!Validate()) return;
                Save();
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                QCControl qc = this.Container as QCControl;
                qc.MessageBox.Show(ex.Message, "錯誤", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
