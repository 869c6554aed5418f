/*
 * Runs the smart-algorithm entrust query as a non-shared plugin. OnOpened binds Service to the
 * shared SmartAlgoService instance, and the Refresh override awaits StrategySchemeEntrustQry and
 * shows the reply's error text in a message box when it reports one.
 */
using DevExpress.Xpf.Grid;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    #region 智能算法统计 QueryEntrustViewModel 委托查询

    /// <summary>
    /// 智能算法统计 QueryEntrustViewModel 委托查询
    /// </summary>
    [Export("SmartAlgoQueryEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SmartAlgoQueryEntrustViewModel : QueryPlugin
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public SmartAlgoQueryEntrustViewModel()
        {

        }

        public override void OnOpened()
        {
            base.OnOpened();
            // This is the only assignment of Service in the class, and Refresh dereferences it
            // directly, so opening has to come before refreshing.
            Service = SmartAlgoService.Instance;
        }

        /// <summary>
        /// 智能算法代理服务
        /// </summary>
        public SmartAlgoService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }


        #region 操作和业务

        /// <summary>
        /// 刷新
        /// </summary>
        protected override async System.Threading.Tasks.Task Refresh()
        {
            var reply = await Service.StrategySchemeEntrustQry();

            // Only the error case is acted on; nothing else is done here with a successful reply.
            if(reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Properties.Resources.Title_Error);
            }
        }

        #endregion
    }
    #endregion 智能算法统计 QueryEntrustViewModel 委托查询
}
