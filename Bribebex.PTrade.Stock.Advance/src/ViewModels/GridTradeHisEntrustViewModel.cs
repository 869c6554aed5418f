/*
 * Fetches history entrusts day by day and keeps only those that a locally saved record links to
 * the current grid trade. For each date, QueryCommandExecute reads the saved JSON file first, and
 * only a file holding TradeInfo.TradeId leads to an API request for that day. Matching entrusts
 * are copied into Entrusts and tagged Trade or Build. IsIdle is false while this runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class GridTradeHisEntrustViewModel : Plugin
    {
        #region 构造函数

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GridTradeHisEntrustViewModel()
        {
            Entrusts = new ObservableCollection<GridTradeEntrust>();
            IsIdle = true;

            // The default range ends yesterday and starts seven days before that, so eight days
            // are covered; both ends become eight-digit date integers.
            var now = DateTime.Now.AddDays(-1);
            var last = now.AddDays(-7);

            BeginDate = int.Parse(last.ToString(FormatHelper.EightDigitDateFormat));
            EndDate = int.Parse(now.ToString(FormatHelper.EightDigitDateFormat));
        }

        #endregion

        #region 超级吉利单

        /// <summary>
        /// TradeType is part of the file name built in LoadLocalData, so it must be set for saved
        /// records to be found.
        /// </summary>
        private string _TradeType;
        public string TradeType
        {
            get { return _TradeType; }
            set { _TradeType = value; }
        }

        private IGridTradeInfo _TradeInfo;
        public IGridTradeInfo TradeInfo
        {
            get { return _TradeInfo; }
            set { _TradeInfo = value; }
        }

        #endregion

        #region 命令集

        /// <summary>
        /// Each read of this property wraps QueryCommandExecute in a new AsyncCommand.
        /// </summary>
        public ICommand QueryCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new AsyncCommand(QueryCommandExecute); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task QueryCommandExecute()
        {
            IsIdle = false;
            // Clearing first makes each query replace earlier results rather than add to them.
            Entrusts.Clear();

            // Every integer from BeginDate to EndDate inclusive is tried as a date; TradeInfo must
            // be non-null, as its TradeId is read on each pass.
            for (var date = BeginDate; date <= EndDate; date++)
            {
                //检索指定记录
                var entrusts = LoadLocalData(SecuUser, TradeInfo.TradeId, date);

                //如果记录为空则进行下一次
                if (entrusts == null)
                    continue;

                //执行历史委托查询
                var response = await RequestEntrusts(SecuUser, date);

                // An error stops the remaining dates, but entrusts already added stay listed and
                // IsIdle is still reset after the loop.
                if (response.HasError)
                {
                    //显示异常信息
                    MessageBox.Error(string.Format("记录获取失败！\r\n{0}", response.ErrorInfo), "错误");

                    //提前结束
                    break;
                }

                foreach (var his in response.Result)
                {
                    // TradeEntrusts is checked first, so a number in both sets is tagged Trade;
                    // numbers in neither set are dropped.
                    if (entrusts.TradeEntrusts.Contains(his.EntrustNo))
                    {
                        var entrust = GridTradeEntrust.CopyFrom(his);
                        entrust.TradeProgress = GridTradeProgress.Trade;

                        Entrusts.Add(entrust);
                    }
                    else if (entrusts.BuildEntrusts.Contains(his.EntrustNo))
                    {
                        var entrust = GridTradeEntrust.CopyFrom(his);
                        entrust.TradeProgress = GridTradeProgress.Build;

                        Entrusts.Add(entrust);
                    }
                }
            }

            IsIdle = true;
        }

        #endregion

        #region 绑定属性

        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        public ObservableCollection<GridTradeEntrust> Entrusts
        {
            get { return GetValue(() => Entrusts); }
            set { SetValue(() => Entrusts, value); }
        }

        #endregion

        #region 功能函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        private GridStrategyEntrusts LoadLocalData(Bribebex.PBOXFAST.Infrastructure.SecuUser user, string tradeId, int date)
        {
            // The path is relative; fund account A, type B and date D give
            // Data\GridTradeInfo\A_B_D.json.
            var file = string.Format(@"Data\GridTradeInfo\{0}_{1}_{2}.json", user.FundAccount, TradeType, date);
            if (!System.IO.File.Exists(file)) { return null; }

            var errorCode = 0;
            // The file maps trade ids to saved entrust sets; a null load or a missing tradeId
            // returns null, so the caller skips that date.
            var localEntrusts = DataHelper.LoadUserJsonData<System.Collections.Generic.Dictionary<string, GridStrategyEntrusts>>(file, out errorCode, TypeNameHandling.None);
            if (localEntrusts == null || !localEntrusts.ContainsKey(tradeId))
            {
                return null;
            }

            return localEntrusts[tradeId];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<HisEntrustQryResponse>> RequestEntrusts(SecuUser user, int date)
        {
            // Start and end are the same date, so each request covers a single day.
            var request = new HisEntrustQryRequest(user) { StartDate = date, EndDate = date };
            return await user.Api.QueryHisEntrust(request);
        }

        #endregion
    }
}
