#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using DevExpress.Xpf.Charts;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

#endregion Using Directives

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region 属性变更

        #endregion 属性变更

        #region 定时刷新

        #endregion 定时刷新



        private List<ETFMonitorInfo> ConvertMonitorList(List<ETFMonitorInfo> x)
        {
            var modelList = new List<ETFMonitorInfo>();
            return x.Select(x1 => ObjectCloneHelper.Clone(x1)).ToList();
        }

        /// <summary>
        /// 加载申赎流程数据
        /// </summary>
        private List<ETFProcessInfo> ProcessList(List<ETFProcessInfo> x)
        {
            var processList = new List<ETFProcessInfo>();
            return x.Select(x1 => ObjectCloneHelper.Clone(x1)).ToList();

        }

        private List<ETFComponentInfo> ConvertList(List<ETFComponentInfo> x)
        {
            List<ETFComponentInfo> list;
            lock (keySyncAdd)
            {
                list = x.Select(x1 => ObjectCloneHelper.Clone(x1)).ToList();
            }

            return list;
        }

        private List<EntrustQryResponse> ConvertList1(List<EntrustQryResponse> x)
        {
            var list = new List<EntrustQryResponse>();
            lock (keySync)
            {
                list = x.Select(x1 => new EntrustQryResponse
                {
                    EntrustNo = x1.EntrustNo
                }).ToList();
            }

            return list;
        }

        private ETFProcessInfo ProcessModel(List<ETFProcessInfo> items)
        {
            var model = new ETFProcessInfo();
            return items.Select(x => new ETFProcessInfo
            {
                TradeNo = x.TradeNo
            }).FirstOrDefault();
        }

        private ETFMonitorInfo MonitorInfosModel(List<ETFMonitorInfo> items)
        {
            var model = new ETFMonitorInfo();
            return items.Select(x => new ETFMonitorInfo
            {
                IOPV = x.IOPV
            }).FirstOrDefault();
        }

    }
}
