/*
 * Wraps the list of model details under model_info_list; there is no constructor, so the list is
 * null until assigned.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 所有模型列表属性
    /// </summary>
    public class StrategyAllModelInfo
    {
        private List<StrategyModelDetailInfo> modelInfoList;

        /// <summary>
        /// 模型列表
        /// </summary>
        public List<StrategyModelDetailInfo> model_info_list
        {
            get { return this.modelInfoList; }
            set { this.modelInfoList = value; }
        }
    }
}
