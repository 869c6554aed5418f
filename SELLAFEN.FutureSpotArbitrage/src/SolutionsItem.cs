/*
 * Binds one row of the arbitrage solutions view to a TemplateItem that is shared through the
 * container's TemplateRegion, and drives that row's start, stop and manual trading. SetContainer
 * must run first, because nearly every path reads the cached container. SelectTemplate or
 * RestartSolutions then binds the template, using the counts from TemplateTiHuanNumber to decide
 * whether to create, reuse or dispose it. Starting runs ObjDataIsRight and both stock checks,
 * joins the template's SolutionsList and may call StartAuto. Manual commands copy the fields into
 * a ManualParam, write handicaps into the live CalcResult, build the requests on the calling
 * thread and send both legs on background tasks.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SELLAFEN.FutureSpotArbitrage;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 事件: 解决方案项
    /// </summary>
    public class SolutionsItem : Region
    {
       CalcCommonFunc calcCommonFunc = new CalcCommonFunc();

        /// <summary>
        /// 手工计算结果
        /// </summary>
        public BasisMonitorCalc ManualTempCalcResult;

       /// <summary>
       /// 自动交易DataGrid状态
       /// </summary>
       public List<AutoTradeDataGrid> AutoTradeDataGrids
       {
           // Like every bindable property below, the value is kept by the base class's GetValue
           // and SetValue, keyed by the property lambda. The constructor fills this list with a
           // build row at [0] and a close row at [1]. ObjDataIsRight, both stock checks and
           // ClearDataGrid index or walk those rows directly, so any list assigned here needs at
           // least two rows in that order.
           get { return GetValue(() => AutoTradeDataGrids); }
           set { SetValue(() => AutoTradeDataGrids, value); }
       }
 

        /// <summary>
        /// 解决方案DataGrid状态
        /// </summary>
        public string SolutionsDataGridString
        {
            // Holds the grid layout as a string. Nothing in this class reads or writes it.
            get { return GetValue(() => SolutionsDataGridString); }
            set { SetValue(() => SolutionsDataGridString, value); }
        }

        /// <summary>
        /// 当前模板ID
        /// </summary>
        public string SolutionID
        {
            get { return GetValue(() => SolutionID); }
            set { SetValue(() => SolutionID, value); }
        }

        /// <summary>
        /// 当前选择模板
        /// </summary>
        public string SolutionItemID
        {
            // Holds the TemplateID this item is bound to, or an empty string when it is unbound.
            // TemplateTiHuanNumber counts sharing items by comparing this value, so SelectTemplate
            // and RestartSolutions set it each time they bind, reuse or drop a template. If it
            // fell out of step with template, the teardown decisions would count the wrong users.
            get { return GetValue(() => SolutionItemID); }
            set { SetValue(() => SolutionItemID, value); }
        }

        /// <summary>
        /// 双边
        /// </summary>
        public string TwoSideName
        {
            // A display label for the double-sided action. Nothing in this class reads it.
            get { return GetValue(() => TwoSideName); }
            set { SetValue(() => TwoSideName, value); }
        }

        /// <summary>
        /// 期货单边
        /// </summary>
        public string FutureName
        {
            get { return GetValue(() => FutureName); }
            set { SetValue(() => FutureName, value); }
        }

        /// <summary>
        /// 股票单边
        /// </summary>
        public string SpotName
        {
            get { return GetValue(() => SpotName); }
            set { SetValue(() => SpotName, value); }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public string Direction
        {
            // Compared only against the literal values "双建" and "双平". In the manual commands and
            // ManualFutureHandicapChanged, "双建" selects the build side and any other value,
            // including empty, selects the close side. SelectTemplate reloads the manual fields
            // only for the two exact values.
            get { return GetValue(() => Direction); }
            set { SetValue(() => Direction, value); }
        }

        /// <summary>
        /// 自动,手动
        /// </summary>
        public string AutoOrManual
        {
            // A successful start calls StartAuto only when this equals "自动". With any other value
            // the item still joins the template's SolutionsList, but automatic trading is not
            // started.
            get { return GetValue(() => AutoOrManual); }
            set { SetValue(() => AutoOrManual, value); }
        }

        /// <summary>
        /// 手动设值控制函数
        /// </summary>
        public bool ManualIsState
        {
            // Serves as the enable flag for the manual order buttons. It is cleared just before a
            // manual send and set true again when the background task ends, when an order is
            // skipped for an empty basket or zero lots, or when the send throws on the calling
            // thread. Choosing the "null" template clears it, and choosing a real template sets
            // it.
            get { return GetValue(() => ManualIsState); }
            set { SetValue(() => ManualIsState, value); }
        }

        /// <summary>
        /// 手动期货数量
        /// </summary>
        public int ManualFutureNumber
        {
            // Lot count for the manual future leg. CheckManualFutureNum rejects 0, and
            // SelectTemplate preloads it from the template's build or close future amount.
            get { return GetValue(() => ManualFutureNumber); }
            set { SetValue(() => ManualFutureNumber, value); }
        }

        /// <summary>
        /// 手动股票数量
        /// </summary>
        public int ManualSpotNumber
        {
            // Basket count for the manual stock leg. It goes to BuildCombinationOrder or
            // CloseCombinationOrder and is rejected by CheckManualSpotNum only when it is 0.
            get { return GetValue(() => ManualSpotNumber); }
            set { SetValue(() => ManualSpotNumber, value); }
        }

        /// <summary>
        /// 手动期货盘口
        /// </summary>
        public FutureHandicap ManualFutureHandicap
        {
            get { return GetValue(() => ManualFutureHandicap); }
            set
            {
                SetValue(() => ManualFutureHandicap, value);
                // The value is stored before the handler runs, so the handler copies the new
                // value. It copies all four manual handicap fields, not just this one.
                ManualFutureHandicapChanged();
            }
        }

        /// <summary>
        /// 手动期货盘口偏移
        /// </summary>
        public int ManualFutureHandicapOffset
        {
            get { return GetValue(() => ManualFutureHandicapOffset); }
            set
            {
                SetValue(() => ManualFutureHandicapOffset, value);
                // An offset change pushes all four manual fields again through the same handler.
                ManualFutureHandicapChanged();
            }
        }

        /// <summary>
        /// 手动股票盘口
        /// </summary>
        public Handicap ManualSpotHandicap
        {
            get { return GetValue(() => ManualSpotHandicap); }
            set
            {
                SetValue(() => ManualSpotHandicap, value);
                // The spot setters also call ManualFutureHandicapChanged. That handler rewrites
                // both the spot and the future fields in CalcResult, so a spot edit rewrites the
                // future fields with their current values too.
                ManualFutureHandicapChanged();
            }
        }

        /// <summary>
        /// 手动股票盘口偏移
        /// </summary>
        public int ManualSpotHandicapOffset
        {
            get { return GetValue(() => ManualSpotHandicapOffset); }
            set
            {
                SetValue(() => ManualSpotHandicapOffset, value);
                ManualFutureHandicapChanged();
            }
        }

        /// <summary>
        /// 手动股票组合
        /// </summary>
        public string ManualSpotCom
        {
            get { return GetValue(() => ManualSpotCom); }
            set { SetValue(() => ManualSpotCom, value); }
        }

        /// <summary>
        /// 手动期货代码
        /// </summary>
        public string ManualFutureCode
        {
            // The future contract code shown for the manual side. SelectTemplate fills it from the
            // build or close future code, depending on Direction.
            get { return GetValue(() => ManualFutureCode); }
            set { SetValue(() => ManualFutureCode, value); }
        } 

        /// <summary>
        /// 解决方案选择是否为空
        /// </summary>
        public bool solutionIsNull
        {
            // Set true when the item is bound to the "null" choice, and false when a real template
            // replaces an existing one. The first-time real selection in SelectTemplate leaves it
            // unchanged.
            get{ return GetValue(() => solutionIsNull); }
            set{ SetValue(() => solutionIsNull, value); }
        }

        /// <summary>
        /// 选中模板
        /// </summary>
        public DetailTemplateSetting SelectedTemplate
        {
            get { return GetValue(() => SelectedTemplate); }
            set { SetValue(() => SelectedTemplate, value); }
        }



        #region 手动盘口修改
        /// <summary>
        /// 手动盘口修改
        /// </summary>
        private void ManualFutureHandicapChanged()
        {

           // Handicap edits go to the build or close fields of the live CalcResult, depending on
           // Direction.
           if (template != null)
            {
                // Nothing happens until a template is bound and its basis monitor has produced a
                // CalcResult. Edits made before that stay only in these properties, and
                // SelectTemplate's reload later writes them again one field at a time.
                if (null != template.BasisMonitorItem.CalcResult)
                {
                    // Only the exact string "双建" writes the build fields. Every other Direction
                    // writes the close fields.
                    if (Direction == "双建")
                    {
                        template.BasisMonitorItem.CalcResult.manualBuildSpotHandicap = ManualSpotHandicap;
                        template.BasisMonitorItem.CalcResult.manualBuildFutureHandicap = ManualFutureHandicap;
                        template.BasisMonitorItem.CalcResult.manualBuildSpotOffset = ManualSpotHandicapOffset;
                        template.BasisMonitorItem.CalcResult.manualBuildFutureOffset = ManualFutureHandicapOffset;
                    }
                    else
                    {
                        template.BasisMonitorItem.CalcResult.manualCloseSpotHandicap = ManualSpotHandicap;
                        template.BasisMonitorItem.CalcResult.manualCloseFutureHandicap = ManualFutureHandicap;
                        template.BasisMonitorItem.CalcResult.manualCloseSpotOffset = ManualSpotHandicapOffset;
                        template.BasisMonitorItem.CalcResult.manualCloseFutureOffset = ManualFutureHandicapOffset;
                    }
                }
            }

        }
        #endregion

        /// <summary>
        /// 手动显示参数
        /// </summary>
        public ManualParam ManualShowParam
        {
            get { return GetValue(() => ManualShowParam); }
            set { SetValue(() => ManualShowParam, value); }
        }

        #region 判断选中对象合法性
        /// <summary>
        /// 判断主力合约是否含有行情
        /// </summary>
        public bool ObjIsRight(DetailTemplateSetting obj)
        {
            // Four blocks run in order: build future, close future, build stock basket and close
            // stock basket. Each block shows its own error box and returns false at its first
            // failure, so later blocks are not reached. Any exception inside a block, for example
            // a null code setting or an empty price array, is caught and reported as a failed
            // quote request for that block.
            QuoteSnapshot quoteSnapshotForBuild = null;
            try
            {
                string prodCode = obj.BuildCloseSetting.BuildFutureCode.ProdCode;
                string market = obj.BuildCloseSetting.BuildFutureCode.Market;
                // The future snapshot is looked up by product code and market, taken from the
                // build code setting.
                quoteSnapshotForBuild = QuaberixContext.QuoteAdapter.GetSnapshot(prodCode, market);

                if (quoteSnapshotForBuild == null)

                {
                    futureSpotArbitrage.MessageBox.Show(obj.Name + "建仓合约" + prodCode + "," + market + ",请求行情失败", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // A null snapshot or a LastPrice of zero both count as having no quote.
                if (quoteSnapshotForBuild.LastPrice == 0)
                {
                    futureSpotArbitrage.MessageBox.Show(obj.Name + "建仓合约" + prodCode + "," + market + ",请求行情失败", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }


            }
            catch
            {
                futureSpotArbitrage.MessageBox.Show(obj.Name + "建仓合约请求行情失败 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            try
            {
                string prodCode = obj.BuildCloseSetting.CloseFutureCode.ProdCode;
                string market = obj.BuildCloseSetting.CloseFutureCode.Market;
                // This repeats the same null and zero tests for the close future contract, which
                // may differ from the build contract.
                QuoteSnapshot quoteSnapshotForClose = QuaberixContext.QuoteAdapter.GetSnapshot(prodCode, market);
                if (quoteSnapshotForClose == null)

                {
                    futureSpotArbitrage.MessageBox.Show(obj.Name + "平仓合约" + prodCode + "," + market + ",请求行情失败", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                if (quoteSnapshotForClose.LastPrice == 0)
                {
                    futureSpotArbitrage.MessageBox.Show(obj.Name + "平仓合约" + prodCode + "," + market + ",请求行情失败", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            catch
            {
                futureSpotArbitrage.MessageBox.Show(obj.Name + "平仓合约请求行情失败 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            try
            {
                // One QuoteCode is built per basket member, from its Code and Market, and all
                // snapshots are requested in one batch call.
                var req = new List<QuoteCode>();
                foreach (var item in obj.BuildCloseSetting.BuildSpotCode.ComTemplateList)
                {
                    QuoteCode q = new QuoteCode();
                    q.ProdCode = item.Code;
                    q.MarketCode = item.Market;
                    req.Add(q);
                }
                var quoteSnapshotsForStockBuild = QuaberixContext.QuoteAdapter.GetSnapshot(req);

                // Only snapshots that come back are checked. A basket member with no returned
                // snapshot is not reported here.
                foreach (var quoteSnapshot in quoteSnapshotsForStockBuild)
                {
                    // Only tradable stocks are checked. Suspended ones are skipped, so a stock is
                    // rejected only when both its best ask and best bid are 0.
                    if (quoteSnapshot.TradeStatus.Equals(TradeStatus.EnableTrade))
                    {
                        // Index [0] is the first level on each side. A tradable stock passes when
                        // either side has a non-zero price, for example an ask of 0 with a bid of
                        // 10.5. An empty OfferInfos or BidInfos throws, and the catch below
                        // reports that.
                        if (quoteSnapshot.OfferInfos[0].Price == 0 && quoteSnapshot.BidInfos[0].Price == 0)
                        {
                            futureSpotArbitrage.MessageBox.Show(obj.Name + "建仓合约组合" + quoteSnapshot.ProdCode + ",请求行情失败", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                }
            }

            catch
            {
                futureSpotArbitrage.MessageBox.Show(obj.Name + "建仓合约组合请求行情失败 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }


            try
            {
                var req = new List<QuoteCode>();
                foreach (var item in obj.BuildCloseSetting.CloseSpot.ComTemplateList)
                {
                    QuoteCode q = new QuoteCode();
                    q.ProdCode = item.Code;
                    q.MarketCode = item.Market;
                    req.Add(q);
                }
                // This is the same batch check for the close basket. The method returns true only
                // when it passes too.
                var quoteSnapshotsForStockClose = QuaberixContext.QuoteAdapter.GetSnapshot(req);
                foreach (var quoteSnapshot in quoteSnapshotsForStockClose)
                {
                    if (quoteSnapshot.TradeStatus.Equals(TradeStatus.EnableTrade))
                    {
                        if (quoteSnapshot.OfferInfos[0].Price == 0 && quoteSnapshot.BidInfos[0].Price == 0)
                        {
                            futureSpotArbitrage.MessageBox.Show(obj.Name + "平仓组合" + quoteSnapshot.ProdCode + ",请求行情失败", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                }
            }
            catch
            {
                futureSpotArbitrage.MessageBox.Show(obj.Name + "平仓合约组合请求行情失败 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }
        #endregion

        #region 判断股票券源是否足够
        /// <summary>
        /// 判断建仓模板还有否券源
        /// </summary>
        public bool CheckBuildStockAvailable(DetailTemplateSetting obj, SolutionsItem solutionsItem)
        {
            // This item is added to a copy of the running list before the check runs. That way the
            // check covers targets already committed plus the one being started.
            List<SolutionsItem> solutionsItems = new List<SolutionsItem>(template.SolutionsList);
            // The list passed in is counted once here, on top of the running items. If it is
            // already in the template's SolutionsList, its target is counted twice.
            solutionsItems.Add(solutionsItem);
            // Stock availability is checked only when the build future direction is Short or
            // DisableClose. Every other direction passes without a check.
            if (template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.Short
                || template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.DisableClose)
            {

                // The direction above and SolutionsList are read from this item's bound template,
                // so template must be set before this call. obj supplies only the TemplateID used
                // to find the imported holdings entry and its StockAvailable cap.
                ObservableCollection<DetailTemplate> detailTemplates = futureSpotArbitrage.HoldInfoImportRegion.CheckedTemplateList;

                DetailTemplate detailTemplate = detailTemplates.Where(aa => aa.TemplateID == obj.TemplateID).FirstOrDefault();
                if (detailTemplate != null)
                {
                    int StockAvailable = detailTemplate.StockAvailable;
                    int TargetNumber = 0;

                    // Targets are summed across the running items and this one, then compared with
                    // StockAvailable. For example, with 300 available, targets of 200 and 150 fail
                    // at 350.
                    foreach (SolutionsItem item in solutionsItems)
                    {
                        // The lookup repeats with the same obj.TemplateID for every item, so the
                        // null test gives the same result each time. Each item's row [0] target is
                        // added whichever template that item is bound to.
                        detailTemplate = detailTemplates.Where(aa => aa.TemplateID == obj.TemplateID).FirstOrDefault();
                        if (detailTemplate != null)
                        {
                            // The running total is tested after each addition, so the check fails
                            // at the first item that pushes it past StockAvailable. A total equal
                            // to the cap passes. For example, a cap of 300 with targets 100 and
                            // 200 passes at exactly 300.
                            TargetNumber += item.AutoTradeDataGrids[0].SolutionsTargetNumber;//目标数量
                            if (TargetNumber > StockAvailable)
                            {
                                futureSpotArbitrage.MessageBox.Show("建仓模板券源不足 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }
                        }
                    }
                    return true;
                }
                else
                {
                    // When the template is missing from the imported holdings, only a zero build
                    // target is allowed.
                    if (solutionsItem.AutoTradeDataGrids[0].SolutionsTargetNumber != 0)
                    {
                        // In this branch only the item being started is tested. The running items'
                        // targets are not summed.
                        futureSpotArbitrage.MessageBox.Show("建仓现货买方向没券源 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }


            }
            else
            {
                return true;
            }

        }
        /// <summary>
        /// 判断平仓模板还有否券源
        /// </summary>
        public bool CheckCloseStockAvailable(DetailTemplateSetting obj, SolutionsItem solutionsItem)
        {
            List<SolutionsItem> solutionsItems = new List<SolutionsItem>(template.SolutionsList);
            solutionsItems.Add(solutionsItem);
            // This mirrors the build check, but uses the close entrust direction and target row
            // [1].
            if (template.templateSetting.BuildCloseSetting.CloseFutureEntrustDirection == FutureDirections.Short
                || template.templateSetting.BuildCloseSetting.CloseFutureEntrustDirection == FutureDirections.DisableClose)
            {
                // This uses the same holdings lookup and the same StockAvailable cap as the build
                // check. Only the direction field and the grid row differ.
                ObservableCollection<DetailTemplate> detailTemplates = futureSpotArbitrage.HoldInfoImportRegion.CheckedTemplateList;
                DetailTemplate detailTemplate = detailTemplates.Where(aa => aa.TemplateID == obj.TemplateID).FirstOrDefault();
                if (detailTemplate != null)
                {
                    int StockAvailable = detailTemplate.StockAvailable;
                    int TargetNumber = 0;


                    foreach (SolutionsItem item in solutionsItems)
                    {
                        detailTemplate = detailTemplates.Where(aa => aa.TemplateID == obj.TemplateID).FirstOrDefault();

                        if (detailTemplate != null)
                        {
                            // For example, a cap of 500 with running close targets of 200 and 250
                            // plus a new 100 fails on the third addition, at 550.
                            TargetNumber += item.AutoTradeDataGrids[1].SolutionsTargetNumber;
                            if (TargetNumber > StockAvailable)
                            {
                                futureSpotArbitrage.MessageBox.Show("平仓模板券源不足 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }
                        }
                    }
                    return true;
                }
                else
                {
                    // Without a holdings entry, only a zero close target on the item being started
                    // passes.
                    if (solutionsItem.AutoTradeDataGrids[1].SolutionsTargetNumber != 0)
                    {
                        futureSpotArbitrage.MessageBox.Show("平仓现货买方向没券源 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }


            }
            else
            {
                return true;
            }

        }
        #endregion
        /// <summary>
        /// 判断对象数据值合法性
        /// </summary>
        public bool ObjDataIsRight(DetailTemplateSetting obj)
        {
            // Rows [0] and [1] are the build and close rows created in the constructor. A non-zero
            // target with multiple 0 is rejected.
            if (AutoTradeDataGrids[0].SolutionsTargetNumber > 0 && AutoTradeDataGrids[0].SolutionsMultiple == 0)
            {
                futureSpotArbitrage.MessageBox.Show("自动交易显示倍数不可为0 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // The close row follows the same rule as the build row. A zero target with a zero
            // multiple is allowed.
            if (AutoTradeDataGrids[1].SolutionsTargetNumber > 0 && AutoTradeDataGrids[1].SolutionsMultiple == 0)
            {
                futureSpotArbitrage.MessageBox.Show("自动交易平仓显示倍数不可为0 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // With no template bound, the basis range checks are skipped, and only the multiple
            // checks above apply.
            if (template != null)
            {

                // A build basis equal to MaxBuyBasisDiff passes, and only a strictly larger value
                // fails. For example, a maximum of 20 rejects 21 but accepts 20.
                if (template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.Long
                    || template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.DisableBuild)
                {
                    // The basis limits depend on the template's direction. A long build is capped
                    // by MaxBuyBasisDiff, and a short close has MinSellBasisDiff as its floor.
                    if (AutoTradeDataGrids[0].SolutionsBasis > futureSpotArbitrage.FutureSpotSetting.OtherSetting.MaxBuyBasisDiff)
                    {
                        futureSpotArbitrage.MessageBox.Show("买回溢价已超出设定最大值 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                if (template.templateSetting.BuildCloseSetting.CloseFutureEntrustDirection == FutureDirections.Short
                    || template.templateSetting.BuildCloseSetting.CloseFutureEntrustDirection == FutureDirections.DisableClose)
                {
                    // A close basis equal to MinSellBasisDiff passes, and only a strictly smaller
                    // value fails.
                    if (AutoTradeDataGrids[1].SolutionsBasis < futureSpotArbitrage.FutureSpotSetting.OtherSetting.MinSellBasisDiff)
                    {
                        futureSpotArbitrage.MessageBox.Show("卖出溢价已超出设定最小值 ", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 是否被选中
        /// </summary>
        [Description("是否被选中")]
        public bool IsSelected
        {
            // SelectTemplate clears this for the whole template swap and sets it again only at the
            // end. It stays false after the first-time "null" choice, which returns early.
            get { return GetValue(() => IsSelected); }
            set { SetValue(() => IsSelected, value); }
        }
 
        /// <summary>
        /// 是否启动
        /// </summary>
        [Description("是否启动")]
        public bool IsStart
        {
            // This is the start command's armed flag, and StartOrderCommand does nothing unless it
            // is true. Selecting a real template, stopping and RestartSolutions set it. A
            // successful start, the "null" choice and StopAllSolutionsOrder clear it.
            get { return GetValue(() => IsStart); }
            set { SetValue(() => IsStart, value); }
        }

        /// <summary>
        /// 是否停止
        /// </summary>
        [Description("是否停止")]
        public bool IsStop
        {
            // This gates StopOrderCommand. It is set by a successful start and by
            // StopAllSolutionsOrder, so a stop press on an item that never started does nothing.
            get { return GetValue(() => IsStop); }
            set { SetValue(() => IsStop, value); }
        }

        /// <summary>
        /// DataGrid 是否可编写
        /// </summary>
        [Description("DataGrid是否可编写")]
        public bool IsEnableDataGrid
        {
            // False while the item is running or bound to "null", so the grid rows that the checks
            // read cannot be edited then.
            get { return GetValue(() => IsEnableDataGrid); }
            set { SetValue(() => IsEnableDataGrid, value); }
        }

        /// <summary>
        /// 手动选中条件命令
        /// </summary>
        [JsonIgnore]
        public ICommand SelectedMunualComboboxItemCommand
        {
            // The constructor gives this an empty handler, so invoking it has no effect.
            get { return GetValue(() => SelectedMunualComboboxItemCommand); }
            set { SetValue(() => SelectedMunualComboboxItemCommand, value); }
        }
        /// <summary>
        /// 双边命令
        /// </summary>
        [JsonIgnore]
        public ICommand TwoSideCommand
        {
            get { return GetValue(() => TwoSideCommand); }
            set { SetValue(() => TwoSideCommand, value); }
        }

        /// <summary>
        /// 期货命令
        /// </summary>
        [JsonIgnore]
        public ICommand FutureCommand
        {
            get { return GetValue(() => FutureCommand); }
            set { SetValue(() => FutureCommand, value); }
        }

        /// <summary>
        /// 股票命令
        /// </summary>
        [JsonIgnore]
        public ICommand SpotCommand
        {
            get { return GetValue(() => SpotCommand); }
            set { SetValue(() => SpotCommand, value); }
        }
 

        /// <summary>
        /// 输入框获取焦点时命令
        /// </summary>
        [JsonIgnore]
        public ICommand GotFocusCommand
        {
            get { return GetValue(() => GotFocusCommand); }
            set { SetValue(() => GotFocusCommand, value); }
        }

        /// <summary>
        /// 选中命令
        /// </summary>
        [JsonIgnore]
        public ICommand SelectedComboboxItemCommand
        {
            get { return GetValue(() => SelectedComboboxItemCommand); }
            set { SetValue(() => SelectedComboboxItemCommand, value); }
        }

        

        /// <summary>
        /// 解决方案开始
        /// </summary>
        [JsonIgnore]
        public ICommand StartOrderCommand
        {
            get { return GetValue(() => StartOrderCommand); }
            set { SetValue(() => StartOrderCommand, value); }
        }

        /// <summary>
        /// 解决方案停止
        /// </summary>
        [JsonIgnore]
        public ICommand StopOrderCommand
        {
            // Bound to the stop handler built in the constructor. It only acts when IsStop is
            // true.
            get { return GetValue(() => StopOrderCommand); }
            set { SetValue(() => StopOrderCommand, value); }
        }

        /// <summary>
        /// 对冲模板是否可选择
        /// </summary>
        public bool SolutionComboboxState
        {
            // Cleared by a successful start and set again by a stop or a reload, so the template
            // cannot be switched while the item is running.
            get { return GetValue(() => SolutionComboboxState); }
            set { SetValue(() => SolutionComboboxState, value); }
        }

        /// <summary>
        /// 解决方案状态
        /// </summary>
        public bool SolutionDataGridState
        {
            get { return GetValue(() => SolutionDataGridState); }
            set { SetValue(() => SolutionDataGridState, value); }
        }

        /// <summary>
        /// 解决方案按钮状态
        /// </summary>
        public bool StartOrderState
        {
            // The constructor and a successful start set this true, and a stop sets it false.
            get { return GetValue(() => StartOrderState); }
            set { SetValue(() => StartOrderState, value); }
        }

        /// <summary>
        /// 解决方案按钮状态
        /// </summary>
        public bool StopOrderState
        {
            get { return GetValue(() => StopOrderState); }
            set { SetValue(() => StopOrderState, value); }
        }

        /// <summary>
        /// 模式选择框是否可用
        /// </summary>
        public bool ComboxIsEnabled
        {
            get { return GetValue(() => ComboxIsEnabled); }
            set { SetValue(() => ComboxIsEnabled, value); }
        }

        /// <summary>
        /// This is the owning container, cast in SetContainer. Commands, checks, logging and
        /// template registration all dereference it, so SetContainer must run before any of them.
        /// </summary>
        private FutureSpotArbitrage futureSpotArbitrage;
        /// <summary>
        /// The TemplateItem this item is bound to. Several items can hold the same instance,
        /// registered in the container's TemplateRegion under its TemplateID. SelectTemplate and
        /// RestartSolutions decide when it is created, reused or disposed.
        /// </summary>
        public TemplateItem template { get; set; }
        private BuySellSuspension buySellSuspension;

        /// <summary>
        /// 设置容器
        /// </summary>
        /// <param name="container">容器</param>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // The cast throws if the container is not a FutureSpotArbitrage. The field below is
            // also taken from it.
            futureSpotArbitrage = (FutureSpotArbitrage)Container;

            buySellSuspension = futureSpotArbitrage.BuySellSuspension;
        }

        /// <summary>
        /// 实例化一个事件: 解决方案项
        /// </summary>
        public SolutionsItem()
        {
            // The defaults show the start button and hide stop, but IsStart is false, so pressing
            // start does nothing until a template is selected.
            StartOrderState = true;
            StopOrderState = false;
            SolutionComboboxState = true;
            IsEnableDataGrid = true;
            IsStart = false;

            // The build row comes first and the close row second, matching the indexes used by
            // every check. Multiple starts at 1, so an untouched row passes ObjDataIsRight's
            // zero-multiple test.
            AutoTradeDataGrids = new List<AutoTradeDataGrid>()
            {
                new AutoTradeDataGrid() { BuildOrClose = "建", SolutionsMultiple = 1 },
                new AutoTradeDataGrid() { BuildOrClose = "平", SolutionsMultiple = 1 }
            };

            //解决方案开始命令
            StartOrderCommand = new TORREBEX.WPF.Core.RelayCommand<DetailTemplateSetting>(
                (obj) =>
                {
                    // In this item, IsStart true means the start button is armed. A successful
                    // start clears it and sets IsStop.
                    if (IsStart)
                    {
                        // When CheckTime returns true the flags are only reset, and nothing is
                        // validated or started.
                        if (template.CheckTime())
                        {
                            // IsStart stays true on this path, so the user can press start again
                            // later without selecting the template again.
                            IsStart = true;
                            IsStop = false;
                        }
                        else
                        {
                            // The checks run in this order: the item's own grid data, then
                            // build-side and then close-side stock availability. Each failure
                            // shows its own message box and leaves every flag unchanged.
                            if (ObjDataIsRight(obj) == false)
                            {
                                return;
                            }

                            if (CheckBuildStockAvailable(obj, this) == false)
                            {
                                return;
                            }
                            if (CheckCloseStockAvailable(obj, this) == false)
                            {
                                return;
                            }
                            // From here on the item counts as running. Start is disarmed, stop is
                            // armed, and the grid and template combo box are locked.
                            IsStart = false;
                            IsStop = true;
                            IsEnableDataGrid = false;
                            SolutionComboboxState = false;
                            StartOrderState = true;
                            // The item must join the template's SolutionsList before StartAuto.
                            // The stock check and the stop logic both count that list.
                            template.AddSolutionsList(this);
                            if (AutoOrManual == "自动")
                            {
                                // StartAuto receives only the template ID, so it acts on the
                                // template shared by every item bound to that ID.
                                futureSpotArbitrage.OrderActionRegion.StartAuto(template.templateSetting.TemplateID);
                            }

                            // The portfolio monitor is locked only while the selected item's
                            // template is running.
                            if (futureSpotArbitrage.SolutionsRegion.SolutionSelectItem == null)
                            {
                                // With no selected item, only the portfolio monitor is locked.
                                futureSpotArbitrage.TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = false;
                            }
                            else
                            {
                                if (futureSpotArbitrage.SolutionsRegion.SolutionSelectItem.template == template)
                                    futureSpotArbitrage.TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = false;
                                // IsSetEnabled is cleared whenever some item is selected, even one
                                // bound to a different template. The portfolio monitor lock above
                                // applies only when the templates match.
                                futureSpotArbitrage.IsSetEnabled = false;
                            }
                        }



                    }
                });


            //解决方案结束命令
            StopOrderCommand = new TORREBEX.WPF.Core.RelayCommand<DetailTemplateSetting>(
                (obj) =>
                {
                    if (IsStop)
                    {
                        // Stopping arms IsStart again, so the item can be restarted without
                        // selecting its template again.
                        IsStart = true;
                        IsStop = false;
                        IsEnableDataGrid = true;
                        SolutionComboboxState = true;
                        StartOrderState = false;
                        // The item leaves SolutionsList before the counts below are read, so those
                        // tests see the list without it.
                        template.RemoveSolutionsList(this);

                        if (futureSpotArbitrage.SolutionsRegion.SolutionSelectItem == null)
                        {
                            futureSpotArbitrage.TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                        }
                        else
                        {
                            if (futureSpotArbitrage.SolutionsRegion.SolutionSelectItem.template == template)
                            {
                                // The portfolio monitor is unlocked only once no item on the
                                // selected template is still running.
                                if (template.SolutionsList.Count == 0)
                                    futureSpotArbitrage.TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                            }
                            // Settings stay disabled while any basis monitor's template still has
                            // a running item. For example, two templates with one running item
                            // each need both stopped before IsSetEnabled becomes true again. This
                            // update runs only when some item is selected.
                            futureSpotArbitrage.IsSetEnabled = !futureSpotArbitrage.BasisMonitorRegion.BasisMonitorItems.Any(basisItem => basisItem.templateItem.SolutionsList.Count > 0);
                        }



                    }
                });


            SelectedComboboxItemCommand = new TORREBEX.WPF.Core.RelayCommand<DetailTemplateSetting>(
                (obj) =>
                {
                    // A null selection is ignored, so no flags change and SelectTemplate is not
                    // called.
                    if (obj == null)
                        return;

                    // The string "null" is the template ID the combo box uses for "no template".
                    // It is different from a null object.
                    if (obj.TemplateID == "null")
                    {
                        // The outgoing template's monitor state and positions are saved, and the
                        // grid rows are reset, before SelectTemplate may tear that template down.
                        SaveBasisMonitor();
                        ClearDataGrid();

                        IsStart = false;
                        IsStop = false;
                        IsSelected = true;
                        IsEnableDataGrid = false;
                        ManualIsState = false;

                    }
                    else
                    {
                        // A real template whose quotes fail returns early, before SelectTemplate.
                        // The flags and the previous binding stay unchanged.
                        if (ObjIsRight(obj) == false)
                        {
                            return;
                        }

                        IsEnableDataGrid = true;
                        IsStart = true;

                        ManualIsState = true;
                    }
                    // Both branches end here after setting their flags, and SelectTemplate sets
                    // IsSelected itself.
                    SelectTemplate(obj);


                });

            // 手动模式选择
            SelectedMunualComboboxItemCommand = new TORREBEX.WPF.Core.RelayCommand<DetailTemplateSetting>(
                (obj) =>
                {

                });


            TwoSideCommand = new TORREBEX.WPF.Core.RelayCommand<DetailTemplateSetting>(
               (obj) =>
               {
                   if(CheckManualIsUsing())
                   {
                       return;
                   }
               
                   // The current manual fields are copied into a ManualParam before validation.
                   // The background order task then works from these copies, even if the user
                   // edits the fields while it runs.
                   var manualParam = new ManualParam()
                   {
                       ManualFutureHandicap = ManualFutureHandicap,
                       ManualFutureHandicapOffset = ManualFutureHandicapOffset,
                       ManualFutureNumber = ManualFutureNumber,
                       ManualSpotHandicap = ManualSpotHandicap,
                       ManualSpotHandicapOffset = ManualSpotHandicapOffset,
                       ManualSpotNumber = ManualSpotNumber,

                   };

                   // A double-sided order needs a non-zero lot count and a non-zero basket count.
                   // The checks read the live properties, which at this point match the copies.
                   if (CheckManualFutureNum() == false)
                   {
                       return;
                   }

                   if (CheckManualSpotNum() == false)
                   {
                       return;
                   }
                   if (Direction == "双建")
                   {
                       try
                       {
                           // The manual buttons are disabled before sending. The background task
                           // sets ManualIsState back to true only when it completes.
                           ManualIsState = false;
                           // BuildTwoSide returns once it has queued its background task. This
                           // catch only sees exceptions thrown before the task starts, such as a
                           // null CalcResult, and exceptions inside the task do not reach it.
                           BuildTwoSide(manualParam);
                       }
                       catch
                       {
                           // After a double-build failure ManualIsState is restored to true, as in
                           // the other branches.
                           ManualIsState = true;
                       }
                   }
                   else
                   {
                       try
                       {
                           ManualIsState = false;
                           CloseTwoSide(manualParam);
                       }
                       catch
                       {
                           ManualIsState = true;
                       }
                   }
                   
               });

            FutureCommand = new TORREBEX.WPF.Core.RelayCommand<DetailTemplateSetting>(
               (obj) =>
               {
                   if (CheckManualIsUsing())
                   {
                       return;
                   }
                   // Only the future fields are copied, so the spot fields of this ManualParam
                   // keep their defaults.
                   var manualParam = new ManualParam()
                   {
                       ManualFutureHandicap = ManualFutureHandicap,
                       ManualFutureHandicapOffset = ManualFutureHandicapOffset,
                       ManualFutureNumber = ManualFutureNumber, 
                   };

                   if (CheckManualFutureNum() == false)
                   {
                       return;
                   }
                   if (Direction == "双建")
                   {
                       try
                       {
                           ManualIsState = false;
                           // The same rule applies here. The catch covers only the synchronous
                           // part of BuildFutureOrder, before its task is queued.
                           BuildFutureOrder(manualParam);
                       }
                       catch
                       {
                           ManualIsState = true;
                       }
                   }
                   else
                   {
                       try
                       {
                           ManualIsState = false;
                           CloseFutureOrder(manualParam);
                       }
                       catch
                       {
                           ManualIsState = true;
                       }
                   }
               });

            SpotCommand = new TORREBEX.WPF.Core.RelayCommand<DetailTemplateSetting>(
               (obj) =>
               {
                   if (CheckManualIsUsing())
                   {
                       return;
                   }
                   // Only the spot fields are copied for a stock-only order.
                   var manualParam = new ManualParam()
                   {
                       ManualSpotHandicap = ManualSpotHandicap,
                       ManualSpotHandicapOffset = ManualSpotHandicapOffset,
                       ManualSpotNumber = ManualSpotNumber
                   };
                   if (CheckManualSpotNum() == false)
                   {
                       return;
                   }
                   if (Direction == "双建")
                   {
                       try
                       {
                           ManualIsState = false;
                           BuildSpotOrder(manualParam);
                       }
                       catch
                       {
                           ManualIsState = true;
                       }
                   }
                   else
                   {
                       try
                       {
                           ManualIsState = false;
                           CloseSpotOrder(manualParam);
                       }
                       catch
                       {
                           ManualIsState = true;
                       }
                   }
               });
        }
 

        /// <summary>
        /// 选择模板，模板存储逻辑处理
        /// </summary>
        /// <param name="obj">模板对象</param>
        public void SelectTemplate(DetailTemplateSetting obj)
        {
            // IsSelected is cleared for the whole swap and set again only at the end. The early
            // return for the null template leaves it false.
            IsSelected = false;

            // There are four cases: no current template with "null" or with a real ID, and an
            // existing template replaced by "null" or by a real ID. In the replacement cases, the
            // counts from TemplateTiHuanNumber decide whether the old TemplateItem is torn down
            // and whether a new one is created or a registered one reused.
            if (this.template == null)
            {
                // On a first-time "null" choice there is nothing to release. The manual fields are
                // reset and the method returns before the direction reload.
                if (obj.TemplateID == "null")
                {
                    solutionIsNull = true;
                    SolutionItemID = "";
                    ManualNumToInit();
                    LogInfo("", "解决方案取消选择", HSLogLevel.Warn);
                    return;
                }
                else
                {
                    // An ID not yet in TemplateRegion gets a new TemplateItem. Its basis monitor
                    // is started and added to the shared monitor list, so later items that choose
                    // this ID reuse this instance.
                    if (futureSpotArbitrage.TemplateRegion.ContainsKey(obj.TemplateID) == false)
                    {
                        this.template = new TemplateItem();
                        template.SetContainer(futureSpotArbitrage);
                        template.SetTemplateSetting(obj);
                        SolutionItemID = obj.TemplateID;
                        futureSpotArbitrage.TemplateRegion.Add(obj.TemplateID, template);//////解决方案相关
                        template.BasisMonitorItem.Run();
                        futureSpotArbitrage.BasisMonitorRegion.BasisMonitorItems.Add(template.BasisMonitorItem);
                    }
                    else
                    {
                        // The loop leaves template set to the instance already registered under
                        // obj.TemplateID.
                        foreach (KeyValuePair<string, TemplateItem> item in futureSpotArbitrage.TemplateRegion)
                        {
                            if (item.Key == obj.TemplateID)
                            {
                                this.template = futureSpotArbitrage.TemplateRegion[item.Key];
                                SolutionItemID = obj.TemplateID;
                            }
                        }
                    }
                }

            }
            else
            {
                if (obj.TemplateID == "null")
                {
                    // The old template is removed from the shared regions and disposed only when
                    // no other item uses it.
                    List<int> count = TemplateTiHuanNumber(obj);
                    // A count[0] of 1 means no other item holds the current SolutionItemID. The
                    // old template is then saved, unsubscribed, unregistered and disposed. With
                    // more users it stays registered for them, and only this item's binding fields
                    // are reset below.
                    if (count[0] == 1)
                    {
                        SaveBasisMonitor();
                        ClearDataGrid();
                        // The monitor is stopped before it is removed from the shared list and the
                        // template is disposed. After this branch the field still refers to the
                        // disposed instance.
                        template.BasisMonitorItem.CancalSubscribe();
                        template.BasisMonitorItem.CancellationTask();
                        SolutionItemID = "";
                        LogInfo(template.templateSetting.Name, "解决方案取消选择", HSLogLevel.Warn);
                        LogInfo(template.templateSetting.Name, "解决方案取消选择", HSLogLevel.Warn);
                        futureSpotArbitrage.BasisMonitorRegion.BasisMonitorItems.Remove(template.BasisMonitorItem);
                        futureSpotArbitrage.TemplateRegion.Remove(template.templateSetting.TemplateID);
                        template.Dispose();
                    }

                    solutionIsNull = true;
                    SolutionItemID = "";
                    ManualNumToInit();
                }
                else
                {
                    solutionIsNull = false;
                    if (futureSpotArbitrage.TemplateRegion.ContainsKey(obj.TemplateID) == false)
                    {
                        // First the old template is released if this item was its only user. Then
                        // the new template is reused if another item already holds it, or created
                        // if none does.
                        List<int> allCount = TemplateTiHuanNumber(obj);
                        if (allCount[0] == 1)
                        {
                            // Unlike the other teardown paths, this one does not dispose the old
                            // instance. The field keeps pointing at it until the assignment below
                            // replaces it.
                            if (template.templateSetting.TemplateID != obj.TemplateID)
                            {
                                SaveBasisMonitor();
                                LogInfo(template.templateSetting.Name, "解决方案取消选择", HSLogLevel.Warn);
                                ClearDataGrid();
                                template.BasisMonitorItem.CancalSubscribe();
                                template.BasisMonitorItem.CancellationTask();
                                SolutionItemID = "";
                                // Errors while unregistering are swallowed, so the switch to the
                                // new template still goes ahead.
                                try
                                {
                                    futureSpotArbitrage.BasisMonitorRegion.BasisMonitorItems.Remove(template.BasisMonitorItem);
                                    futureSpotArbitrage.TemplateRegion.Remove(template.templateSetting.TemplateID);
                                }
                                catch
                                {
                                }
                            }
                        }

                        // A count of zero means no other item has this template, so a fresh
                        // TemplateItem is created and registered. Unlike the first-selection path,
                        // the setting is assigned directly here rather than through
                        // SetTemplateSetting.
                        if (allCount[1] == 0)
                        {
                            template = new TemplateItem();
                            template.SetContainer(futureSpotArbitrage);
                            SolutionItemID = obj.TemplateID;
                            template.templateSetting = obj;
                            futureSpotArbitrage.TemplateRegion.Add(obj.TemplateID, template);//////解决方案相关
                            template.BasisMonitorItem.Run();
                            futureSpotArbitrage.BasisMonitorRegion.BasisMonitorItems.Add(template.BasisMonitorItem);
                        }
                        else
                        {
                            // In this branch obj.TemplateID is absent from TemplateRegion, so the
                            // loop matches no key and template is left unchanged.
                            foreach (KeyValuePair<string, TemplateItem> item in futureSpotArbitrage.TemplateRegion)
                            {
                                if (item.Key == obj.TemplateID)
                                {
                                    template = futureSpotArbitrage.TemplateRegion[item.Key];
                                    SolutionItemID = obj.TemplateID;
                                    SaveBasisMonitor();
                                }
                            }

                        }
                    }
                    else
                    {
                        // Example: items A and B are bound to T1, and A switches to T2, which C
                        // already holds. The counts are [2,1], so T1 is kept for B, and both loops
                        // below bind A to C's T2 instance.
                        List<int> twoCount = TemplateTiHuanNumber(obj);
                        // The old template is torn down only when this item was its sole user.
                        // Otherwise this branch rebinds to the entry from TemplateRegion.
                        if (twoCount[0] == 1)
                        {
                            SaveBasisMonitor();
                            ClearDataGrid();
                            LogInfo(template.templateSetting.Name, "解决方案取消选择", HSLogLevel.Warn);
                            template.BasisMonitorItem.CancalSubscribe();
                            template.BasisMonitorItem.CancellationTask();
                            SolutionItemID = "";
                            futureSpotArbitrage.BasisMonitorRegion.BasisMonitorItems.Remove(template.BasisMonitorItem);
                            futureSpotArbitrage.TemplateRegion.Remove(template.templateSetting.TemplateID);
                            template.Dispose();
                            // Here the field is set to null. The code that follows has to bind a
                            // template again before the direction reload reads it.
                            template = null;
                        }
                        else
                        {
                            foreach (KeyValuePair<string, TemplateItem> item in futureSpotArbitrage.TemplateRegion)
                            {
                                if (item.Key == obj.TemplateID)
                                {
                                    template = futureSpotArbitrage.TemplateRegion[item.Key];
                                    SolutionItemID = obj.TemplateID;
                                    SaveBasisMonitor();
                                }
                            }

                        }

                        // This runs after the teardown above, so template may already be null
                        // here. The try block guards the Add against a duplicate key.
                        if (twoCount[1] == 0 && futureSpotArbitrage.TemplateRegion.ContainsKey(obj.TemplateID) == false)
                        {
                            template = new TemplateItem();
                            SolutionItemID = obj.TemplateID;
                            template.SetContainer(futureSpotArbitrage);
                            template.templateSetting = obj;
                            try
                            {
                                futureSpotArbitrage.TemplateRegion.Add(obj.TemplateID, template);//////解决方案相关
                                template.BasisMonitorItem.Run();
                                futureSpotArbitrage.BasisMonitorRegion.BasisMonitorItems.Add(template.BasisMonitorItem);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // This loop binds the registered instance for obj.TemplateID. After
                            // the teardown above, this is what replaces the null field.
                            foreach (KeyValuePair<string, TemplateItem> item in futureSpotArbitrage.TemplateRegion)
                            {
                                if (item.Key == obj.TemplateID)
                                {
                                    template = futureSpotArbitrage.TemplateRegion[item.Key];
                                    SolutionItemID = obj.TemplateID;
                                    SaveBasisMonitor();
                                }
                            }
                        }
                    }
                }

            }


            // The manual fields follow the current direction. "双建" takes the build-side settings
            // and "双平" takes the close-side ones. Any other direction leaves the previous values.
            if (Direction == "双建")
            {
                // Each assignment to a handicap property runs ManualFutureHandicapChanged, so the
                // new template's CalcResult receives these values one field at a time.
                ManualFutureCode = template.templateSetting.BuildCloseSetting.BuildFutureCode.ProdCode;
                ManualSpotCom = template.templateSetting.BuildCloseSetting.BuildSpotCode.Name;
                ManualFutureNumber = template.templateSetting.BuildCloseSetting.BuildFutureAmount;
                ManualSpotNumber = template.templateSetting.BuildCloseSetting.BuildSpotAmount;
                ManualFutureHandicap = template.templateSetting.BuildCloseSetting.BuildFutureHandicap;
                ManualSpotHandicap = template.templateSetting.BuildCloseSetting.BuildSpotHandicap;
                ManualFutureHandicapOffset = template.templateSetting.BuildCloseSetting.BuildFutureHandicapOffset;
                ManualSpotHandicapOffset = template.templateSetting.BuildCloseSetting.BuildSpotHandicapOffset;
            }
            if (Direction == "双平")
            {
                ManualFutureCode = template.templateSetting.BuildCloseSetting.CloseFutureCode.ProdCode;
                ManualSpotCom = template.templateSetting.BuildCloseSetting.CloseSpot.Name;
                ManualFutureNumber = template.templateSetting.BuildCloseSetting.CloseFutureAmount;
                ManualSpotNumber = template.templateSetting.BuildCloseSetting.CloseSpotAmount;
                ManualFutureHandicap = template.templateSetting.BuildCloseSetting.CloseFutureHandicap;
                ManualSpotHandicap = template.templateSetting.BuildCloseSetting.CloseSpotHandicap;
                ManualFutureHandicapOffset = template.templateSetting.BuildCloseSetting.CloseFutureHandicapOffset;
                ManualSpotHandicapOffset = template.templateSetting.BuildCloseSetting.CloseSpotHandicapOffset;
            }

            // Every path that does not return early ends here.
            IsSelected = true;
        }

        /// <summary>
        /// 保存计算参数
        /// </summary>
        public void SaveBasisMonitor()
        {
            // The basis monitor is saved under root/basisMonitorItem/TemplateID. Occupied
            // positions are saved per template.
            if (template != null)
            {
                string str = Path.Combine((base.Container as FutureSpotArbitrage).GetRootPath(), "basisMonitorItem");
                str = Path.Combine(str, template.templateSetting.TemplateID);
                // The path ends in the template ID, so each template's monitor state is saved
                // separately, and the positions below are keyed by the same ID.
                template.BasisMonitorItem.Save(str);

                //保存持仓信息
                SELLAFENContext.EntrustData.Save(((FutureSpotArbitrage)base.Container).GetRootPath(), "occupyPosition", template.templateSetting.TemplateID, template.PortfolioInfo);
            }
        }
 

        //重新启动(加载时启动)
        public void RestartSolutions(DetailTemplateSetting obj)
        {
            // The armed flags are set before anything is checked, so a template that fails later
            // still leaves IsStart true. The manual fields are reset first, just as on a "null"
            // choice.
            IsStart = true;
            IsStop = false;
            SolutionDataGridState = true;
            ManualNumToInit();
            // A null template ID does nothing, while "null" means no template was chosen.
            if (obj.TemplateID == null)
            {

            }
            else if (obj.TemplateID == "null")
            {
                solutionIsNull = true;
                SolutionItemID = "";
            }
            else
            {
                // ObjDataIsRight reads this item's grid rows and, only when a template is already
                // bound, that template's directions, not obj's.
                if (ObjDataIsRight(obj) == false)
                {
                    return;
                }
                // Data is checked before quotes. A template is reused if it is already registered,
                // and its quotes are checked only when it is created.
                if (futureSpotArbitrage.TemplateRegion == null)
                {
                    return;
                }
                if (futureSpotArbitrage.TemplateRegion.ContainsKey(obj.TemplateID) == false)
                {
                    // Quotes are checked only when a new TemplateItem must be created. An already
                    // registered template is reused without a quote check.
                    if (ObjIsRight(obj) == false)
                    {
                        return;
                    }
                    // The registration steps are the same as on SelectTemplate's first-time path,
                    // so items restored later with the same ID reuse this instance.
                    this.template = new TemplateItem();
                    template.SetContainer(futureSpotArbitrage);
                    template.SetTemplateSetting(obj);
                    SolutionItemID = obj.TemplateID;
                    futureSpotArbitrage.TemplateRegion.Add(obj.TemplateID, template);//////解决方案相关
                    template.BasisMonitorItem.Run();
                    futureSpotArbitrage.BasisMonitorRegion.BasisMonitorItems.Add(template.BasisMonitorItem);
                }
                else
                {
                    foreach (KeyValuePair<string, TemplateItem> item in futureSpotArbitrage.TemplateRegion)
                    {
                        if (item.Key == obj.TemplateID)
                        {
                            this.template = futureSpotArbitrage.TemplateRegion[item.Key];
                            SolutionItemID = obj.TemplateID;
                        }
                    }
                }
                // These repeat the flags set at entry and also open the template combo box, but
                // only after the bind succeeded.
                IsStart = true;
                IsStop = false;
                SolutionDataGridState = true;
                SolutionComboboxState = true;
            }


        }

        //关闭系统先停止解决方案
        public void StopAllSolutionsOrder()
        {

            // The loop removes items from the same list it is enumerating. Whether that works
            // depends on RemoveSolutionsList.
            foreach (SolutionsItem item in template.SolutionsList)
            {
                // Unlike StopOrderCommand, this sets IsStart false and IsStop true, so start does
                // nothing afterwards. StartOrderState and the monitor locks are not touched.
                item.IsStart = false;
                item.IsStop = true;
                item.IsEnableDataGrid = true;
                item.SolutionComboboxState = true;
                template.RemoveSolutionsList(item);
            }
        }

        private void GetOutCalcResult(ArbitrageData arbitrageData, int SeiesNo, ArbitrageDirectionEnum ard, ArbitrageTradeCategoriesEnum atce = ArbitrageTradeCategoriesEnum.Normal)
        {
            // This fills the header of an ArbitrageData record: template identity, direction
            // enums, trigger time and batch numbers. DateTime.Now is read separately for each
            // field, so the time and date strings can differ slightly from ArbitrageTriggerTime.
            arbitrageData.TemplateID = this.template.templateSetting.TemplateID;
            arbitrageData.ArbitrageDirection = ard;
            arbitrageData.ArbitrageTradeCategories = atce;
            arbitrageData.ArbitrageTriggerTime = DateTime.Now;
            arbitrageData.ArbitrageTriggerTimeFormat = DateTime.Now.ToLongTimeString();
            arbitrageData.ArbitrageTriggerDateFormat = DateTime.Now.ToLongDateString();
            arbitrageData.StockBatchNo = SeiesNo;
            string date = DateTime.Now.ToString("yyyyMMdd").Replace("/", "");
            // The transaction ID is the date plus the batch number with its first four characters
            // removed. For example, batch 12345678 on a given day gives "yyyyMMdd/5678". A batch
            // number shorter than five digits makes Substring throw an exception.
            arbitrageData.ArbitrageTransactionID = date + "/" + SeiesNo.ToString().Substring(4);
            arbitrageData.ArbitrageTemplateName = template.templateSetting.Name;
            // Only the DisableClose and Short build directions give Sell, and every other value
            // gives Buy. The close methods use this helper too, so their records also take the
            // build-side direction.
            if (template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.DisableClose
                || template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.Short)
            {
                arbitrageData.Direction = ArbitrageDirections.Sell;
            }
            else
            {
                arbitrageData.Direction = ArbitrageDirections.Buy;
            }
        }
        #region 双建双平
        public void BuildTwoSide(ManualParam manualParam)
        {
            // The record is prepared on the calling thread: batch number, header, monitor entry,
            // manual handicaps and order requests. Only the sends and their bookkeeping run in the
            // background task below.
            ArbitrageMethod arbitrageMethod = new ArbitrageMethod();
            ArbitrageData Data = new ArbitrageData();
            Data.SetContainer(futureSpotArbitrage);
            OrderAction orderAction = new OrderAction();
            arbitrageMethod.SetContainer(futureSpotArbitrage);
            int returnNum = 0;
            // The batch number comes from the trade adapter per template. SaveID writes the
            // counter to disk right away so it is not reused after a restart.
            int SeiesNo = futureSpotArbitrage.TradeAdapter.GetBatchNo(this.template.templateSetting.TemplateID);
            (Container as FutureSpotArbitrage).TradeAdapter.SaveID(template.SaveTradeAdapterIDPath); 
            // The header is filled before the record is added to the monitor, so the row appears
            // with its batch number and trigger time already set.
            GetOutCalcResult(Data, SeiesNo, ArbitrageDirectionEnum.Build, ArbitrageTradeCategoriesEnum.Normal);
            int spotNumber = manualParam.ManualSpotNumber;
            returnNum = manualParam.ManualFutureNumber;
            // ArbitrageData is added to the monitor on the UI thread because ArbitrageInfoRegion
            // is bound to WPF.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.AddData(Data);
            }));



            orderAction.TemplateID = this.template.templateSetting.TemplateID;
            orderAction.TemplateName = this.template.templateSetting.Name;

            orderAction.ArbitrageTradeCategories = ArbitrageTradeCategoriesEnum.Normal;
            Data.ArbitrageManualUnilateralState = "手工双建";
            //手动设值
            ManualCalcResult(manualParam);
            // Both helpers point ManualTempCalcResult at the monitor's live CalcResult and write
            // the build handicaps into it. ManualCalcResult accepts a null CalcResult, but
            // ManualFutureResult then throws, and the command's catch handles it.
            ManualFutureResult(manualParam);
            Data.ArbitrageBeforeEntrustBasis = ManualTempCalcResult.basis;
            Data.ArbitrageBeforeEntrustHandicap = ManualTempCalcResult.buildCombination;
            LogInfo(template.templateSetting.Name, "双建期货向交易所发送建仓指令,交易批次号:" + SeiesNo.ToString(), HSLogLevel.Debug);
            // The future request is sized by the lot count and the basket request by the basket
            // count, both taken from the parameter copies.
            var futureEntrust = template.BuildFutureOrder(ManualTempCalcResult, returnNum, orderAction.ArbitrageTradeCategories);
            var OrderNormalStocks = template.BuildCombinationOrder(ManualTempCalcResult, spotNumber, orderAction.ArbitrageTradeCategories);

            // The entrust counter goes up once per manual action, before CalcEntureNumber reads
            // the stock requests.
            Data.ArbitrageEntrustNumber++;
            arbitrageMethod.CalcEntureNumber(OrderNormalStocks, Data);
           
            arbitrageMethod.SpotGetValue(ManualTempCalcResult, OrderNormalStocks, Data, SeiesNo, spotNumber); 
            Task.Factory.StartNew(() =>
            {
                // Inside the task, the future fill is read and SetOrderAction registers the action
                // before any order goes out. SetOrderAction runs again once the future response is
                // known.
                arbitrageMethod.TwoSideManualFutureGetValue(ManualTempCalcResult, futureEntrust, Data, returnNum);//读取手工监控计算结果
                template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, Data, orderAction, ArbitrageDirectionEnum.Build, OrderNormalStocks, futureEntrust, SeiesNo, returnNum, OrderTypeEnum.Manual);
                // BuildIsFutureFirst sets which leg is sent first. Both branches send the same two
                // orders and register the same withdraw info.
                if (template.templateSetting.BuildCloseSetting.BuildIsFutureFirst == true)
                {
                    //期货下单
                    LogInfo(template.templateSetting.Name, "期货合约代码:" + futureEntrust.ContractCode + ",向交易所发送建仓指令", HSLogLevel.Debug);
                    // A future amount of zero skips the future order, and the stock leg is still
                    // sent.
                    if (futureEntrust.EntrustAmount != 0)
                    {
                        var futuEntrustResponse = SELLAFENContext.EntrustData.FutuEntrust(futureEntrust, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.Future))
                        {
                            ModelId = "WH",
                            StrategyID = this.template.templateSetting.TemplateID,
                            TriggerId = SeiesNo.ToString(),
                            TriggerInfo = "期货拟定委托参数"
                        }, true);

                        // GetFutureKey derives a key from the response, and OrderActionRegion
                        // stores it against this batch number.
                        var futureKey = ArbitrageHelper.GetFutureKey(futuEntrustResponse);
                        futureSpotArbitrage.OrderActionRegion.AddFutureKey(futureKey, SeiesNo);
                        SELLAFENUserContext.Logger.LogInfo($"双建期货--》返回结果：FrontId={futuEntrustResponse.FrontId}; SessionId={futuEntrustResponse.SessionId}; OrderRef={futuEntrustResponse.OrderRef}");
                        //添加撤单数据************************
                        this.template.SetFutuWithdrawInfo(SeiesNo, futuEntrustResponse, false, false, futureEntrust);
                        // SetOrderAction runs a second time once the future response is known.
                        this.template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, Data, orderAction, ArbitrageDirectionEnum.Build, OrderNormalStocks, futureEntrust, SeiesNo, returnNum, OrderTypeEnum.Manual);
                        ErrorInfo(futuEntrustResponse, "期货向交易所发送建仓指令失败,");
                    }
                    else
                    {
                        LogInfo(template.templateSetting.Name, "期货空单没有委托", HSLogLevel.Warn);
                    }

                    LogInfo(template.templateSetting.Name, "股票向交易所发送买卖指令", HSLogLevel.Debug);

                    // An empty basket skips only the stock send. In this branch the future leg has
                    // already been sent if its amount was non-zero.
                    if (OrderNormalStocks.Count == 0)
                    {
                        LogInfo(template.templateSetting.Name, "该合约没有持仓", HSLogLevel.Warn);

                    }
                    else
                    {
                        var stockEntrustResponse = SELLAFENContext.EntrustData.ComStockEntrust(OrderNormalStocks, SeiesNo, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.ComStock))
                        {
                            ModelId = "WH",
                            StrategyID = this.template.templateSetting.TemplateID,
                            TriggerId = SeiesNo.ToString(),
                            TriggerInfo = "期货拟定委托参数"
                        }, true);
                        // The stock response is stored under the batch number before the withdraw
                        // info is registered, in the same order as in the other branch.
                        this.template.AddSpotResponseToDic(stockEntrustResponse, SeiesNo);

                        this.template.SetStockWithdrawInfo(SeiesNo, stockEntrustResponse, false, false, OrderNormalStocks);
                        ErrorInfo(stockEntrustResponse, "期货向交易所发送建仓指令失败,");
                    }
                }
                else
                {
                    // Stock first: the basket is sent and recorded before the future leg, and each
                    // leg is still skipped on its own empty or zero amount.
                    LogInfo(template.templateSetting.Name, "股票向交易所发送买卖指令", HSLogLevel.Debug);

                    if (OrderNormalStocks.Count == 0)
                    {
                        LogInfo(template.templateSetting.Name, "该合约没有持仓", HSLogLevel.Warn);
                    }
                    else
                    {
                        var stockEntrustResponse = SELLAFENContext.EntrustData.ComStockEntrust(OrderNormalStocks, SeiesNo, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.ComStock))
                        {
                            ModelId = "WH",
                            StrategyID = this.template.templateSetting.TemplateID,
                            TriggerId = SeiesNo.ToString(),
                            TriggerInfo = "股票拟定委托参数"
                        }, true);
                        this.template.AddSpotResponseToDic(stockEntrustResponse, SeiesNo);

                        this.template.SetStockWithdrawInfo(SeiesNo, stockEntrustResponse, false, false, OrderNormalStocks);
                        ErrorInfo(stockEntrustResponse, "期货向交易所发送建仓指令失败,");
                    }

                    LogInfo(template.templateSetting.Name, "期货合约代码:" + futureEntrust.ContractCode + ",向交易所发送建仓指令", HSLogLevel.Debug);
                    if (futureEntrust.EntrustAmount != 0)
                    {
                        var futuEntrustResponse = SELLAFENContext.EntrustData.FutuEntrust(futureEntrust, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.Future))
                        {
                            ModelId = "WH",
                            StrategyID = this.template.templateSetting.TemplateID,
                            TriggerId = SeiesNo.ToString(),
                            TriggerInfo = "股票拟定委托参数"
                        }, true);

                        var futureKey = ArbitrageHelper.GetFutureKey(futuEntrustResponse);
                        futureSpotArbitrage.OrderActionRegion.AddFutureKey(futureKey, SeiesNo);
                        //添加撤单数据************************
                        this.template.SetFutuWithdrawInfo(SeiesNo, futuEntrustResponse, false, false, futureEntrust);
                        SELLAFENUserContext.Logger.LogInfo($"双建期货--》返回结果：FrontId={futuEntrustResponse.FrontId}; SessionId={futuEntrustResponse.SessionId}; OrderRef={futuEntrustResponse.OrderRef}");
                        this.template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, Data, orderAction, ArbitrageDirectionEnum.Build, OrderNormalStocks, futureEntrust, SeiesNo, returnNum, OrderTypeEnum.Manual);
                        ErrorInfo(futuEntrustResponse, "期货向交易所发送建仓指令失败,");
                    }
                    else
                    {
                        LogInfo(template.templateSetting.Name, "期货空单没有委托", HSLogLevel.Warn);
                    }

                }
                // This runs after both legs are sent. ManualIsState is then re-enabled from the
                // background thread.
                this.template.AfterFuZhiMethod(ManualTempCalcResult, arbitrageMethod, Data, orderAction, SeiesNo, returnNum, OrderTypeEnum.Manual);
                // ManualIsState is set again from the background thread once AfterFuZhiMethod
                // returns.
                ManualIsState = true;
            }); 
        }


        public void CloseTwoSide(ManualParam manualParam)
        {

            // This mirrors BuildTwoSide with close-side requests and CloseIsFutureFirst. The
            // difference is that the future fill is read only inside the task, after a future
            // order was actually sent.
            ArbitrageMethod arbitrageMethod = new ArbitrageMethod();
            ArbitrageData Data = new ArbitrageData();
            Data.SetContainer(futureSpotArbitrage);
            OrderAction orderAction = new OrderAction();
            arbitrageMethod.SetContainer(futureSpotArbitrage);
            int returnNum = 0;
            int SeiesNo = futureSpotArbitrage.TradeAdapter.GetBatchNo(this.template.templateSetting.TemplateID);
            (Container as FutureSpotArbitrage).TradeAdapter.SaveID(template.SaveTradeAdapterIDPath); 
            // Close records reuse the build-side direction rule in GetOutCalcResult.
            GetOutCalcResult(Data, SeiesNo, ArbitrageDirectionEnum.Close, ArbitrageTradeCategoriesEnum.Normal);
            returnNum = manualParam.ManualFutureNumber;
            int spotNumber = manualParam.ManualSpotNumber;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.AddData(Data);
            }));

            orderAction.ArbitrageTradeCategories = ArbitrageTradeCategoriesEnum.Normal;
            // The record gets the same "手工双建" state label that the build path uses.
            Data.ArbitrageManualUnilateralState = "手工双建";

            // Both helpers write the close handicaps into the live CalcResult. Neither checks for
            // null, so a missing CalcResult throws here, on the calling thread.
            ManualCloseCalcResult(manualParam);
            ManualCloseFutureResult(manualParam);
            Data.ArbitrageBeforeEntrustBasis = ManualTempCalcResult.basis;
            Data.ArbitrageBeforeEntrustHandicap = ManualTempCalcResult.closeCombination;
            LogInfo(template.templateSetting.Name, "双平期货交易所发送平仓指令,交易批次号:" + SeiesNo.ToString(), HSLogLevel.Debug);
            var futureEntrust = template.CloseFutureOrder(ManualTempCalcResult, returnNum, orderAction.ArbitrageTradeCategories);
            var OrderNormalStocks = template.CloseCombinationOrder(ManualTempCalcResult, spotNumber, orderAction.ArbitrageTradeCategories);


            // Here SpotGetValue runs before the entrust counter goes up, the reverse of
            // BuildTwoSide's order.
            arbitrageMethod.SpotGetValue(ManualTempCalcResult, OrderNormalStocks, Data, SeiesNo, spotNumber);
            Data.ArbitrageEntrustNumber++;

            arbitrageMethod.CalcEntureNumber(OrderNormalStocks, Data);
            Task.Factory.StartNew(() =>
            { 
                // The action is registered once before either send, and again after a future
                // response arrives.
                template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, Data, orderAction, ArbitrageDirectionEnum.Close, OrderNormalStocks, futureEntrust, SeiesNo, returnNum, OrderTypeEnum.Manual);
                if (template.templateSetting.BuildCloseSetting.CloseIsFutureFirst == true)
                {
                    LogInfo(template.templateSetting.Name, "期货合约代码:" + futureEntrust.ContractCode + ",向交易所发送平仓指令", HSLogLevel.Debug);
                    if (futureEntrust.EntrustAmount != 0)
                    {
                        var futuEntrustResponse = SELLAFENContext.EntrustData.FutuEntrust(futureEntrust, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.Future))
                        {
                            ModelId = "WH",
                            StrategyID = this.template.templateSetting.TemplateID,
                            TriggerId = SeiesNo.ToString(),
                            TriggerInfo = "期货拟定委托参数"
                        }, true);
                        //添加撤单数据************************
                        this.template.SetFutuWithdrawInfo(SeiesNo, futuEntrustResponse, false, false, futureEntrust);
                        var futureKey = ArbitrageHelper.GetFutureKey(futuEntrustResponse);
                        futureSpotArbitrage.OrderActionRegion.AddFutureKey(futureKey, SeiesNo);
                        SELLAFENUserContext.Logger.LogInfo($"双平期货--》返回结果：FrontId={futuEntrustResponse.FrontId}; SessionId={futuEntrustResponse.SessionId}; OrderRef={futuEntrustResponse.OrderRef}");
                        this.template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, Data, orderAction, ArbitrageDirectionEnum.Close, OrderNormalStocks, futureEntrust, SeiesNo, returnNum, OrderTypeEnum.Manual);
                        //异步处理期货平仓回报~~getvalue
                        arbitrageMethod.TwoSideManualFutureGetValue(ManualTempCalcResult, futureEntrust, Data, returnNum);//读取手工监控计算结果
                        ErrorInfo(futuEntrustResponse, "期货向交易所发送平仓指令失败,");
                    }
                    else
                    {
                        LogInfo(template.templateSetting.Name, "期货空单没有委托", HSLogLevel.Warn);
                    }
                    LogInfo(template.templateSetting.Name, "股票向交易所发送买卖指令", HSLogLevel.Debug);

                    if (OrderNormalStocks.Count == 0)
                    {
                        LogInfo(template.templateSetting.Name, "该合约没有持仓", HSLogLevel.Warn);

                    }
                    else
                    {
                        var stockEntrustResponse = SELLAFENContext.EntrustData.ComStockEntrust(OrderNormalStocks, SeiesNo, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.ComStock))
                        {
                            ModelId = "WH",
                            StrategyID = this.template.templateSetting.TemplateID,
                            TriggerId = SeiesNo.ToString(),
                            TriggerInfo = "期货拟定委托参数"
                        }, true);

                        this.template.SetStockWithdrawInfo(SeiesNo, stockEntrustResponse, false, false, OrderNormalStocks);
                        this.template.AddSpotResponseToDic(stockEntrustResponse, SeiesNo);
                        ErrorInfo(stockEntrustResponse, "期货向交易所发送平仓指令失败,");
                    }
                }
                else
                {
                    LogInfo(template.templateSetting.Name, "股票向交易所发送买卖指令", HSLogLevel.Debug);

                    if (OrderNormalStocks.Count == 0)
                    {
                        LogInfo(template.templateSetting.Name, "该合约没有持仓", HSLogLevel.Warn);
                    }
                    else
                    {
                        var stockEntrustResponse = SELLAFENContext.EntrustData.ComStockEntrust(OrderNormalStocks, SeiesNo, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.ComStock))
                        {
                            ModelId = "WH",
                            StrategyID = this.template.templateSetting.TemplateID,
                            TriggerId = SeiesNo.ToString(),
                            TriggerInfo = "股票拟定委托参数"
                        }, true);

                        this.template.SetStockWithdrawInfo(SeiesNo, stockEntrustResponse, false, false, OrderNormalStocks);
                        this.template.AddSpotResponseToDic(stockEntrustResponse, SeiesNo);
                        ErrorInfo(stockEntrustResponse, "期货向交易所发送平仓指令失败,");
                    }

                    LogInfo(template.templateSetting.Name, "期货合约代码:" + futureEntrust.ContractCode + ",向交易所发送平仓指令", HSLogLevel.Debug);
                    if (futureEntrust.EntrustAmount != 0)
                    {
                        var futuEntrustResponse = SELLAFENContext.EntrustData.FutuEntrust(futureEntrust, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.Future))
                        {
                            ModelId = "WH",
                            StrategyID = this.template.templateSetting.TemplateID,
                            TriggerId = SeiesNo.ToString(),
                            TriggerInfo = "股票拟定委托参数"
                        }, true);
                        //添加撤单数据************************
                        this.template.SetFutuWithdrawInfo(SeiesNo, futuEntrustResponse, false, false, futureEntrust);
                        var futureKey = ArbitrageHelper.GetFutureKey(futuEntrustResponse);
                        futureSpotArbitrage.OrderActionRegion.AddFutureKey(futureKey, SeiesNo);
                        SELLAFENUserContext.Logger.LogInfo($"双平期货--》返回结果：FrontId={futuEntrustResponse.FrontId}; SessionId={futuEntrustResponse.SessionId}; OrderRef={futuEntrustResponse.OrderRef}");
                        this.template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, Data, orderAction, ArbitrageDirectionEnum.Close, OrderNormalStocks, futureEntrust, SeiesNo, returnNum, OrderTypeEnum.Manual);
                        //异步处理期货平仓回报~~getvalue
                        arbitrageMethod.TwoSideManualFutureGetValue(ManualTempCalcResult, futureEntrust, Data, returnNum);//读取手工监控计算结果
                        ErrorInfo(futuEntrustResponse, "期货向交易所发送平仓指令失败,");
                    }
                    else
                    {
                        LogInfo(template.templateSetting.Name, "期货空单没有委托", HSLogLevel.Warn);
                    }

                }
                this.template.AfterFuZhiMethod(ManualTempCalcResult, arbitrageMethod, Data, orderAction, SeiesNo, returnNum, OrderTypeEnum.Manual);
                ManualIsState = true;
            });

          
        }
        #endregion

        #region 单建单平
        public void BuildSpotOrder(ManualParam manualParam)
        {
            // Sends only the stock basket for a build. A matching pending future-only build is
            // merged with it, and otherwise a new batch is started.
            ArbitrageMethod arbitrageMethod = new ArbitrageMethod();
            ArbitrageData arbitrageData = new ArbitrageData();
            OrderAction orderAction = new OrderAction();
            arbitrageMethod.SetContainer(futureSpotArbitrage);
            arbitrageData.SetContainer(futureSpotArbitrage);
            int SeiesNo = 0;
            int multiple = manualParam.ManualSpotNumber;
            List<Info> infoList = futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.ArbitrageShowData.OrderBy(x => x.ArbitrageData.ArbitrageTriggerTime).ToList<Info>();
            // A spot build is merged into the earliest future-only build ("手工期货买回") of this
            // template, which is found by trigger time. The merged record takes that batch number
            // and becomes "手工双建" instead of starting a new batch.
            Info info = infoList.Where((Info aa) => aa.ArbitrageData.ArbitrageManualUnilateralState == "手工期货买回" && aa.ArbitrageData.TemplateID == this.template.templateSetting.TemplateID).FirstOrDefault<Info>();
            if (info != null)
            {
                // The merged record is the object already shown in the monitor. AddData below
                // receives it again, and GetOutCalcResult overwrites its header.
                arbitrageData = info.ArbitrageData;
                LogInfo(template.templateSetting.Name, "合并股票买回:交易批次号:" + arbitrageData.StockBatchNo.ToString(), HSLogLevel.Debug);
                SeiesNo = arbitrageData.StockBatchNo;
                arbitrageData.ArbitrageManualUnilateralState = "手工双建";


            }
            else
            {
                arbitrageData.ArbitrageManualUnilateralState = "手工买回";
                // With no match, a new batch number is drawn and saved to disk right away, as in
                // the two-sided paths.
                SeiesNo = futureSpotArbitrage.TradeAdapter.GetBatchNo(this.template.templateSetting.TemplateID);
                (Container as FutureSpotArbitrage).TradeAdapter.SaveID(template.SaveTradeAdapterIDPath); 
                LogInfo(template.templateSetting.Name, "交易批次号:" + SeiesNo.ToString(), HSLogLevel.Debug);
            }
            // For a merged record this replaces the trigger time and transaction ID with the
            // current time and the reused batch number.
            GetOutCalcResult(arbitrageData, SeiesNo, ArbitrageDirectionEnum.Build, ArbitrageTradeCategoriesEnum.Normal);
            ManualCalcResult(manualParam);
            orderAction.ArbitrageTradeCategories = ArbitrageTradeCategoriesEnum.Normal;
            arbitrageData.ArbitrageBeforeEntrustBasis = ManualTempCalcResult.basis;
            arbitrageData.ArbitrageBeforeEntrustHandicap = ManualTempCalcResult.buildCombination;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.AddData(arbitrageData);
            }));

            // The basket requests are built from the same ManualTempCalcResult that
            // ManualCalcResult just updated with the spot handicap.
            var OrderNormalStocks = template.BuildCombinationOrder(ManualTempCalcResult, multiple, orderAction.ArbitrageTradeCategories);
            arbitrageMethod.CalcEntureNumber(OrderNormalStocks, arbitrageData);
            // No future leg is sent, so SetOrderAction gets a null future request together with
            // OrderTypeEnum.ManualSpot.
            FutureEntrustRequest futureEntrust = null;

            // With an empty stock list, nothing is sent and ManualIsState is set back to
            // true at once.
            if (OrderNormalStocks.Count == 0)
            {
                LogInfo(template.templateSetting.Name, "该合约没有持仓", HSLogLevel.Warn);
                ManualIsState = true;
            }
            else
            {
                // SetOrderAction runs on the calling thread before the task, unlike the
                // future-only paths, which call it inside their task.
                template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, arbitrageData, orderAction, ArbitrageDirectionEnum.Build, OrderNormalStocks, futureEntrust, SeiesNo, multiple, OrderTypeEnum.ManualSpot);

                Task.Factory.StartNew(() =>
                {
                    var stockEntrustResponse = SELLAFENContext.EntrustData.ComStockEntrust(OrderNormalStocks, SeiesNo, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.ComStock))
                    {
                        ModelId = "WH",
                        StrategyID = this.template.templateSetting.TemplateID,
                        TriggerId = SeiesNo.ToString(),
                        TriggerInfo = "股票拟定委托参数"
                    }, true);

                    this.template.SetStockWithdrawInfo(SeiesNo, stockEntrustResponse, false, false, OrderNormalStocks);
                    this.template.AddSpotResponseToDic(stockEntrustResponse, SeiesNo);
                    // The stock fill is read after the response has been stored, then errors are
                    // logged and AfterFuZhiMethod runs.
                    arbitrageMethod.SpotGetValue(ManualTempCalcResult, OrderNormalStocks, arbitrageData, SeiesNo, multiple);
                    ErrorInfo(stockEntrustResponse, "股票向交易所发送买卖指令失败,");

                    this.template.AfterFuZhiMethod(ManualTempCalcResult, arbitrageMethod, arbitrageData, orderAction, SeiesNo, multiple, OrderTypeEnum.ManualSpot);
                    ManualIsState = true;
                });
            }

        }

        public void BuildFutureOrder(ManualParam manualParam)
        {
            ArbitrageMethod arbitrageMethod = new ArbitrageMethod();
            ArbitrageData arbitrageData = new ArbitrageData();
            OrderAction orderAction = new OrderAction();
            arbitrageMethod.SetContainer(futureSpotArbitrage);
            arbitrageData.SetContainer(futureSpotArbitrage);
            int multiple = manualParam.ManualFutureNumber;
            int SeiesNo = 0;
            // The handicap is written before the merge lookup, so it reaches CalcResult even when
            // the order is later skipped for a zero amount.
            ManualFutureResult(manualParam);
            List<Info> infoList = futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.ArbitrageShowData.OrderBy(x => x.ArbitrageData.ArbitrageTriggerTime).ToList<Info>();
            // This is the mirror of the spot build. A future build is merged into the earliest
            // spot-only build ("手工买回") of the same template, and that record is relabelled "手工双建".
            Info info = infoList.Where((Info aa) => aa.ArbitrageData.ArbitrageManualUnilateralState == "手工买回" && aa.ArbitrageData.TemplateID == this.template.templateSetting.TemplateID).FirstOrDefault<Info>();
            if (info != null)
            {
                arbitrageData = info.ArbitrageData;
                LogInfo(template.templateSetting.Name, "合并期货买回:交易批次号:" + arbitrageData.StockBatchNo.ToString(), HSLogLevel.Debug);
                SeiesNo = arbitrageData.StockBatchNo;
                arbitrageData.ArbitrageManualUnilateralState = "手工双建";
            }
            else
            {
                // This label is the one BuildSpotOrder looks for, so a later spot build merges
                // into this record.
                arbitrageData.ArbitrageManualUnilateralState = "手工期货买回";
                SeiesNo = futureSpotArbitrage.TradeAdapter.GetBatchNo(this.template.templateSetting.TemplateID);
                (Container as FutureSpotArbitrage).TradeAdapter.SaveID(template.SaveTradeAdapterIDPath); 
                LogInfo(template.templateSetting.Name, "交易批次号:" + SeiesNo.ToString(), HSLogLevel.Debug);
            }
            GetOutCalcResult(arbitrageData, SeiesNo, ArbitrageDirectionEnum.Build, ArbitrageTradeCategoriesEnum.Normal);
            arbitrageData.ArbitrageBeforeEntrustBasis = ManualTempCalcResult.basis;
            arbitrageData.ArbitrageBeforeEntrustHandicap = ManualTempCalcResult.buildCombination;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.AddData(arbitrageData);
            }));

            orderAction.ArbitrageTradeCategories = ArbitrageTradeCategoriesEnum.Normal;
            var futureEntrust = template.BuildFutureOrder(ManualTempCalcResult, multiple, orderAction.ArbitrageTradeCategories);
            // No basket is sent on this path, and OrderNormalStocks stays null for SetOrderAction.
            var OrderNormalStocks = (List<StockEntrustRequest>)null;

            // The counter goes up even when the amount turns out to be zero and nothing is sent.
            arbitrageData.ArbitrageEntrustNumber++;

            // With a zero future amount, nothing is sent and ManualIsState is set back to
            // true at once.
            if (futureEntrust.EntrustAmount != 0)
            {
                Task.Factory.StartNew(() =>
                {
                    template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, arbitrageData, orderAction, ArbitrageDirectionEnum.Build, OrderNormalStocks, futureEntrust, SeiesNo, multiple, OrderTypeEnum.Futures);

                    var futuEntrustResponse = SELLAFENContext.EntrustData.FutuEntrust(futureEntrust, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.Future))
                    {
                        ModelId = "WH",
                        StrategyID = this.template.templateSetting.TemplateID,
                        TriggerId = SeiesNo.ToString(),
                        TriggerInfo = "期货拟定委托参数"
                    }, true);

                    //添加撤单数据************************
                    this.template.SetFutuWithdrawInfo(SeiesNo, futuEntrustResponse, false, false, futureEntrust);
                    var futureKey = ArbitrageHelper.GetFutureKey(futuEntrustResponse);
                    futureSpotArbitrage.OrderActionRegion.AddFutureKey(futureKey, SeiesNo);
                    SELLAFENUserContext.Logger.LogInfo($"手工买回期货--》返回结果：FrontId={futuEntrustResponse.FrontId}; SessionId={futuEntrustResponse.SessionId}; OrderRef={futuEntrustResponse.OrderRef}");
                    // After the response has been recorded, the single-leg future fill is read
                    // with the lot count as its multiple.
                    arbitrageMethod.UnilateralFutureGetValue(ManualTempCalcResult, futureEntrust, arbitrageData, SeiesNo, multiple);

                    ErrorInfo(futuEntrustResponse, "手工买回期货向交易所发送建仓指令失败,");

                    this.template.AfterFuZhiMethod(ManualTempCalcResult, arbitrageMethod, arbitrageData, orderAction, SeiesNo, multiple, OrderTypeEnum.Futures);
                    ManualIsState = true;

                });

            }
            else
            {
                LogInfo(template.templateSetting.Name, "期货空单没有委托", HSLogLevel.Warn);
                ManualIsState = true;
            }

        }

        #endregion

        #region 单平
        public void CloseSpotOrder(ManualParam manualParam)
        {
            // Sends only the basket for a close, merging with a pending future-only close when one
            // exists.
            int multiple = manualParam.ManualSpotNumber;
            int SeiesNo = 0;
            ArbitrageMethod arbitrageMethod = new ArbitrageMethod();
            ArbitrageData arbitrageData = new ArbitrageData();
            OrderAction orderAction = new OrderAction();
            arbitrageMethod.SetContainer(futureSpotArbitrage);
            arbitrageData.SetContainer(futureSpotArbitrage);
            List<Info> infoList = futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.ArbitrageShowData.OrderBy(x => x.ArbitrageData.ArbitrageTriggerTime).ToList<Info>();
            // A spot close is merged into the earliest future-only close ("手工期货卖出") of this
            // template and reuses its batch number.
            Info info = infoList.Where((Info aa) => aa.ArbitrageData.ArbitrageManualUnilateralState == "手工期货卖出" && aa.ArbitrageData.TemplateID == this.template.templateSetting.TemplateID).FirstOrDefault<Info>();
            if (info != null)
            {
                arbitrageData = info.ArbitrageData;
                LogInfo(template.templateSetting.Name, "合并股票卖出:交易批次号:" + arbitrageData.StockBatchNo.ToString(), HSLogLevel.Debug);
                SeiesNo = arbitrageData.StockBatchNo;
                arbitrageData.ArbitrageManualUnilateralState = "手工双建";
            }
            else
            {
                // This label is the one CloseFutureOrder looks for when it merges a later future
                // close.
                arbitrageData.ArbitrageManualUnilateralState = "手工卖出";
                SeiesNo = futureSpotArbitrage.TradeAdapter.GetBatchNo(this.template.templateSetting.TemplateID);
                (Container as FutureSpotArbitrage).TradeAdapter.SaveID(template.SaveTradeAdapterIDPath); 
                LogInfo(template.templateSetting.Name, "交易批次号:" + SeiesNo.ToString(), HSLogLevel.Debug);
            }
            GetOutCalcResult(arbitrageData, SeiesNo, ArbitrageDirectionEnum.Close, ArbitrageTradeCategoriesEnum.Normal);
            ManualCloseCalcResult(manualParam);

            arbitrageData.ArbitrageBeforeEntrustBasis = ManualTempCalcResult.basis;
            arbitrageData.ArbitrageBeforeEntrustHandicap = ManualTempCalcResult.closeCombination;
            orderAction.ArbitrageTradeCategories = ArbitrageTradeCategoriesEnum.Normal;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.AddData(arbitrageData);
            }));


            // The close basket requests are built after ManualCloseCalcResult has written the
            // close spot handicap into CalcResult.
            var OrderNormalStocks = template.CloseCombinationOrder(ManualTempCalcResult, multiple, orderAction.ArbitrageTradeCategories);
            arbitrageMethod.CalcEntureNumber(OrderNormalStocks, arbitrageData);
            FutureEntrustRequest futureEntrust = null;

            if (OrderNormalStocks.Count == 0)
            {
                LogInfo(template.templateSetting.Name, "该合约没有持仓", HSLogLevel.Warn);
                ManualIsState = true;
            }
            else
            {
                template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, arbitrageData, orderAction, ArbitrageDirectionEnum.Close, OrderNormalStocks, futureEntrust, SeiesNo, multiple, OrderTypeEnum.ManualSpot);

                Task.Factory.StartNew(() =>
                {

                    var stockEntrustResponse = SELLAFENContext.EntrustData.ComStockEntrust(OrderNormalStocks, SeiesNo, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.ComStock))
                    {
                        ModelId = "WH",
                        StrategyID = this.template.templateSetting.TemplateID,
                        TriggerId = SeiesNo.ToString(),
                        TriggerInfo = "股票拟定委托参数"
                    }, true);

                    this.template.SetStockWithdrawInfo(SeiesNo, stockEntrustResponse, false, false, OrderNormalStocks);
                    this.template.AddSpotResponseToDic(stockEntrustResponse, SeiesNo);
                    arbitrageMethod.SpotGetValue(ManualTempCalcResult, OrderNormalStocks, arbitrageData, SeiesNo, multiple);
                    ErrorInfo(stockEntrustResponse, "股票正股向交易所发送买卖指令失败,");

                    this.template.AfterFuZhiMethod(ManualTempCalcResult, arbitrageMethod, arbitrageData, orderAction, SeiesNo, multiple, OrderTypeEnum.ManualSpot);
                    ManualIsState = true;
                });
            }
        }

        public void CloseFutureOrder(ManualParam manualParam)
        {
            ArbitrageMethod arbitrageMethod = new ArbitrageMethod();
            ArbitrageData arbitrageData = new ArbitrageData();
            arbitrageData.SetContainer(futureSpotArbitrage);
            OrderAction orderAction = new OrderAction();
            arbitrageMethod.SetContainer(futureSpotArbitrage);
            int SeiesNo = 0;
            int returnNum = 0;
            returnNum = manualParam.ManualFutureNumber;
            // The close future handicap is written before anything else, so a null CalcResult
            // throws before a batch number is drawn.
            ManualCloseFutureResult(manualParam);
            // The basis and handicap are written onto the fresh ArbitrageData before the merge
            // lookup. When a pending record is found, the variable is replaced and these two
            // values are lost.
            arbitrageData.ArbitrageBeforeEntrustBasis = ManualTempCalcResult.basis;
            arbitrageData.ArbitrageBeforeEntrustHandicap = ManualTempCalcResult.closeCombination;
            List<Info> infoList = futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.ArbitrageShowData.OrderBy(x => x.ArbitrageData.ArbitrageTriggerTime).ToList<Info>();
            // A future close is merged into the earliest spot-only close ("手工卖出") of this
            // template. Only one pending single-leg record is merged at a time.
            Info info = infoList.Where((Info aa) => aa.ArbitrageData.ArbitrageManualUnilateralState == "手工卖出" && aa.ArbitrageData.TemplateID == this.template.templateSetting.TemplateID).FirstOrDefault<Info>();
            if (info != null)
            {
                
                arbitrageData = info.ArbitrageData;
                LogInfo(template.templateSetting.Name, "合并期货卖出:交易批次号:" + arbitrageData.StockBatchNo.ToString() + ",委托价格：", HSLogLevel.Debug);
                SeiesNo = arbitrageData.StockBatchNo;
                arbitrageData.ArbitrageManualUnilateralState = "手工双建";
            }
            else
            {
                // This label is the one CloseSpotOrder looks for when merging a later spot close.
                arbitrageData.ArbitrageManualUnilateralState = "手工期货卖出";
                SeiesNo = futureSpotArbitrage.TradeAdapter.GetBatchNo(this.template.templateSetting.TemplateID);
                (Container as FutureSpotArbitrage).TradeAdapter.SaveID(template.SaveTradeAdapterIDPath); 
                LogInfo(template.templateSetting.Name, "交易批次号:" + SeiesNo.ToString(), HSLogLevel.Debug);
            }
            GetOutCalcResult(arbitrageData, SeiesNo, ArbitrageDirectionEnum.Close, ArbitrageTradeCategoriesEnum.Normal);
            orderAction.ArbitrageTradeCategories = ArbitrageTradeCategoriesEnum.Normal;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                futureSpotArbitrage.ArbitrageMonitorRegion.ArbitrageInfoRegion.AddData(arbitrageData);
            }));

            var futureEntrust = template.CloseFutureOrder(ManualTempCalcResult, returnNum, orderAction.ArbitrageTradeCategories);
            var OrderNormalStocks = (List<StockEntrustRequest>)null;

            arbitrageData.ArbitrageEntrustNumber++;

            if (futureEntrust.EntrustAmount != 0)
            {
                Task.Factory.StartNew(() =>
                {
                    // As in the build future path, SetOrderAction runs once before the send and
                    // again after the response, with a null basket.
                    template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, arbitrageData, orderAction, ArbitrageDirectionEnum.Close, OrderNormalStocks, futureEntrust, SeiesNo, returnNum, OrderTypeEnum.Futures);

                    var futuEntrustResponse = SELLAFENContext.EntrustData.FutuEntrust(futureEntrust, new TriggerInfos(futureSpotArbitrage.GetAccount(OptionGroupAccountType.Future))
                    {
                        ModelId = "WH",
                        StrategyID = this.template.templateSetting.TemplateID,
                        TriggerId = SeiesNo.ToString(),
                        TriggerInfo = "期货拟定委托参数"
                    }, true);

                    //添加撤单数据************************
                    this.template.SetFutuWithdrawInfo(SeiesNo, futuEntrustResponse, false, false, futureEntrust);
                    var futureKey = ArbitrageHelper.GetFutureKey(futuEntrustResponse);
                    futureSpotArbitrage.OrderActionRegion.AddFutureKey(futureKey, SeiesNo);
                    SELLAFENUserContext.Logger.LogInfo($"手工卖出期货 --》返回结果：FrontId={futuEntrustResponse.FrontId}; SessionId={futuEntrustResponse.SessionId}; OrderRef={futuEntrustResponse.OrderRef}");
                    template.SetOrderAction(ManualTempCalcResult, arbitrageMethod, arbitrageData, orderAction, ArbitrageDirectionEnum.Close, OrderNormalStocks, futureEntrust, SeiesNo, returnNum, OrderTypeEnum.Futures);
                    arbitrageMethod.UnilateralFutureGetValue(ManualTempCalcResult, futureEntrust, arbitrageData, SeiesNo, returnNum);

                    ErrorInfo(futuEntrustResponse, "手工卖出期货向交易所发送建仓指令失败,");

                    this.template.AfterFuZhiMethod(ManualTempCalcResult, arbitrageMethod, arbitrageData, orderAction, SeiesNo, returnNum, OrderTypeEnum.Futures);
                    ManualIsState = true;
                });

            }
            else
            {
                LogInfo(template.templateSetting.Name, "期货空单没有委托", HSLogLevel.Warn);
                ManualIsState = true;
            }
        }
        #endregion

        #region 手工计算时设置手动盘口
        /*建仓现货手动盘口*/
        private void ManualCalcResult(ManualParam manualParam)
        {
            // The manual handicap is written straight into the live CalcResult shared with the
            // basis monitor. ManualTempCalcResult refers to that same object.
            ManualTempCalcResult = this.template.BasisMonitorItem.CalcResult;
            if (ManualTempCalcResult != null)
            {
                this.template.BasisMonitorItem.CalcResult.manualBuildSpotHandicap = manualParam.ManualSpotHandicap;
                this.template.BasisMonitorItem.CalcResult.manualBuildSpotOffset = manualParam.ManualSpotHandicapOffset;
            }
        }
        /*平仓现货手动盘口*/
        private void ManualCloseCalcResult(ManualParam manualParam)
        {
            ManualTempCalcResult = this.template.BasisMonitorItem.CalcResult;
            // There is no null check here, unlike ManualCalcResult. A null CalcResult throws, and
            // the command's catch handles it.
            this.template.BasisMonitorItem.CalcResult.manualCloseSpotHandicap = manualParam.ManualSpotHandicap;
            this.template.BasisMonitorItem.CalcResult.manualCloseSpotOffset = manualParam.ManualSpotHandicapOffset;
        }
        /*建仓期货手动盘口*/
        private void ManualFutureResult(ManualParam manualParam)
        {
            // There is no null check here, so a missing CalcResult throws before any order is
            // built.
            ManualTempCalcResult = this.template.BasisMonitorItem.CalcResult;
            this.template.BasisMonitorItem.CalcResult.manualBuildFutureHandicap = manualParam.ManualFutureHandicap;
            this.template.BasisMonitorItem.CalcResult.manualBuildFutureOffset = manualParam.ManualFutureHandicapOffset;
        }
        /*平仓期货手动盘口*/
        private void ManualCloseFutureResult(ManualParam manualParam)
        {
            // This writes the close future fields in the same way. Both the close helpers and
            // ManualFutureResult assume a CalcResult exists.
            ManualTempCalcResult = this.template.BasisMonitorItem.CalcResult;
            this.template.BasisMonitorItem.CalcResult.manualCloseFutureHandicap = manualParam.ManualFutureHandicap;
            this.template.BasisMonitorItem.CalcResult.manualCloseFutureOffset = manualParam.ManualFutureHandicapOffset;
        }
        #endregion

        #region 判断此次操作是手动还是自动,设置数量,基差,倍数
        //判断此次操作是手动还是自动,设置数量,基差,倍数
        public List<int> TemplateTiHuanNumber(DetailTemplateSetting obj)
        {
            // This returns two counts. [0] is how many items, automatic and manual, hold this
            // item's current SolutionItemID. [1] is how many already hold obj's template ID. When
            // both IDs are the same, everything is counted in [0] and [1] is 0. A [0] of 1 means
            // this item is the only user, so the caller can tear the old template down.
            List<int> count = new List<int>();
            int isFirstSelecte = 0;
            int isSecondSelecte = 0;
            // Both the automatic item list and the manual item list are walked with the same two
            // tests, so an item appears in a count once per list that holds it.
            foreach (SolutionsItem solutionsItem in futureSpotArbitrage.SolutionsRegion.SolutionItems)
            {
                if (solutionsItem.SolutionItemID == this.SolutionItemID)
                {
                    isFirstSelecte += 1;
                }
                if (solutionsItem.SolutionItemID == obj.TemplateID)
                {
                    isSecondSelecte += 1;
                }

            }
            foreach (SolutionsItem solutionsItem in futureSpotArbitrage.SolutionsRegion.ManualSolutionsItems)
            {
                if (solutionsItem.SolutionItemID == this.SolutionItemID)
                {
                    isFirstSelecte += 1;
                }
                if (solutionsItem.SolutionItemID == obj.TemplateID)
                {
                    isSecondSelecte += 1;
                }
            }

            // Reselecting the same template must not look like a second user of the new one.
            // Folding the counts together keeps the caller from building a duplicate TemplateItem.
            if (this.SolutionItemID == obj.TemplateID)
            {
                // For example, if this item and one other both hold T1 and both are listed,
                // reselecting T1 counts 2 in each slot. That folds to [4,0], so the caller skips
                // teardown.
                isFirstSelecte = isFirstSelecte + isSecondSelecte;
                isSecondSelecte = 0;
            }
            count.Add(isFirstSelecte);
            count.Add(isSecondSelecte);
            return count;
        }

        /// <summary>
        /// 清空DataGrid 内容值
        /// </summary>
        public void ClearDataGrid()
        {
            // This resets both rows to the constructor defaults, with multiple 1 and everything
            // else 0.
            foreach (AutoTradeDataGrid item in AutoTradeDataGrids)
            {
                // The rows are changed in place. The list instance stays the same, so no change is
                // raised for AutoTradeDataGrids itself.
                item.SolutionsBasis = 0;
                item.SolutionsCombinationBasis = 0;
                item.SolutionsMultiple = 1;
                item.SolutionsTargetNumber = 0;
                item.SolutionsDealNumber = 0;
            }
        }
        #endregion

        #region 判断是不是正常是否有错误
        /// <summary>
        /// 判断期货返回信息是否有错误
        /// </summary>
        private void ErrorInfo(FutureEntrustResponse response, string waringInfo)
        {

            // The warning text passed in is not used. Only responses with HasError or a BadOrder
            // status are logged.
            if (response.HasError)
            {
                LogInfo(template.templateSetting.Name, "期货向交易所发送指令失败," + response.ErrorInfo, HSLogLevel.Info);
            }
            else
            {
                // A response without HasError but with status BadOrder is logged with the same
                // message and its ErrorInfo.
                if (response.EntrustStatus == EntrustStatus.BadOrder)
                {
                    LogInfo(template.templateSetting.Name, "期货向交易所发送指令失败," + response.ErrorInfo, HSLogLevel.Info);
                }
            }
        }

        /// <summary>
        /// 判断委托是否正确还是存在信息
        /// </summary>
        private void ErrorInfo(ComStockEntrustResponse Response, string waringInfo)
        {
            if (Response.SuccessNum == 0)
            {
                // When no order succeeds, only the first response's error is reported.
                LogInfo(template.templateSetting.Name, "股票向交易所发送指令失败," + Response.stockEntrustResponses[0].ErrorInfo + "/", HSLogLevel.Info);
            }
            else if (Response.FailNum > 0)
            {
                // On a partial failure the failure count is logged first, then one line for each
                // response with non-empty ErrorInfo. For example, 3 failures out of 10 give a
                // count line plus up to three detail lines.
                LogInfo(template.templateSetting.Name, Response.FailNum.ToString() + "个现货批量正股委托失败", HSLogLevel.Info);
                foreach (var item in Response.stockEntrustResponses)
                {
                    if (item.ErrorInfo != null)
                    {
                        if (item.ErrorInfo != "")
                        {
                            LogInfo(template.templateSetting.Name, item.StockCode + "正股下单失败：" + item.ErrorInfo, HSLogLevel.Info);
                        }
                    }
                }
            }
        }

        #endregion

        #region 手工委托触发电池
        public event EntrustEventHandler EntrustEvent;

        public void InvokeEntrust(EntrustArgs args)
        {
            // The event is raised on the caller's thread, and with no subscriber nothing happens.
            if (EntrustEvent != null)
                EntrustEvent(args);

        }
        #endregion
         
        /// <summary>
        /// Logs are marshalled onto the UI dispatcher because the order tasks call this from
        /// background threads.
        /// </summary>
        private void LogInfo(string name, string message, HSLogLevel logLevel)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                    // Dispatcher.Invoke blocks the calling task until the line has been added to
                    // the log region.
                    futureSpotArbitrage.LogRegion.AddLog("[" + name + "]:" + message, logLevel);
            });
        }
        /// <summary>
        /// 检查手工下下单数量
        /// </summary>
        public bool CheckManualSpotNum()
        {
            // Zero is the only value rejected. Negative numbers pass this check.
            if (ManualSpotNumber == 0)
            {
                futureSpotArbitrage.MessageBox.Show("手工标的组合数量不可为空", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            else
                return true;
        }
        public bool CheckManualFutureNum()
        {
            // The future count follows the same rule: only 0 is rejected.
            if (ManualFutureNumber == 0)
            {
                futureSpotArbitrage.MessageBox.Show("手工标的期货数量不可为空", "建仓", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// 手工操作是否被禁用
        /// </summary>
        private bool CheckManualIsUsing()
        {
            // This currently always returns false, so manual commands are never blocked here.
            return false;
        }
        /// <summary>
        /// 初始化盘口数据
        /// </summary>
        public void  ManualNumToInit()
        { 
                // Each handicap setter also pushes its reset value into the template's CalcResult
                // through ManualFutureHandicapChanged.
                ManualFutureHandicap = 0;
                ManualFutureHandicapOffset = 0;
                // The quantities are set to zero here, so the manual commands are rejected by the
                // number checks until new values are entered or SelectTemplate loads them again.
                ManualFutureNumber = 0;
                ManualSpotHandicap = 0;
                ManualSpotHandicapOffset = 0;
                ManualSpotNumber = 0; 
        }
    }
}
