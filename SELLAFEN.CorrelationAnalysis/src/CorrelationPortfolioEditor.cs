/*
 * Checks a new portfolio name entered in an editor dialog. The name must be non-empty and must not
 * match the Name of any entry in the Portfolios list assigned to the editor. Each failure shows a
 * warning and returns false.
 */
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Windows;

namespace SELLAFEN.CorrelationAnalysis
{
    public class CorrelationPortfolioEditor: Editor
    {
        /// <summary>
        /// Must be assigned before Validate runs, because Validate reads it without a null check.
        /// </summary>
        public ObservableCollection<CorrelationPortfolio> Portfolios;
        /// <summary>
        /// 投資組合名稱
        /// </summary>
        public string Name
        {
            get { return this.GetValue(() => this.Name); }
            set { this.SetValue(() => this.Name, value); }
        }

        /// <summary>
        /// 注入容器
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            // Only forwards to the base class; the container set here is the one Validate casts to
            // QCControl.
            base.SetContainer(container);
        }

        /// <summary>
        /// 驗證
        /// </summary>
        public override bool Validate()
        {
            QCControl qccontrol = this.Container as QCControl;
            // Whitespace-only names pass this check.
            if (string.IsNullOrEmpty(this.Name))
            {
                qccontrol.MessageBox.Show("請輸入投資組合名稱！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Names are compared with exact, case-sensitive string equality, so "Abc" and "abc"
            // count as different names.
            if (this.Portfolios.Any(b => b.Name == this.Name))
            {
                qccontrol.MessageBox.Show("投資組合名稱已經存在！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
    }
}
