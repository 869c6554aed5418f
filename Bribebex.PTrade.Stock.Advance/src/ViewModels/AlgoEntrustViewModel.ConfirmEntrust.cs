/*
 * Validates and submits an algorithmic order or scheme edit for the checked stocks. ConfirmEntrust
 * checks the rows, the mode flags, the authorised-amount parameters and the singleton rule in a
 * fixed order. Each failed check shows a message box and returns before anything is sent. It then
 * sends either a new order through T0Order or an update through SchemeUpdate, depending on IsAdd.
 * It reads state held elsewhere in the class: _whiteListMode, _authBalanceChanged,
 * _usedAuthBalance and _isEnableExclude.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.Core;
using TORREBEX.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class AlgoEntrustViewModel : Plugin
    {
        #region Binding Commands

        /// <summary>
        /// Does nothing when no strategy is selected. Every early return leaves DialogResult unset,
        /// so it is set only after a request succeeds.
        /// </summary>
        public async Task ConfirmEntrust()
        {
            if (SelectedStrategyInfo != null)
            {
                // Only checked rows are validated, and this same list is what T0Order or
                // SchemeUpdate receives.
                List<AlgoStockInfo> stockInfos = this.StockInfos.Where(p => p.IsChecked).ToList();
                if (stockInfos.Count == 0)
                {
                    MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123516), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }
                // A null or empty PriorityLevel on any checked row blocks submission.
                if (stockInfos.Count(p => string.IsNullOrEmpty(p.PriorityLevel)) > 0)
                {
                    MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123546), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }
                // The comparison is exact against 0d, so a Percent of 0.0001 passes and only a
                // true zero is refused.
                if (stockInfos.Count(p => p.Percent == 0d) > 0)
                {
                    MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123584), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }

                if (_whiteListMode == OmsAccountType.JY_SPOT)
                {
                    // In JY_SPOT mode, if any checked StockCode converts to a decimal below
                    // 600000, the user must answer Yes to go on. With no such code, no question is
                    // asked.
                    if (stockInfos.Count(p => Convert.ToDecimal(p.StockCode) < 600000) > 0 && MessageBox.Confirm(
                            dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(124044), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31310))
                        != MessageBoxResult.Yes)
                        return;
                }
                // A set _authBalanceChanged flag refuses submission outright, before the used
                // amount is queried.
                if (_authBalanceChanged)
                {
                    MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123624), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }

                // Awaited before the authorised-amount checks, which read _usedAuthBalance and
                // _isEnableExclude.
                await QueryUsedAuthBalanceAsync();

                // The text is picked by IsAdd and appended to the confirmation prompt of the
                // QS102002 check.
                var content = this.IsAdd
                    ? dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123680)
                    : dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123654);

                // The checks on the QS102001, QS102002 and QS102003 parameters run only when
                // EnableAuthBalance is set.
                if (EnableAuthBalance)
                {
                    // The QS102001 value is the order total tested against the limits below. It is
                    // cast to double with 0d as the fallback argument, so a total that comes out
                    // as zero stops at the next check.
                    var EntrustMoneyTotal = ObjectHelper.CastTo<double>(
                        StrategyParameters.FirstOrDefault(p => p.ParamType == ValueInputType.QS102001.ToString())
                            ?.Value, 0d);
                    if (DoubleHelper.DoubleEquals(EntrustMoneyTotal, 0))
                    {
                        MessageBox.Info(
                            dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123706), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                        return;
                    }
                    var authBalance =
                        StrategyParameters.FirstOrDefault(p => p.ParamType == ValueInputType.QS102002.ToString())
                            ?.Value;
                    // When QS102002 is present and the total is strictly below it, the user must
                    // confirm. For example, a total of 500,000 against 800,000 asks, while a total
                    // of 800,000 goes on without asking.
                    if (authBalance != null && DoubleHelper.DoubleLessThan(EntrustMoneyTotal, double.Parse(authBalance)))
                    {
                        if (MessageBox.Confirm(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123736) + content, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31310))
                            != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }

                    var authEntrustVol =
                        StrategyParameters.FirstOrDefault(p => p.ParamType == ValueInputType.QS102003.ToString());
                    if (authEntrustVol != null)
                    {
                        // The allowed total is the QS102003 amount minus _usedAuthBalance, e.g.
                        // 1,000,000 minus 300,000 leaves 700,000, so a total of 800,000 is
                        // rejected. When _isEnableExclude is set the full QS102003 amount is the limit
                        // instead.
                        var limit = double.Parse(authEntrustVol.Value) - _usedAuthBalance;
                        if (_isEnableExclude)
                        {
                            limit = double.Parse(authEntrustVol.Value);
                        }
                        // The test is strictly greater than, so a total exactly equal to the limit
                        // is accepted.
                        if (DoubleHelper.DoubleGreaterThan(EntrustMoneyTotal, limit))
                        {
                            MessageBox.Info(
                                dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123766), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                            return;
                        }
                    }
                }

                if (IsDayTradeStrategy)
                {
                    // For day-trade strategies, every checked row needs both BeginTime and EndTime
                    // set.
                    if (stockInfos.Count(p => p.BeginTime == null || p.EndTime == null) > 0)
                    {
                        MessageBox.Info(
                            dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123806), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                        return;
                    }
                }

                var nKey = SelectedStrategyInfo.StrategyId;
                // Only on add: a strategy marked IsSingleton in DayTradeStrategyDic is refused
                // when CurrentSchemeStrategies already holds a singleton entry with the same StrategyId.
                if (IsAdd && Service.AlgoConfigInfo.DayTradeStrategyDic.ContainsKey(nKey)
                    && Service.AlgoConfigInfo.DayTradeStrategyDic[SelectedStrategyInfo.StrategyId].IsSingleton
                    && CurrentSchemeStrategies != null && CurrentSchemeStrategies.Count() > 0
                    && CurrentSchemeStrategies.FirstOrDefault(p => p.IsSingleton && p.StrategyId == nKey) != null)
                {
                    MessageBox.Info(
                        dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(123858), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                    return;
                }
                // Editing an existing scheme always asks for a Yes before sending.
                if (!IsAdd)
                {
                    if (MessageBox.Confirm(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(124100),
                        dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31310)) != MessageBoxResult.Yes)
                        return;
                }

                var parameters = new Dictionary<string, string>();
                // Keys are ParamName values, so two parameters sharing a name make Dictionary.Add
                // throw ArgumentException.
                foreach (var item in this.StrategyParameters)
                {
                    parameters.Add(item.ParamName, item.Value);
                }

                // On add the request goes through T0Order, and on edit through SchemeUpdate. An
                // error response shows its ErrorInfo and returns, leaving DialogResult unset.
                if (IsAdd)
                {
                    var response = await T0Order(stockInfos, parameters);
                    if (response.HasError)
                    {
                        MessageBox.Error(response.ErrorInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                        return;
                    }
                }
                else
                {
                    var response = await SchemeUpdate(stockInfos, parameters);
                    if (response.HasError)
                    {
                        MessageBox.Error(response.ErrorInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                        return;
                    }
                }

                // Reached only after the request returns without error.
                DialogResult = true;
            }
        }

        #endregion Binding Commands

    }
}
