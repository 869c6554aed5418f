/*
 * Runs a batch import in a dialog: on OK, each item in ImportData is passed in turn to
 * ImportAction and marked Importing, then Success or Failed. SuccessCount and FailedCount tally
 * the results.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.Enums;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class GridTradeImportViewModel : ConfigDialog
    {
        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GridTradeImportViewModel() : base(null)
        {
            
        }
        #endregion

        /// <summary>
        /// 导入超级吉利单操作
        /// </summary>
        public Func<GridTradeInfoProxy, Task> ImportAction { get; set; }

        /// <summary>
        /// 获取/设置一个值，指示是否已经开始进行导入操作
        /// </summary>
        public bool IsImported
        {
            get { return GetValue(() => IsImported); }
            set { SetValue(() => IsImported, value); }
        }

        /// <summary>
        /// 获取/设置导入的数据列表
        /// </summary>
        public List<GridTradeInfoProxy> ImportData
        {
            get { return GetValue(() => ImportData); }
            set { SetValue(() => ImportData, value); }
        }
        
        /// <summary>
        /// 获取/设置导入数据成功记录条数
        /// </summary>
        public int SuccessCount
        {
            get { return GetValue(() => SuccessCount); }
            set { SetValue(() => SuccessCount, value); }
        }
        
        /// <summary>
        /// 获取/设置导入数据失败记录条数
        /// </summary>
        public int FailedCount
        {
            get { return GetValue(() => FailedCount); }
            set { SetValue(() => FailedCount, value); }
        }

        #region 按钮操作

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async void OnOK()
        {
            // IsImported is set before any item runs, so it shows that importing has begun, not
            // that it has finished.
            IsImported = true;
            
            foreach(var info in ImportData)
            {
                info.ImportStatus = GridTradeImportStatus.Importing;

                try
                {
                    // Items are awaited one at a time, in list order. If ImportAction is null,
                    // invoking it throws NullReferenceException, which the catch below records as
                    // a failure for every item.
                    await ImportAction(info);

                    // An empty Remark after the action is the only success test, so the action
                    // reports failure by leaving text in Remark; a Remark already set before
                    // import also counts as failure.
                    if (string.IsNullOrEmpty(info.Remark))
                    {
                        info.ImportStatus = GridTradeImportStatus.Success;
                        SuccessCount ++;
                    }
                    else
                    {
                        info.ImportStatus = GridTradeImportStatus.Failed;
                        FailedCount ++;
                    }
                }
                catch(Exception ex)
                {
                    // The exception message becomes the Remark, so a failed item carries a reason
                    // either way; each item adds to exactly one of the two counters.
                    info.Remark = ex.Message;
                    info.ImportStatus = GridTradeImportStatus.Failed;
                    FailedCount ++;
                }
            }
        }
        #endregion
    }
}
