/*
 * Shows shareholder share-reduction records in a query plugin, filled either from the trade API or
 * from a local .SHR file. When the plugin opens it awaits the base OnRefresh. Refresh asks
 * QueryMajorShareholderInfo for a reply and, if it has no error, replaces ReductionInfos with the
 * result. The import command parses a pipe-delimited file on a background task and replaces the
 * same collection. Both paths report failures through a log entry and an error box, and leave the
 * previous list in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 股东股份减持
    /// </summary>
    [Export("MajorShareholderSHReductionQryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MajorShareholderSHReductionQryViewModel: QueryPlugin
    {
        public MajorShareholderSHReductionQryViewModel()
        {
            // Starts with an empty list so bindings have a collection before any query or import
            // finishes.
            ReductionInfos = new ObservableCollection<SHReductionQryResponse>();
        }
        
        /// <summary>
        /// 查询结果列表
        /// </summary>
        public ObservableCollection<SHReductionQryResponse> ReductionInfos
        {
            get { return GetValue(() => ReductionInfos); }
            set { SetValue(() => ReductionInfos, value); }
        }

        /// <summary>
        /// 打开插件
        /// </summary>
        public override async void OnOpened()
        {
            // Nothing awaits this async void method, so any exception has to be caught and
            // reported here.
            try
            {
                await OnRefresh();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                MessageBox.Error(ex.Message, "错误提示");
            }
        }

        /// <summary>
        /// 查询股东股份减持数据
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            try
            {
                var response = await QueryMajorShareholderInfo();
                // On an error reply the message is shown and the current list stays as it was.
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, "错误提示");
                    return;
                }
                // Builds and assigns a new collection instead of editing the old one, so the
                // change goes through the SetValue setter.
                ReductionInfos = new ObservableCollection<SHReductionQryResponse>(response.Result);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                MessageBox.Error(ex.Message, "错误提示");
            }
        }

        /// <summary>
        /// 导入数据命令
        /// </summary>
        public ICommand ImportCommand
        {
            // Each read of this property creates a new DelegateCommand.
            get { return new DelegateCommand(ImportReductionInfo); }
        }

        /// <summary>
        /// 导入减持数据的操作
        /// </summary>
        private void ImportReductionInfo()
        {
            var fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "股东股份减持(.SHR)|*.SHR";

            // ShowDialog returns a nullable bool, so both false and null count as a cancelled
            // dialog.
            if (fileDialog.ShowDialog() != true)
                return;
            // Marks the view busy before the background work starts; the finally block sets it
            // back whether parsing succeeds or fails.
            IsIdle = false;
            TaskHelper.Run(() =>
            {
                try
                {
                    var shrData = new List<SHReductionQryResponse>();
                    // The file is decoded with Encoding.Default, so the result depends on the
                    // runtime's default encoding.
                    using (StreamReader sr = new StreamReader(fileDialog.FileName, Encoding.Default))
                    {
                        string line = null;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Fields are read by position 0 to 11, so a line with fewer than 12
                            // parts throws and nothing from the file is loaded. Leading zeros are
                            // removed from the seat number and account, so "000123" becomes "123"
                            // and "0000" becomes an empty string.
                            var strLine = line.Split('|');
                            var shrInfo = new SHReductionQryResponse()
                            {
                                InitDate = ObjectHelper.CastTo<int>(strLine[0]),//日期
                                SeatNo = strLine[1].TrimStart('0'),//席位号
                                StockAccount = strLine[2].TrimStart('0'),//股东账号
                                StockCode = strLine[3],//证券代码
                                CognizancestockAmount1 = ObjectHelper.CastTo<double>(strLine[4]),//承诺需减持数量1
                                CognizancestockAmount2 = ObjectHelper.CastTo<double>(strLine[5]),//承诺需减持数量2
                                ReducectrlAmount = ObjectHelper.CastTo<double>(strLine[6]),//大宗交易减持受控数
                                BlockreducectrlAmount = ObjectHelper.CastTo<double>(strLine[7]),//集中竞价减持受控数
                                SurplusstockAmount = ObjectHelper.CastTo<double>(strLine[8]),//大宗交易减持余额
                                BlockrecectrlAmount = ObjectHelper.CastTo<double>(strLine[9]),//集中竞价减持余额
                                FrozenAmount = ObjectHelper.CastTo<double>(strLine[10]),//冻结数量
                                Remark = strLine[11],//备注
                            };
                            shrData.Add(shrInfo);
                        } 
                    }
                    // The whole file is parsed before this assignment, so a failure on any line
                    // leaves the old list unchanged.
                    ReductionInfos = new ObservableCollection<SHReductionQryResponse>(shrData);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    MessageBox.Error(ex.Message, "错误提示");
                }
                finally
                {
                    IsIdle = true;
                }
            });
        }

        /// <summary>
        /// 查询股东股份减持信息
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<SHReductionQryResponse>> QueryMajorShareholderInfo()
        {
            var data = new SHReductionQryRequest(SecuUser);
            var response = await SecuUser.Api.QuerySHReduction(data);
            // The reply is returned as it is, and Refresh checks HasError.
            return response;
        }
    }
}
