/*
 * Query plugin that lists Shenzhen share-reduction records for the current securities user.
 * Opening the plugin starts a refresh. Refresh calls GetSZReductionInfo against the user's trade
 * API and either shows the error or replaces ReductionInfos with the returned rows. The import
 * command fills the same list from a user-chosen CSV file instead, parsing it off the UI thread.
 * IsIdle is false while the import runs. Both paths swap in a whole new collection rather than
 * editing the existing one.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported as an IPlugin under this contract name; NonShared gives every import its own
    /// instance and its own list.
    /// </summary>
    [Export("MajorShareholderSZReductionQryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MajorShareholderSZReductionQryViewModel : QueryPlugin
    {
        public MajorShareholderSZReductionQryViewModel()
        {
            // Starts with an empty list so the bound view has a collection before the first query
            // finishes.
            this.ReductionInfos = new ObservableCollection<SZReductionQryResponse>();
        }

        public ObservableCollection<SZReductionQryResponse> ReductionInfos
        {
            get { return GetValue(() => ReductionInfos); }
            set { SetValue(() => ReductionInfos, value); }
        }

        public override async void OnOpened()
        {
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            var reply = await this.GetSZReductionInfo();
            // On an error reply the previously shown rows stay in place.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
            }
            else
            {
                ReductionInfos = new ObservableCollection<SZReductionQryResponse>(reply.Result);
            }
            return;

        }

        public ICommand ImportCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var fileDialog = new OpenFileDialog();
                    // The dialog offers only .csv files.
                    fileDialog.Filter = "*.csv files(*.csv)|*.csv";

                    var dialogResult = fileDialog.ShowDialog();
                    if (dialogResult == true)
                    {
                        // Cleared here and set back in the finally block, so it returns to true
                        // whether parsing succeeds or throws.
                        IsIdle = false;
                        TaskHelper.Run(() =>
                        {
                            try
                            {
                                var reductionInfos = new List<SZReductionQryResponse>();
                                // Reads the file with the system's default code page rather than
                                // UTF-8.
                                using (var sr = new StreamReader(fileDialog.FileName, Encoding.Default))
                                {
                                    String line;
                                    // Every line, including a header row if the file has one, is
                                    // parsed as data.
                                    while ((line = sr.ReadLine()) != null)
                                    {
                                        // This is a plain comma split with no quote handling. Each
                                        // line needs at least 15 fields (indexes 0 to 14), and
                                        // field 0 is ignored. A blank or short line throws an
                                        // index error, which ends the whole import in the catch
                                        // block.
                                        var contents = line.Split(new char[] { ',' });
                                        // StockAccount has its leading zeros stripped, so
                                        // "0001234567" becomes "1234567".
                                        var reductionInfo = new SZReductionQryResponse
                                        {
                                            StockAccount = contents[1].TrimStart(new char[] { '0' }),
                                            StockCode = contents[2],
                                            StockTotalAmount = ObjectHelper.CastTo<double>(contents[3], 0),
                                            FrozenAmount = ObjectHelper.CastTo<double>(contents[4], 0),
                                            StockAmount1 = ObjectHelper.CastTo<double>(contents[5], 0),
                                            StockAmount2 = ObjectHelper.CastTo<double>(contents[6], 0),
                                            StockAmount3 = ObjectHelper.CastTo<double>(contents[7], 0),
                                            StockAmount4 = ObjectHelper.CastTo<double>(contents[8], 0),
                                            StockAmount5 = ObjectHelper.CastTo<double>(contents[9], 0),
                                            StockAmount6 = ObjectHelper.CastTo<double>(contents[10], 0),
                                            StockAmount1Ex = ObjectHelper.CastTo<double>(contents[11], 0),
                                            StockAmount2Ex = ObjectHelper.CastTo<double>(contents[12], 0),
                                            StockAmount3Ex = ObjectHelper.CastTo<double>(contents[13], 0),
                                            StockAmount4Ex = ObjectHelper.CastTo<double>(contents[14], 0),
                                        };
                                        reductionInfos.Add(reductionInfo);
                                    }
                                }
                                // Assigned only after the whole file has been read, so a failure
                                // on any line leaves the earlier list untouched.
                                ReductionInfos = new ObservableCollection<SZReductionQryResponse>(reductionInfos);
                            }
                            catch (Exception ex)
                            {
                                // The exception is both logged and shown, and no rows from the
                                // failed file are kept.
                                UcfContext.LogException(ex);
                                MessageBox.Error(ex.Message, "错误");
                            }
                            finally
                            {
                                IsIdle = true;
                            }
                        });
                    }
                });
            }
        }

        private async Task<Reply<SZReductionQryResponse>> GetSZReductionInfo()
        {

            // The request is built from the current SecuUser, and the query goes through that same
            // user's API.
            var request = new SZReductionQryRequest(this.SecuUser);
            return await SecuUser.Api.QuerySZReduction(request);
        }
    }
}
