/*
 * Lets a user pick a date range and fare rate for one day-trade strategy scheme, fetch its float
 * income rows from the trade API, and turn them into per-day and running income figures. The
 * constructor stores the scheme number and seeds the range. AnalyzeCommand checks the inputs,
 * awaits QueryFloatIncomeAsync and hands the reply's list to AnalyzeData, which publishes the rows
 * through Data. IsIdle and BusyText report progress while this runs.
 */
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 策略方案收益统计
    /// </summary>
    [Export("DayTradeStrategySchemeIncomeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeStrategySchemeIncomeViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// 初始化新的<see cref="DayTradeStrategySchemeIncomeViewModel"/>类的实例。
        /// </summary>
        public DayTradeStrategySchemeIncomeViewModel(string schemeDetailNo)
        {
            this.SchemeDetailNo = schemeDetailNo;

            // Seeds BeginDate and EndDate so the command has a valid range before the user edits
            // anything.
            this.Init();
        }

        /// <summary>
        /// 获取或设置方案编号
        /// </summary>
        public string SchemeDetailNo
        {
            get
            {
                return this.GetValue(() => this.SchemeDetailNo);
            }
            set
            {
                this.SetValue(() => this.SchemeDetailNo, value);
            }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public int BeginDate
        {
            get
            {
                return this.GetValue(() => this.BeginDate);
            }
            set
            {
                this.SetValue(() => this.BeginDate, value);
            }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate
        {
            get
            {
                return this.GetValue(() => this.EndDate);
            }
            set
            {
                this.SetValue(() => this.EndDate, value);
            }
        }

        /// <summary>
        /// 费率（千分之）
        /// </summary>
        public double FareRate
        {
            get
            {
                return this.GetValue(() => this.FareRate);
            }
            set
            {
                this.SetValue(() => this.FareRate, value);
            }
        }

        /// <summary>
        /// 分析数据
        /// </summary>
        public List<DayTradeStrategySchemeAnalyzeInfo> Data
        {
            get
            {
                return this.GetValue(() => this.Data);
            }
            set
            {
                this.SetValue(() => this.Data, value);
            }
        }

        /// <summary>
        /// 忙碌信息
        /// </summary>
        public string BusyText
        {
            get
            {
                return this.GetValue(() => this.BusyText);
            }
            set
            {
                this.SetValue(() => this.BusyText, value);
            }
        }

        /// <summary>
        /// 分析命令
        /// </summary>
        public ICommand AnalyzeCommand
        {
            get
            {
                // A new command object is built on each read of the property; inputs that fail the
                // checks return before the try block, so IsIdle is not touched for them.
                return new AsyncCommand(async () =>
                {
                    if (string.IsNullOrEmpty(this.SchemeDetailNo))
                    {
                        MessageBox.Warn("请重新加载具体策略方案");
                        return;
                    }

                    // Dates are yyyyMMdd integers, so these checks use their raw difference, which
                    // must lie between 0 and 20000 inclusive.
                    if (this.EndDate - this.BeginDate < 0)
                    {
                        MessageBox.Warn("开始日期不早于结束日期");
                        return;
                    }

                    if (this.EndDate - this.BeginDate > 20000)
                    {
                        MessageBox.Warn("时间间隔最大20000天");
                        return;
                    }

                    try
                    {
                        // IsIdle stays false for the query and the analysis; the finally block
                        // restores it even when the query throws or the reply reports an error.
                        this.IsIdle = false;
                        this.BusyText = "获取收益统计信息...";
                        var reply = await this.QueryFloatIncomeAsync();

                        // An error reply becomes an exception so it takes the same log-and-show
                        // path as any other failure.
                        if (reply.HasError)
                        {
                            throw new Exception(reply.ErrorInfo);
                        }
                        this.BusyText = "分析数据...";
                        this.AnalyzeData(reply.Result);
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogError(ex.ToFullString());
                        MessageBox.Error(ex.Message, "错误");
                    }
                    finally
                    {
                        this.IsIdle = true;
                    }
                });
            }
        }

        /// <summary>
        /// 初始化日期
        /// </summary>
        private void Init()
        {
            // The range ends yesterday and begins one calendar month before that; both are stored
            // as yyyyMMdd integers by formatting and then parsing.
            var now = DateTime.Now.AddDays(-1);
            var datetimeBegin = now.AddMonths(-1);

            this.BeginDate = int.Parse(datetimeBegin.ToString("yyyyMMdd"));
            this.EndDate = int.Parse(now.ToString("yyyyMMdd"));
        }

        /// <summary>
        /// 分析数据
        /// </summary>
        /// <param name="data">指定数据</param>
        private void AnalyzeData(List<DayTradeStrategyFloatIncomeQryResponse> data)
        {
            var result = new List<DayTradeStrategySchemeAnalyzeInfo>();
            double totalIncome = 0;
            double income = 0;
            // Rows are walked in the order returned, and each FloatIncomeBalance is treated as
            // cumulative: a row's income is its balance minus the previous row's, less cost.
            // Balances 500 then 800 with cost 30 each give incomes 470 and 270 and running totals
            // 470 and 740.
            for (int i = 0; i < data.Count; i++)
            {
                // FareRate is per thousand: buy 10000 plus sell 10000 at rate 1.5 gives 20000 *
                // 0.0015 = 30.
                var cost = (data[i].BuyBalance + data[i].SellBalance) * (this.FareRate / 1000);
                if (i == 0)
                {
                    // The first row has no predecessor, so its whole balance counts as its income.
                    income = data[0].FloatIncomeBalance - cost;
                }
                else
                {
                    income = data[i].FloatIncomeBalance - data[i - 1].FloatIncomeBalance - cost;
                }
                totalIncome += income;

                // Rows dated before BeginDate still add to totalIncome but are not emitted, so the
                // first emitted TotalIncome can include earlier rows.
                if (data[i].InitDate >= this.BeginDate)
                {
                    var item = new DayTradeStrategySchemeAnalyzeInfo
                    {
                        InitDate = data[i].InitDate,
                        Income = income,
                        TotalIncome = totalIncome,
                    };
                    result.Add(item);
                }
            }

            // Data is replaced as a whole; an empty reply list gives an empty Data.
            this.Data = new List<DayTradeStrategySchemeAnalyzeInfo>(result);
        }

        /// <summary>
        /// 获取收益统计信息
        /// </summary>
        private async Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QueryFloatIncomeAsync()
        {
            // The request uses the range and scheme number as they stand when the command runs.
            var request = new DayTradeStrategyFloatIncomeQryRequest(this.SecuUser)
            {
                BeginDate = this.BeginDate,
                EndDate = this.EndDate,
                SchemeDetailNo = this.SchemeDetailNo,
            };

            return await this.SecuUser.Api.QueryDayTradeStrategyFloatIncome(request);
        }
    }
}
