/*
 * Dialog that adds, edits or views a strategy sub-model through the ParamSetting control. The
 * constructor opens the model and reports through bResult whether that worked; the window is still
 * built if it fails. For a query, the confirm button just closes with true. Otherwise it saves and
 * closes only when ErrorNo is 0, or shows the error and stays open. Cancel closes with false.
 */
using TORREBEX.WPF.Controls;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SmartInvest
{
    public partial class PopStrategyModelParamSetting: CWindow
    {
        /// <summary>
        /// Holds the id returned by a successful save; it stays null after a query or a cancel.
        /// </summary>
        public string ModelId;
        private AIRobotOperation mOperation;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="modelId">子模型编号</param>
        /// <param name="factorId">因子编号</param>
        /// <param name="operation">新增、修改或查询</param>
        /// <param name="bResult">是否打开成功</param>
        public PopStrategyModelParamSetting(string modelId, string factorId, AIRobotOperation operation, out bool bResult)
        {
            InitializeComponent();
            mOperation = operation;
            // ParamSetting exists only after InitializeComponent, so this call must follow it.
            bResult = ParamSetting.OpenStrategyModel(modelId, factorId, operation);
            if (mOperation == AIRobotOperation.Add)
                this.Title = "新增策略子模型";
            else if (mOperation == AIRobotOperation.Edit)
                this.Title = "修改策略子模型";
            else
                this.Title = "策略子模型";
        }

        private void HsButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // X2025b 如果是查询
            if (mOperation ==  AIRobotOperation.Query)
            {
                DialogResult = true;                
            }
            else
            {
                AIRobotApiResult<StrategyModelIdInfo> retValue = ParamSetting.SaveStrategyModel();
                if (retValue.ErrorNo == 0)
                {
                    ModelId = retValue.Result.model_id;
                    DialogResult = true;
                }
                else
                    MessageBox.Error("保存失败！！ 失败原因是：" + retValue.ErrorInfo, "提示");
            }
        }

        private void HsButton_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
